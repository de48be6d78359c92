/*
 * Makes a ram part deal collision damage on behalf of its nearest ancestor MapActiveObject, which
 * it is welded to with a FixedJoint. Without such an ancestor, the body turns kinematic and
 * collisions are ignored.
 */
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
        var other = collision.gameObject.GetComponent<DestroybleObject>();
        if (other != null) {
            // Example: an impulse of 40 with RAM_DAMAGE_KOEF 10 gives 40 / 10 * 2.5 = 10 damage.
            var damage = collision.impulse.magnitude/Constants.RAM_DAMAGE_KOEF*2.5f;
            if (other.faction != DestroybleObject.Faction.Friend && other.rigidbody == null) {
                var destroyed = other.isActive;
                other.Hit(damage, collision.contacts[0].point, collision.impulse * -1f, _parent, Weapon.WeaponType.Ram);
                // Counts as destroyed only if the target was active before the hit and inactive
                // after it. The ram then recoils with 0.8 of the collision impulse, reversed.
                destroyed = destroyed && !other.isActive;
                if (destroyed) _rigidbody.AddForce(collision.impulse * -0.8f, ForceMode.Impulse);
            }
        }
    }
}
