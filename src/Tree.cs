/*
 * A destructible prop that loses health with each hit. When its health reaches zero it gains a
 * Rigidbody, is knocked over by the hit, and hides itself after five seconds. Init undoes a fall
 * by removing that Rigidbody, refilling health and restoring the start pose.
 */
using UnityEngine;

public class Tree : DestroybleObject {
    public ExplosionController.ExplosionType ExplosionType = ExplosionController.ExplosionType.None;

    public float MaxHealth = 1f;

    public Transform LeafPosition;

    public float RigidbodyMass = 400f;

    private float _health;
    private bool _active;
    private Rigidbody _rigidbody;

    public override bool isActive {
        get {
            return _active;
        }
    }

    public override void Init() {
        _active = true;

        if (_rigidbody != null) {
            Destroy(_rigidbody);
        }
        rigidbody = null;

        _health = MaxHealth;

        base.Init();
    }

    public override void Hit(float damage, Vector3 point, Vector3 direction, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) {
        if (_active) {
            _health -= damage;
            // Tree-type explosions show a leaf burst on every hit, fatal or not.
            if (ExplosionType == ExplosionController.ExplosionType.Tree && LeafPosition != null) {
                ExplosionController.Show(ExplosionController.ExplosionType.TreeLeaf, LeafPosition.position, 0, faction, sender, weaponType);
            }

            if (_health <= 0) {
                AddRigidbody();
                // The push scales with damage along the hit direction: damage 2 gives a force of
                // 100. A zero direction, as Building and BuildingPart pass, gives no push.
                _rigidbody.AddForceAtPosition(direction.normalized * 50 * damage, point);
                _rigidbody.isKinematic = false;
                ExplosionController.Show(ExplosionType, point, 0, faction, sender, weaponType);
                Invoke("Hide", 5);

                // Unlike MapActiveObject, a dead tree is not reported to GameController.
                _active = false;
                if (StopAnimations != null) {
                    for (int i = 0; i < StopAnimations.Length; i++) {
                        StopAnimations[i].Stop();
                    }
                }
            }
        }
    }

    void AddRigidbody() {
        if (_rigidbody == null) {
            _rigidbody = GetComponent<Rigidbody>();
        }
        if (_rigidbody == null) {
            _rigidbody = gameObject.AddComponent<Rigidbody>();
        }
        _rigidbody.mass = RigidbodyMass;
        rigidbody = _rigidbody;
    }

    void Hide() {
        Destroy(_rigidbody);
        rigidbody = null;
        gameObject.SetActive(false);
    }
}
