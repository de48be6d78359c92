/*
 * Shows from which side the player's tank was hit: the Arrow turns around the screen centre
 * toward the shot's source, seen from the camera, and fades out.
 */
using DG.Tweening;
using UnityEngine;

public class HitWarning : MonoBehaviour
{
    private const float SHOW_TIME = 1f;

    public Transform Arrow;

    private Transform _camera;
    private CanvasGroup _canvasGroup;
    private Tween _showTween;

    public void Init(Transform camera)
    {
        _camera = camera;
        _canvasGroup = GetComponent<CanvasGroup>();
        if (_canvasGroup == null)
        {
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        _canvasGroup.alpha = 0f;
        gameObject.SetActive(true);
    }

    /// <param name="direction">the way the shot travelled</param>
    public void ShowHitByDirection(Vector3 direction)
    {
        Arrow.localEulerAngles = new Vector3(0f, 0f, ScreenAngle(_camera.InverseTransformDirection(-direction)));
        if (_showTween != null)
        {
            _showTween.Kill();
        }
        _canvasGroup.alpha = 1f;
        _showTween = _canvasGroup.DOFade(0f, SHOW_TIME);
    }

    /// <summary>
    /// The arrow's turn in degrees (0 = up, counter-clockwise positive) for a direction in camera
    /// space, its height ignored: ahead 0, left 90, right -90, behind 180.
    /// </summary>
    public static float ScreenAngle(Vector3 localDirection)
    {
        Vector2 flat = new Vector2(localDirection.x, localDirection.z);
        return flat.sqrMagnitude > 0f ? Vector2.Angle(new Vector2(0f, 1f), flat) * (localDirection.x > 0f ? -1f : 1f) : 0f;
    }
}
