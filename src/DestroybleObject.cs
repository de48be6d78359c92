/*
 * Base for anything that can be damaged. Awake records the starting local pose and the object's
 * colliders, Init restores that pose and reactivates the object, and damage handling is left to
 * subclasses through the abstract Hit. Touching a death world-border trigger destroys the object
 * with a very large hit, and entering or leaving a mission trigger is reported to GameController.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class DestroybleObject : MonoBehaviour {
    public ObjectType Type;
    public PlayerStatsCounter.EnemyType EnemyType;
    public Price[] Reward;
    public Animation[] StopAnimations;
    [HideInInspector]
    public bool isTarget;

    public Faction faction {
        get {
            return MyFaction;
        }
    }
    public Faction MyFaction = Faction.None;

    /// <summary>
    /// Colliders that count as this object. DestroyblePart adds its own here, so HasCollider can
    /// map a hit collider back to its owner.
    /// </summary>
    protected List<Collider> _colliders = new List<Collider>();
    protected Vector3 _startPosition;
    protected Vector3 _startEulerAngles;

    /// <summary>
    /// Subclasses replace this with their own alive flag, so an object can be dead yet still
    /// visible.
    /// </summary>
    public virtual bool isActive {
        get {
            return isActiveAndEnabled;
        }
    }

    public enum Faction { Enemy, Friend, None }
    public enum ObjectType { None, Tree, Building, Vechicle, Player, CurrentPlayer }

    public Rigidbody rigidbody { get; protected set; }

    public void AddCollider(Collider collider) {
        if (!_colliders.Contains(collider)) {
            _colliders.Add(collider);
        }
    }

    public bool HasCollider(Collider collider) {
        return _colliders.Contains(collider);
    }

    protected virtual void Awake() {
        Collider[] colliders = GetComponents<Collider>();
        if (colliders != null && colliders.Length > 0) {
            for (int i = 0; i < colliders.Length; i++) {
                AddCollider(colliders[i]);
            }
        }

        // Captured once in Awake, so every later Init returns the object to this local pose.
        _startPosition = transform.localPosition;
        _startEulerAngles = transform.localEulerAngles;

        rigidbody = GetComponent<Rigidbody>();
    }

    public abstract void Hit(float damage, Vector3 point, Vector3 direction, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None);

    public virtual void Init() {
        transform.localPosition = _startPosition;
        transform.localEulerAngles = _startEulerAngles;
        gameObject.SetActive(true);

        // Animations listed as StopAnimations play on Init; subclasses stop them on death.
        if (StopAnimations != null) {
            for (int i = 0; i < StopAnimations.Length; i++) {
                StopAnimations[i].Play();
            }
        }
    }

    protected virtual void OnTriggerEnter(Collider collider) {
        if (collider.gameObject.layer == Constants.WORLD_BORDER) {
            WorldBorder b = collider.GetComponent<WorldBorder>();
            if (b != null && b.Type == WorldBorder.BorderType.Death) {
                Hit(1000000, transform.position, Vector3.zero);
            }
            return;
        }
        if (collider.gameObject.layer == Constants.MISSION_LAYER) {
            GameController.ObjectInWaypoint(this, collider, true);
            return;
        }
    }

    protected virtual void OnTriggerExit(Collider collider) {
        if (collider.gameObject.layer == Constants.MISSION_LAYER) {
            GameController.ObjectInWaypoint(this, collider, false);
            return;
        }
    }
}
