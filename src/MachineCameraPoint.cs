/*
 * Holds a camera anchor transform tagged as tank or plane camera.
 */
using UnityEngine;

public class MachineCameraPoint : MonoBehaviour
{

    public enum CameraType
    {
        Tank, Plane
    }
    public CameraType Type;
    public Transform CameraPosition;
}
