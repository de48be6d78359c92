/*
 * Lays a chain of bone transforms along the ground as a bending arrow, starting at a point and
 * turning from startForward toward direction. Awake sizes a position cache to the bone count and
 * hides the object. Show places each bone after the one before it and drops it onto ground found
 * by a downward raycast. If a bone finds no ground, or jumps too far in height, Show runs once
 * more with a shorter direction and no further rebuild. It then aims each bone at the next cached
 * position and activates the object.
 */
using System.Collections.Generic;

using UnityEngine;
using DG.Tweening;

public class BoneArrow : MonoBehaviour
{

    public List<Transform> Bones;

    public float NormalBoneDistance = 1;
    Vector3 _raycastOffset = new Vector3(0, 50, 0);

    private List<Vector3> _bonesPosition;

    void Awake()
    {
        _bonesPosition = new List<Vector3>();
        for (int i = 0; i < Bones.Count; i++)
        {
            _bonesPosition.Add(Vector3.zero);
        }
        Hide();
    }


    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show(Vector3 startPosition, Vector3 startForward, Vector3 direction, bool rebuild = true)
    {
        RaycastHit hit;
        Vector3 bonePosition;
        // Forwards are blended linearly per bone, e.g. 4 bones, startForward (0,0,1), direction
        // (1,0,1) gives a step of (0.25,0,0), so bone 3 faces (0.75,0,1) and never fully reaches
        // direction.
        Vector3 stepForward = (direction - startForward) / Bones.Count;
        for (int i = 0; i < Bones.Count; i++)
        {
            Bones[i].forward = startForward + stepForward * i;
            if (i > 0)
            {
                // Spacing grows with the length of direction, so a longer direction vector
                // stretches the whole arrow.
                Bones[i].position = Bones[i - 1].position + Bones[i - 1].forward * NormalBoneDistance * direction.magnitude;
            }
            else
            {
                Bones[i].position = startPosition;
            }

            bonePosition = Bones[i].position;
            // Casts 100 units down from 50 above the bone on layer mask 1, which is only layer 0.
            if (Physics.Raycast(bonePosition + _raycastOffset, Vector3.down, out hit, 100.0f, 1))
            {
                bonePosition.y = hit.point.y + 0.7f;
                Bones[i].position = bonePosition;
                if (rebuild && i > 0)
                {
                    // A height step over 0.5 between neighbours restarts the layout aimed at the
                    // last bone that fit.
                    if (Mathf.Abs(Bones[i].position.y - Bones[i - 1].position.y) > 0.5f)
                    {
                        Show(startPosition, startForward, (Bones[i - 1].position - startPosition) / Bones.Count / NormalBoneDistance / direction.magnitude, false);
                        return;
                    }
                }
            }
            else
            {
                // No ground under this bone: rebuild toward the previous bone.
                if (rebuild && i > 0)
                {
                    Show(startPosition, startForward, Bones[i - 1].position - startPosition, false);
                    return;
                }
            }
            _bonesPosition[i] = Bones[i].position;
        }
        // The last bone has no successor, so it keeps its interpolated forward.
        for (int i = 0; i < Bones.Count - 1; i++)
        {
            Bones[i].rotation = Quaternion.LookRotation(_bonesPosition[i + 1] - _bonesPosition[i]);
        }
        gameObject.SetActive(true);
    }
}
