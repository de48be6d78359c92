/*
 * Holds world-space points and a look transform, and draws each point in the editor as a small
 * solid sphere and a large wire sphere. A context-menu command drops the points onto the ground.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyRespPoint : MonoBehaviour 
{
    public List<Vector3> Points;
    public Transform LookPoint;
    void OnDrawGizmos()
    {
        if (Points == null)
            return;
        for (int i = 0; i < Points.Count; i++)
        {
            Gizmos.color = new Color(0, 1, 1, 0.3f);
            Gizmos.DrawSphere(Points[i], 2);
            Gizmos.DrawWireSphere(Points[i], 20);
        }
    }

    [ContextMenu("Put WayPoints To Ground")]
    public void GroundWayPoints()
    {
        for (int i = 0; i < Points.Count; i++)
        {
            Vector3 temp = Points[i];
            temp.y += 500;
            RaycastHit hit;
            // Casts down from 500 units above the point, up to 2000 units, against layer mask 1.
            // Points with no hit stay where they were.
            if (Physics.Raycast(temp, Vector3.down, out hit, 2000, 1))
            {
                Points[i] = hit.point;
            }
        }
    }
}
