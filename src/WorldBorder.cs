/*
 * Marks a border zone with a type and an optional return target; when no target is set,
 * ReturnPoint is the world origin.
 */
using UnityEngine;

public class WorldBorder : MonoBehaviour 
{
    public BorderType 
        Type;

    public Transform 
        ReturnTarget;

    public Vector3 ReturnPoint => ReturnTarget != null ? ReturnTarget.position : Vector3.zero;

    public enum BorderType
    {
        Death,
        Return,
        Leave
    }
}
