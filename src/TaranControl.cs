using UnityEngine;

public class TaranControl : MonoBehaviour {
    MapActiveObject _parent;
    Rigidbody _rigidbody;

    void Awake () {
        var t = transform;
        while (t.parent != null && _parent == null) {
            t = t.parent;
            _parent = t.GetComponent<MapActiveObject>();
        }
        _rigidbody = GetComponent<Rigidbody>();
        if (_parent != null) {
            GetComponent<FixedJoint>().connectedBody = _parent.GetComponent<Rigidbody>();
        } else _rigidbody.isKinematic = true;
    }

    void OnCollisionEnter(Collision collision) {
        if (_parent == null) return;
        if (collision.collider == WorldController.Ground) return;
        var obj = collision.gameObject.GetComponent<DestroybleObject>();
        if (obj != null) {
            var damage = collision.impulse.magnitude/Constants.RAM_DAMAGE_KOEF*2.5f;
            if (obj.faction != DestroybleObject.Faction.Friend && obj.rigidbody == null) {
                var ac = obj.isActive;
                obj.Hit(damage, collision.contacts[0].point, collision.impulse * -1f, _parent, Weapon.WeaponType.Ram);
                ac = ac && !obj.isActive;
                if (ac) _rigidbody.AddForce(collision.impulse * -0.8f, ForceMode.Impulse);
            }
        }
    }
}
