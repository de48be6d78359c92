/*
 * A damageable map object with a health pool, a cached center point, selection outlines and a
 * timed power-off state. Init refills health, marks the object alive, and resets outlines and
 * power before the base pose reset. Hit drains health until Die marks the object dead and reports
 * it to GameController. This report happens once, because later hits see isActive false.
 */
using UnityEngine;

public class MapActiveObject : DestroybleObject {
    public bool PowerOff { get; protected set; }

    public Transform CenterTransform;
    public float MaxHealth;
    public string Name = "MapActiveObject";
    public ExplosionController.ExplosionType DestroyExplosion = ExplosionController.ExplosionType.Building;
    public OutlinePlacer[] Outlines;

    public override bool isActive {
        get {
            return _active;
        }
    }

    /// <summary>
    /// Health as a fraction of MaxHealth: 25 left of 100 reads 0.25, while GetHealth returns the
    /// raw 25.
    /// </summary>
    public float health {
        get {
            return _health / MaxHealth;
        }
    }

    public Vector3 center {
        get {
            return _center();
        }
    }
    protected delegate Vector3 GetCenter();
    protected GetCenter _center;

    public Vector3 position {
        get {
            return transform.position;
        }
    }

    protected float _health;
    protected Collider _collider;
    protected bool _active;

    /// <summary>
    /// The center source is chosen once, in this order: CenterTransform, the object's own collider
    /// bounds, its mesh bounds, then its position. The delegate reads the live value on each call.
    /// </summary>
    protected void SetCenter() {
        if (CenterTransform != null) {
            _center = delegate {
                return CenterTransform.position;
            };
        } else {
            _collider = GetComponent<Collider>();
            if (_collider != null) {
                _center = delegate {
                    return _collider.bounds.center;
                };
            } else {
                MeshRenderer mesh = GetComponent<MeshRenderer>();
                if (mesh != null) {
                    _center = delegate {
                        return mesh.bounds.center;
                    };
                } else {
                    _center = delegate {
                        return transform.position;
                    };
                }
            }
        }
    }

    protected override void Awake() {
        SetCenter();
        base.Awake();
    }

    public override void Init() {
        if (_center == null) {
            SetCenter();
        }
        _health = MaxHealth;
        _active = true;

        // Outlines left empty in the inspector are collected from the children, inactive ones
        // included, so OutlineSetActive has an array after Init.
        if (Outlines == null || Outlines.Length == 0) {
            Outlines = GetComponentsInChildren<OutlinePlacer>(true);
        }
        if (Outlines != null) {
            for (int i = 0; i < Outlines.Length; i++) {
                Outlines[i].Init();
            }
        }
        OutlineSetActive(false);

        PowerOff = false;
        
        base.Init();
    }

    public virtual void Hide() {
        _active = false;
        gameObject.SetActive(false);
    }

    public override void Hit(float damage, Vector3 point, Vector3 direction, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) {
        if (!isActive) {
            return;
        }

        _health -= damage;

        // Health can go below zero on the killing blow; overkill is not clamped here.
        if (_health <= 0) {
            Die(sender, weaponType);
        }
    }

    protected virtual void Die(DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) {
        _active = false;
        GameController.ObjectDestroyed(this, sender, weaponType);

        if (StopAnimations != null) {
            for (int i = 0; i < StopAnimations.Length; i++) {
                StopAnimations[i].Stop();
            }
        }
    }

    public void OutlineSetActive(bool active) {
        for (int i = 0; i < Outlines.Length; i++) {
            Outlines[i].SetOutlineActive(active);
        }
    }

    /// <summary>
    /// Each call schedules its own SetPowerOn, so with overlapping calls the earliest one to fire
    /// ends the power-off.
    /// </summary>
    public void SetPowerOff(float duration) {
        PowerOff = true;
        Invoke("SetPowerOn", duration);
    }

    private void SetPowerOn() {
        PowerOff = false;
    }

    public float GetHealth() {
        return _health;
    }
}
