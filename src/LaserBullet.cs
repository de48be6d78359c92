/*
 * A hitscan laser bullet. Launch sets a direction and speed, and LaunchInit then deals damage
 * along that ray at once and draws the beam with a LineRenderer. The beam fades out over FadeTime
 * before the bullet hides itself, and nothing moves per physics step. Penetrating lasers hit
 * everything along the full range while others stop at the first collider, and a friendly-fire
 * check skips targets on the shooter's own side.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class LaserBullet : BulletBase {
    public LineRenderer LineRenderer;
    public ParticleSystem HoldShootEffect;
    public ParticleSystem HoldHitEffect;
    public float FadeTime = 0.2f;

    public bool Penetrate;

    private Color2 _startColor;
    private Color2 _endColor;

    Tween _fadeTween;

    public override void Init(BulletController bulletController) {
        _bulletController = bulletController;
        if (LineRenderer == null) {
            LineRenderer = GetComponent<LineRenderer>();
        }
        // Only the first Init records the renderer's colors: a Color2 still equal to its default
        // shows that none were stored yet. Later calls keep those colors as the fade's starting
        // point.
        if (_startColor.Equals(new Color2())) {
            _startColor.ca = LineRenderer.startColor;
            _startColor.cb = LineRenderer.endColor;
        }
        _endColor.ca = new Color(1, 1, 1, 0);
        _endColor.cb = new Color(1, 1, 1, 0);

        // The effects are moved under the controller's particle parent so they are no longer
        // children of this object when it is deactivated.
        if (HoldShootEffect != null) {
            HoldShootEffect.transform.parent = _bulletController.ParticleParent;
        }
        if (HoldHitEffect != null) {
            HoldHitEffect.transform.parent = _bulletController.ParticleParent;
        }
    }
    protected override void FixedUpdate() {
    }
    public override void Hide() {
        isActive = false;
        gameObject.SetActive(false);
    }

    void HideLine() {
        if (_fadeTween != null) {
            _fadeTween.Kill();
        }
        // Any running fade is killed first so two tweens never fight over the colors; the new fade
        // ends by calling Hide.
        _fadeTween = LineRenderer.DOColor(_startColor, _endColor, FadeTime).SetEase(Ease.InSine).OnComplete(Hide);
    }

    public override void Launch(Vector3 startPos, Vector3 targetPos, float damage, DestroybleObject.Faction senderFaction, float speed = 300, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) {
        _targetFollow = false;

        transform.LookAt(targetPos);
        _velocity = (targetPos - startPos).normalized * speed;

        LaunchInit(startPos, damage, senderFaction, speed, sender, weaponType);
    }
    public override void Launch(Vector3 startPos, MapActiveObject target, float damage, DestroybleObject.Faction senderFaction, float speed = 300, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) {
        _targetFollow = true;
        _target = target;

        transform.LookAt(_target.center);
        _velocity = (_target.center - startPos).normalized * speed;

        LaunchInit(startPos, damage, senderFaction, speed, sender, weaponType);
    }

    protected override void LaunchInit(Vector3 startPos, float damage, DestroybleObject.Faction senderFaction, float speed = 300, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) {
        CancelInvoke();
        isActive = true;

        _sender = sender;
        _weaponType = weaponType;
        _speed = speed;
        _damage = damage;
        _senderFaction = senderFaction;

        RaycastHit hit;
        // A short 50-unit check from the muzzle catches targets very close to it. A
        // non-penetrating laser that hits one here returns without drawing a beam or emitting the
        // shoot effect.
        if (Utils.TCPRaycast(startPos, _velocity, out hit, 50.0f, Constants.HIT_LAYER_MASK)) {
            Hit(hit.collider.gameObject.GetComponent<DestroybleObject>(), hit.point);

            if (!Penetrate) {
                return;
            }
        }

        transform.position = startPos;
        transform.forward = _velocity;
        gameObject.SetActive(true);

        _firstMove = true;
        MakeLine();
        HideLine();

        if (HoldShootEffect != null) {
            // The shoot effect is placed at the line's first point, which MakeLine set to the
            // bullet's position.
            HoldShootEffect.transform.position = LineRenderer.GetPosition(0);
            HoldShootEffect.Emit(1);
        }
    }

    protected override void Hit(DestroybleObject target, Vector3 point) {
        if (!isActive) {
            return;
        }

        if (target != null) {
            // Damage is skipped only when target and sender are both Friend or both Enemy; a None
            // on either side always gets through. Hit effects and explosions show even for blocked
            // or null targets.
            if (target.faction != DestroybleObject.Faction.Friend || _senderFaction != DestroybleObject.Faction.Friend) {
                if (target.faction != DestroybleObject.Faction.Enemy || _senderFaction != DestroybleObject.Faction.Enemy) {
                    target.Hit(_damage, point, _velocity, _sender, _weaponType);
                }
            }
        }

        if (HoldHitEffect != null) {
            HoldHitEffect.transform.position = point;
            HoldHitEffect.Emit(1);
        }

        if (ExplosionType != ExplosionController.ExplosionType.None) {
            ExplosionController.Show(ExplosionType, point, _damage, _senderFaction, _sender, _weaponType);
        }
    }

    protected virtual void MakeLine() {
        Vector3 pos;
        if (Penetrate) {
            // A penetrating beam always spans the full 2000 units and damages every collider the
            // ray crosses.
            pos = transform.position + _velocity.normalized * 2000;

            RaycastHit[] hits = Physics.RaycastAll(transform.position, _velocity, 2000, Constants.HIT_LAYER_MASK);
            for (int i = 0; i < hits.Length; i++) {
                Hit(hits[i].collider.gameObject.GetComponent<DestroybleObject>(), hits[i].point);
            }
        } else {
            RaycastHit hit;
            if (Physics.Raycast(transform.position, _velocity, out hit, 2000, Constants.HIT_LAYER_MASK)) {
                pos = hit.point;
                Hit(hit.collider.gameObject.GetComponent<DestroybleObject>(), hit.point);
            } else {
                pos = transform.position + 2000 * _velocity.normalized;
            }
        }

        // The beam is split into points about 10 units apart: 35 units gives 3 steps of 11.67 plus
        // the end point. Under 10 units, only the end point is set.
        int positionsCount = (int)((pos - transform.position).magnitude / 10);
        Vector3 step = (pos - transform.position) / positionsCount;

        LineRenderer.positionCount = positionsCount + 1;
        for (int i = 0; i < positionsCount; i++) {
            LineRenderer.SetPosition(i, transform.position + step * i);
        }
        LineRenderer.SetPosition(positionsCount, pos);
    }
}
