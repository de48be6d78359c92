/*
 * A component on a child object that forwards all of its damage to the DestroybleObject it belongs
 * to.
 */
using UnityEngine;

public class DestroyblePart : DestroybleObject {
    public DestroybleObject TargetObject;

    protected override void Awake() {
        Transform parent = transform.parent;
        DestroybleObject parentObj;
        // Unless set in the inspector, the target is the nearest ancestor, starting at the parent,
        // that is a DestroybleObject but not another DestroyblePart. Reaching the root without one
        // logs an error and skips base.Awake.
        while (TargetObject == null) {
            parentObj = parent.GetComponent<DestroybleObject>();
            if (parentObj != null && parent.GetComponent<DestroyblePart>() == null) {
                TargetObject = parentObj;
            } else {
                if (parent.parent == null) {
                    Debug.LogError(gameObject.name + ".DestroyblePart: Miss TargetObject");
                    return;
                }
                parent = parent.parent;
            }
        }
        // Faction is copied once here. The colliders are registered on the target so its
        // HasCollider recognises hits on this part.
        MyFaction = TargetObject.faction;

        Collider[] colliders = GetComponents<Collider>();
        if (colliders != null && colliders.Length > 0) {
            for (int i = 0; i < colliders.Length; i++) {
                TargetObject.AddCollider(colliders[i]);
            }
        }

        base.Awake();
    }

    public override void Hit(float damage, Vector3 point, Vector3 direction, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) {
        TargetObject.Hit(damage, point, direction, sender, weaponType);
    }

    public GameObject gameobject {
        get {
            return TargetObject.gameObject;
        }
    }
}
