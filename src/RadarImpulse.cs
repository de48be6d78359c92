/*
 * A pooled effect that shows a pulsing ring either at a fixed point or following a target. Its
 * tint depends on whether the target is a primary, friendly primary or secondary mission target.
 * Showing it grows it from zero scale, loops its colour between a base and a faded version, and
 * scrolls its mask texture every fixed step. Hiding shrinks it away and only then deactivates it.
 * The inherited Show overloads reuse the damage argument as the display time, where -1 keeps it up
 * until Hide is called.
 */
using DG.Tweening;
using UnityEngine;

public class RadarImpulse : Explosion
{
    public MeshRenderer MeshRenderer;
    public Color DefaultColor;
    public Color TargetColor;
    public Color SecondaryTargetColor;
    public Color FriendlyTargetColor;
    public Vector2 TextureOffset;

    public bool isActive
    {
        get;
        private set;
    }

    private Tween _showTween;
    private Transform _targetTransform;
    private Material _currentMaterial;
    private bool _initialized;
    private Sequence _colorSequence;
    private Vector2 _currentOffset;
    private bool _followTarget;
    private Color _baseColor;
    private Color _fadeColor;

    private MapActiveObject _targetMapActiveObject;

    public void Init()
    {
        if(_initialized)
            return;

        // A private copy of the shared material, made once, so colour and offset changes do not
        // reach other renderers using the same material.
        _currentMaterial = new Material(MeshRenderer.sharedMaterial);
        MeshRenderer.material = _currentMaterial;

        _initialized = true;
    }

    public void ShowImpulse(Vector3 position, float time)
    {
        _followTarget = false;
        transform.position = position;
        _baseColor = DefaultColor;

        Show(time);
    }

    public void ShowImpulse(Transform target, float time)
    {
        _followTarget = true;
        _targetTransform = target;
        // When the target has a MapActiveObject, its center is tracked, and the impulse hides
        // itself once that object becomes inactive.
        _targetMapActiveObject = _targetTransform.GetComponent<MapActiveObject>();
        if (_targetMapActiveObject != null)
        {
            transform.position = _targetMapActiveObject.center;
        }
        else
        {
            transform.position = _targetTransform.position;
        }
        _baseColor = CheckColor();

        Show(time);
    }

    private void Show(float time)
    {       
        Init();
        _currentMaterial.SetColor("_Color", _baseColor);
        _fadeColor = _baseColor;
        // The faded colour keeps 60 percent of the alpha, so alpha 1 becomes 0.6.
        _fadeColor.a *= 0.6f;
        _currentOffset = Vector2.zero;
        // Resets scale and rotation so every show starts from nothing, even if a previous hide was
        // still animating.
        transform.localScale = Vector3.zero;
        transform.eulerAngles = Vector3.zero;
        gameObject.SetActive(true);

        // Killing earlier tweens stops an old grow, shrink or colour loop from fighting the new
        // one when a visible impulse is shown again.
        if (_showTween != null)
        {
            _showTween.Kill();
        }

        _showTween = transform.DOScale(1f, 1f);
        _showTween.Play();
        if (_colorSequence != null)
        {
            _colorSequence.Kill();
        }
        // An infinite yoyo loop that goes from base to faded over 0.5 s and back, until the next
        // show kills it.
        _colorSequence = DOTween.Sequence().SetLoops(-1, LoopType.Yoyo);
        _colorSequence.Append(DOTween.To(() => _currentMaterial.GetColor("_Color"), x => _currentMaterial.SetColor("_Color", x), _baseColor, 0.5f));
        _colorSequence.Append(DOTween.To(() => _currentMaterial.GetColor("_Color"), x => _currentMaterial.SetColor("_Color", x), _fadeColor, 0.5f));
        _colorSequence.Play();
        isActive = true;

        // Drops a Hide still pending from an earlier timed show.
        CancelInvoke();
        if (time != -1)
        {
            Invoke("Hide", time);
        }
    }

    private Color CheckColor()
    {
        // Primary targets are checked before secondary ones, and the first matching transform
        // wins. Friend-faction primaries get FriendlyTargetColor.
        for (int i = 0; i < GameController.instance.WorldMissionController.Targets.Length; i++)
        {
            for (int j = 0; j < GameController.instance.WorldMissionController.Targets[i].Target.Length; j++)
            {
                if (GameController.instance.WorldMissionController.Targets[i].Target[j].transform == _targetTransform)
                {
                    if (GameController.instance.WorldMissionController.Targets[i].Target[j].faction == DestroybleObject.Faction.Friend)
                    {
                        return FriendlyTargetColor;
                    }
                    else
                    {
                        return TargetColor;
                    }
                }
            }
        }
        for (int i = 0; i < GameController.instance.WorldMissionController.SecondaryTargets.Length; i++)
        {
            for (int j = 0; j < GameController.instance.WorldMissionController.SecondaryTargets[i].Target.Length; j++)
            {
                if (GameController.instance.WorldMissionController.SecondaryTargets[i].Target[j].transform == _targetTransform)
                {
                    return SecondaryTargetColor;
                }
            }
        }
        return DefaultColor;
    }

    public override void Hide()
    {
        _showTween.Kill();
        _showTween = transform.DOScale(0f, 1f).OnComplete(() =>
        {
            // isActive stays true during the one-second shrink, so FixedUpdate keeps scrolling and
            // following until the tween completes.
            gameObject.SetActive(false);
            isActive = false;
        });
        _showTween.Play();
    }

    void FixedUpdate()
    {
        if (isActive)
        {
            // The offset accumulates on each fixed step, so the scroll speed is TextureOffset per
            // physics tick.
            _currentOffset += TextureOffset;
            _currentMaterial.SetTextureOffset("_Mask", _currentOffset);

            if (_followTarget)
            {
                if (_targetMapActiveObject != null)
                {
                    transform.position = _targetMapActiveObject.center;
                }
                else
                {
                    transform.position = _targetTransform.position;
                }
            }

            if (_targetMapActiveObject != null && !_targetMapActiveObject.isActive)
            {
                // Clearing the reference makes this branch fire once instead of calling Hide on
                // every step.
                _followTarget = false;
                _targetMapActiveObject = null;
                Hide();
            }
        }
    }

    public override void Show(Vector3 position, float damage, DestroybleObject.Faction faction, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        ShowImpulse(position, damage);
    }

    public override void Show(Transform target, float damage, DestroybleObject.Faction faction, bool follow = false, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        ShowImpulse(target, damage);
    }
}
