/*
 * Each physics step copies the wheel collider's world pose onto this transform, then adds the
 * collider transform's local yaw to its local Y angle.
 */
using UnityEngine;

public class WheelColliderRotate : MonoBehaviour
{
    public WheelCollider WheelCollider;

    private Vector3 _position;
    private Quaternion _quaternion;

    void FixedUpdate()
    {
        WheelCollider.GetWorldPose(out _position, out _quaternion);
        transform.position = _position;
        transform.rotation = _quaternion;
        var eilerAngles = transform.localEulerAngles;
        eilerAngles.y += WheelCollider.transform.localEulerAngles.y;
        transform.localEulerAngles = eilerAngles;
    }
}
