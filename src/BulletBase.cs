/*
 * Moves a pooled projectile in fixed steps and resolves impacts with damage, force and an
 * explosion effect. A Launch overload chooses straight or homing flight. LaunchInit then resets
 * per-shot state, tests for an immediate hit and arms a 5-second lifetime. FixedUpdate moves the
 * bullet and its detached trail together until CheckStepHit, OnCollisionEnter or the timer ends
 * the shot through Hit or Hide.
 */
using DG.Tweening;
using UnityEngine;

public class BulletBase : MonoBehaviour
{

    /// <summary>
    /// True from LaunchInit until HideTrail runs, which is twice the trail's time after Hide, so
    /// the flag outlives the disabled object while the trail fades.
    /// </summary>
    public bool isActive { get; protected set; }
    public ExplosionController.ExplosionType ExplosionType;
    public string SoundName = "shot";
    public Vector3 GravityAcceleration = Vector3.zero;
    public TrailRenderer Trail;

    protected Vector3 _velocity;
    protected Vector3 _nextPosition;
    protected float _damage = 1;
    protected DestroybleObject.Faction _senderFaction;
    protected float _speed = 300;
    protected MapActiveObject _target;
    protected bool _targetFollow;
    protected BulletController _bulletController;
    /// <summary>
    /// Set on launch so the first FixedUpdate only snaps the trail to the spawn point instead of
    /// moving.
    /// </summary>
    protected bool _firstMove;
    protected DestroybleObject _sender;
    protected Weapon.WeaponType _weaponType;

    public virtual void Init(BulletController bulletController)
    {
        this._bulletController = bulletController;
        Trail.gameObject.SetActive(false);
        // The trail is reparented away from the bullet so it can stay enabled after the bullet
        // object is disabled.
        Trail.transform.parent = _bulletController.ParticleParent;
    }

    protected virtual void FixedUpdate()
    {
        if (_firstMove)
        {
            _firstMove = false;
            Trail.transform.position = transform.position;
        }
        else
        {
            if (_targetFollow)
            {
                // Homing flight recomputes the direction toward the target's center every step at
                // constant _speed and ignores gravity.
                _velocity = (_target.center - transform.position).normalized * _speed;
            }
            else
            {
                // Ballistic flight integrates gravity once per step: GravityAcceleration (0,-10,0)
                // at fixedDeltaTime 0.02 lowers velocity.y by 0.2 each step, and speed 300 moves 6
                // units per step.
                _velocity += GravityAcceleration * Time.fixedDeltaTime;
            }

            _nextPosition = transform.position + _velocity * Time.fixedDeltaTime;

            // Position and trail advance only when the step segment is clear; on a hit, Hit has
            // already placed the trail and hidden the bullet.
            if (!CheckStepHit())
            {
                transform.position = _nextPosition;
                Trail.transform.position = _nextPosition;
            }
        }

    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
        DOVirtual.DelayedCall(Trail.time * 2f, HideTrail);
    }

    void HideTrail()
    {
        if (Trail != null)
        {
            Trail.gameObject.SetActive(false);
        }
        isActive = false;
    }

    public virtual void Launch(Vector3 startPos, Vector3 targetPos, float damage, DestroybleObject.Faction senderFaction, float speed = 300, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        _targetFollow = false;
        transform.LookAt(targetPos);
        _velocity = (targetPos - startPos).normalized * speed;
        LaunchInit(startPos, damage, senderFaction, speed, sender, weaponType);
    }

    public virtual void Launch(Vector3 startPos, MapActiveObject target, float damage, DestroybleObject.Faction senderFaction, float speed = 300, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        _targetFollow = true;
        this._target = target;
        transform.LookAt(_target.center);
        _velocity = (_target.center - startPos).normalized * speed;
        LaunchInit(startPos, damage, senderFaction, speed, sender, weaponType);
    }

    protected virtual void LaunchInit(Vector3 startPos, float damage, DestroybleObject.Faction senderFaction, float speed = 300, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        // Cancels a Hide still pending from this pooled object's previous shot so it cannot cut
        // the new one short.
        CancelInvoke();
        // Must be set before the start raycast, because Hit returns early while isActive is false.
        isActive = true;
        this._sender = sender;
        this._weaponType = weaponType;
        this._speed = speed;
        this._damage = damage;
        this._senderFaction = senderFaction;
        RaycastHit hit;
        // Checks the first 50 units along the launch direction; a hit there is resolved at once
        // and the bullet is never shown.
        if (Utils.TCPRaycast(startPos, _velocity, out hit, 50f, Constants.HIT_LAYER_MASK))
        {
            Hit(hit.collider.gameObject.GetComponent<DestroybleObject>(), hit.point);
            return;
        }

        Invoke("Hide", 5f);
        transform.position = startPos;
        transform.forward = _velocity;
        Trail.Clear();
        Trail.transform.position = startPos;
        Trail.gameObject.SetActive(true);
        gameObject.SetActive(true);
        _firstMove = true;
    }

    void OnCollisionEnter(Collision collision)
    {
        Hit(collision.gameObject.GetComponent<DestroybleObject>(), collision.contacts[0].point);
    }

    protected virtual void Hit(DestroybleObject target, Vector3 point)
    {
        if (!isActive)
        {
            return;
        }

        if (target != null)
        {
            // Damage is skipped only when target and sender are both Friend or both Enemy; every
            // other pairing takes damage.
            if (target.faction != DestroybleObject.Faction.Friend || _senderFaction != DestroybleObject.Faction.Friend)
                if (target.faction != DestroybleObject.Faction.Enemy || _senderFaction != DestroybleObject.Faction.Enemy)
                {
                    // AirstrikeSmoke always deals a fixed 0.5 instead of _damage.
                    target.Hit(ExplosionType == ExplosionController.ExplosionType.AirstrikeSmoke ? 0.5f : _damage, point, _velocity, _sender, _weaponType);
                }
            if (ExplosionType == ExplosionController.ExplosionType.GraviExplosion)
            {
                if (target.rigidbody != null)
                {
                    // The push scales with damage: damage 2 gives a force of 3,000,000 along the
                    // flight direction.
                    target.rigidbody.AddForceAtPosition(_velocity.normalized * _damage * 1500000f, point);
                }
            }
        }
        // The explosion is shown even when the struck object has no DestroybleObject.
        ExplosionController.Show(ExplosionType, point, _damage, _senderFaction, _sender, _weaponType);
        Trail.transform.position = point;
        Hide();
    }

    protected bool CheckStepHit()
    {
        RaycastHit hit;
        // Raycasting exactly the step segment catches objects a fast bullet would otherwise pass
        // between two physics steps.
        Vector3 dir = _nextPosition - transform.position;
        if (Physics.Raycast(transform.position, dir, out hit, dir.magnitude, Constants.HIT_LAYER_MASK))
        {
            Hit(hit.collider.gameObject.GetComponent<DestroybleObject>(), hit.point);
            return true;
        }
        return false;
    }

}
