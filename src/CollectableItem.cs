/*
 * A pickup with a kind and a value that Show places in the world, optionally letting it fall under
 * physics until it lands. Hide deactivates it and prunes the controller's active list.
 */
using UnityEngine;

public class CollectableItem : MonoBehaviour {
    public float Value;
    public CollectableType Type;

    protected Rigidbody _rigidbody;
    protected BoxCollider _boxCollider;

    public enum CollectableType {
        Money,
        Health
    }

    public void Show(Vector3 position, float value, bool drop = true, Vector3 velocity = default(Vector3)) {
        Value = value;
        transform.position = position;
        transform.eulerAngles = Vector3.zero;
        gameObject.SetActive(true);

        // Physics components are added only for a drop and removed on landing, so an item shown
        // again later gets fresh ones. A zero velocity leaves the rigidbody's default.
        if (drop && _rigidbody == null) {
            if (_boxCollider == null) {
                _boxCollider = gameObject.AddComponent<BoxCollider>();
            }
            _rigidbody = gameObject.AddComponent<Rigidbody>();
            _rigidbody.useGravity = true;
            _rigidbody.freezeRotation = true;
            if (velocity != default(Vector3)) {
                _rigidbody.velocity = velocity;
            }
        }
    }

    void OnCollisionEnter(Collision collision) {
        // Touching default or tree layer geometry strips the physics, so the item stays where it
        // landed.
        if (collision.gameObject.layer == Constants.DEFAULT || collision.gameObject.layer == Constants.TREE_LAYER) {
            if (_rigidbody != null) {
                Destroy(_rigidbody);
            }
            if (_boxCollider != null) {
                Destroy(_boxCollider);
            }
        }
    }

    public void Hide() {
        gameObject.SetActive(false);
        CollectableItemsController.RefreshActiveItems();
    }
}
