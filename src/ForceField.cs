/*
 * Shows a scaling, color-cycling sphere that sits at a point or follows a transform for a set
 * time, then shrinks away. Both public Show overloads set placement and pass to a private Show,
 * which starts the scale tween, a looping color sequence and the Hide timer. FixedUpdate scrolls
 * the texture and tracks the target while isActive.
 */
using DG.Tweening;
using UnityEngine;

public class ForceField : MonoBehaviour
{
    public bool isActive { get; private set; }

    Tween _showTween;

    public Color[] Colors;

    public Vector2 TextureOffset;
    Transform _targetTransform;
    bool _followTarget;

    Material _sphereMaterial;
    MeshRenderer _mesh;

    bool _initialized;
    Sequence _colorSequence;

    public void Init()
    {
        if (_initialized) return;
        _mesh = GetComponent<MeshRenderer>();
        // Copies the shared material so tint and offset changes affect only this field.
        _sphereMaterial = new Material(_mesh.sharedMaterial);
        _mesh.material = _sphereMaterial;
        _initialized = true;
    }

    public void Show(Vector3 position, float time, Vector3 size)
    {
        transform.position = position;
        _followTarget = false;
        Show(time, size);
    }

    public void Show(Transform target, float time, Vector3 size)
    {
        _targetTransform = target;
        transform.position = target.position;
        _followTarget = true;
        Show(time, size);
    }

    void Show(float time, Vector3 size)
    {
        if (_showTween != null) _showTween.Kill();
        Init();
        transform.localScale = Vector3.zero;
        gameObject.SetActive(true);
        _showTween = transform.DOScale(size, 1f);

        if (_colorSequence != null) _colorSequence.Kill();
        // Loops back and forth without end at 2 seconds per color: three Colors take 6 seconds one
        // way, then reverse.
        _colorSequence = DOTween.Sequence().SetLoops(-1, LoopType.Yoyo);
        for (int i = 0; i < Colors.Length; i++)
        {
            _colorSequence.Append(DOTween.To(() => _sphereMaterial.GetColor("_TintColor"), x => _sphereMaterial.SetColor("_TintColor", x), Colors[i], 2f));
        }
        _colorSequence.Play();

        isActive = true;
        // Restarting the timer makes a second Show extend the lifetime instead of ending at the
        // first one's time.
        CancelInvoke();
        Invoke("Hide", time);
    }

    public void Hide()
    {
        _showTween = transform.DOScale(Vector3.zero, 1f).OnComplete(() =>
        {
            gameObject.SetActive(false);
            isActive = false;
        });
    }

    void FixedUpdate()
    {
        if (isActive)
        {
            _sphereMaterial.mainTextureOffset += TextureOffset;

            if (_followTarget)
            {
                transform.position = _targetTransform.position;
            }

        }
    }
}
