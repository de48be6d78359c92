/*
 * On every physics step, moves this object onto Target and then adds Offset, in world space or in
 * the parent's local space.
 */
using UnityEngine;

public class NotePoint : MonoBehaviour
{
    public Transform Target;
    public Vector3 Offset;
    public bool OffsetInLocal;

    Transform _myTransform;

    void Awake()
    {
        _myTransform = transform;
    }

	void FixedUpdate () 
    {
        _myTransform.position = Target.position;
        // The local offset is added after the world position is set, so the parent's rotation and
        // scale apply to it.
        if (OffsetInLocal)
            _myTransform.localPosition += Offset;
        else
            _myTransform.position += Offset;
	}
}
