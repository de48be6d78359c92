/*
 * Animates one pointer that follows a target transform. Init records the image's resting position
 * and colour and derives a hidden state 40 units lower and fully transparent. Show slides and
 * fades it in over one second; Hide fades it out in 0.3 s and then deactivates it. FixedUpdate
 * keeps it on its target and hides it once the target leaves the hierarchy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PolygonTutorialTargetArrow : MonoBehaviour
{
    public Image Image;

    private Sequence _showSequence;

    private Transform _target;

    private Vector3 _showPosition;
    private Vector3 _hidePosition;

    private Color _showColor;
    private Color _hideColor;
    
    private bool _show;

    /// <summary>
    /// Show and Hide rely on the states stored here, so this must run first; the values read are
    /// whatever the image holds at the time of the call.
    /// </summary>
    public void Init()
    {
        _showPosition = Image.transform.localPosition;
        _hidePosition = Image.transform.localPosition;
        _hidePosition.y -= 40;

        _showColor = Image.color;
        _hideColor = Image.color;
        _hideColor.a = 0f;

        Image.color = _hideColor;
        Image.transform.localPosition = _hidePosition;
        
        gameObject.SetActive(false);
        _show = false;
    }

    public void Show(Transform target)
    {
        _target = target;
        
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }
        
        _showSequence = DOTween.Sequence();
        
        Image.color = _hideColor;
        Image.transform.localPosition = _hidePosition;

        _showSequence.Append(Image.DOColor(_showColor, 1f));
        _showSequence.Join(Image.transform.DOLocalMove(_showPosition, 1f));

        gameObject.SetActive(true);
        _showSequence.Play();

        _show = true;
    }

    public void Hide()
    {
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }

        // An arrow that is already inactive only has its running tween killed.
        if (!gameObject.activeSelf)
        {
            return;
        }

        _showSequence = DOTween.Sequence();
        
        _showSequence.Append(Image.DOColor(_hideColor, 0.3f));
        _showSequence.OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
        _showSequence.Play();
        
        _show = false;
    }

    private void FixedUpdate()
    {
        if (_target == null)
        {
            return;
        }
        
        transform.position = _target.position;

        // Hide sets _show to false, so a vanished target triggers the fade only once rather than
        // on every tick.
        if (_show && !_target.gameObject.activeInHierarchy)
        {
            Hide();
        }
    }
}
