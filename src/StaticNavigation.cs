/*
 * Picks points for the object it sits on from groups of EnemyRespPoint waypoints. NearestPoints
 * scores each waypoint within a distance band by its distance plus a heavy penalty for straying
 * from a preferred facing, then sorts the list. GetRound and GetFreePoint walk these ranked lists
 * and take the first point reachable by a straight NavMesh path. If none is found, they fall back
 * to this object's own position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class StaticNavigation : MonoBehaviour {
    public EnemyRespPoint RoundBig;
    public EnemyRespPoint RoundSmall;
    public EnemyRespPoint OtherPoints;
    public Transform Center;
    public Transform LeftTop;
    public Transform RightTop;
    public Transform LeftBot;
    public Transform RightBot;

    public Vector3 GetRound (float minDist, float maxDist, Vector3 forward, float recomendedDot = 1f) {
        var bigRound = NearestPoints(RoundBig, minDist, maxDist, forward, recomendedDot);
        var smallRound = NearestPoints(RoundSmall, minDist, maxDist, forward, recomendedDot);
        // If one ring has fewer candidates, including none, the first candidate of the other ring
        // is returned at once, without a path check.
        int count = Mathf.Max(bigRound.Count, smallRound.Count);

        for (int n = 0; n < count; n++) {
            if (smallRound.Count < count) return bigRound[n].Value;
            if (bigRound.Count < count) return smallRound[n].Value;

            NavMeshPath smallPath = new NavMeshPath();
            NavMeshPath bigPath = new NavMeshPath();
            NavMesh.CalculatePath(transform.position, smallRound[n].Value, NavMesh.AllAreas, smallPath);
            NavMesh.CalculatePath(transform.position, bigRound[n].Value, NavMesh.AllAreas, bigPath);
            // A path with exactly two corners runs straight from start to goal without turning.
            if (smallPath.corners.Length == 2) {
                if (bigPath.corners.Length == 2) {
                    // When both points qualify, the draw falls below zero with probability
                    // smallKey / (smallKey + bigKey), so the lower score is favoured. Keys 30 and
                    // 10 pick the big-ring point three times in four.
                    return (Random.Range(-smallRound[n].Key, bigRound[n].Key) < 0f) ? bigRound[n].Value : smallRound[n].Value;
                } else return smallRound[n].Value;
            } else if (bigPath.corners.Length == 2) return bigRound[n].Value;
        }
        Debug.Log("fail to found point");
        return transform.position;
    }

    public Vector3 GetFreePoint(float minDist, float maxDist, Vector3 forward, float recomendedDot = 1f) {
        var nearestPoints = NearestPoints(new EnemyRespPoint[] { RoundBig, RoundSmall, OtherPoints }, minDist, maxDist, forward, recomendedDot);

        for (int i = 0; i < nearestPoints.Count; i++) {
            NavMeshPath path = new NavMeshPath();
            NavMesh.CalculatePath(transform.position, nearestPoints[i].Value, NavMesh.AllAreas, path);
            if (path.corners.Length == 2) return nearestPoints[i].Value;
        }
        Debug.Log("fail to found point");
        return transform.position;
    }

    public List<ValuePair<float, Vector3>> NearestPoints (EnemyRespPoint waypoints, float minDist, float maxDist, Vector3 forward, float recomendedDot = 1f) {
        List<ValuePair<float, Vector3>> result = new List<ValuePair<float, Vector3>>();

        for (int i = 0; i < waypoints.Points.Count; i++) {
            var offset = waypoints.Points[i] - transform.position;
            var dot = Vector3.Dot(forward.normalized, offset.normalized);
            var distance = offset.magnitude;
            // Example: at distance 10 with recomendedDot 1, a point dead ahead (dot 1) scores 10,
            // and one to the side (dot 0) scores 10 + 1 * 10 * 10 = 110. One behind at dot -0.5
            // scores 10 + 2.5 * 100 = 260. Distances exactly at minDist or maxDist are excluded.
            if (distance > minDist && distance < maxDist)
                result.Add(new ValuePair<float, Vector3>(distance + (Mathf.Abs(recomendedDot - dot) + (dot < 0f ? 1 : 0)) * distance * 10f, waypoints.Points[i]));
        }

        // Sorting uses the first ValuePair as comparer; lists with zero or one entry are returned
        // as they are.
        if (result.Count > 1) result.Sort(result[0]);
        return result;
    }

    /// <summary>
    /// Uses the same scoring as above, pooled across every waypoint group given.
    /// </summary>
    public List<ValuePair<float, Vector3>> NearestPoints(EnemyRespPoint[] waypoints, float minDist, float maxDist, Vector3 forward, float recomendedDot = 1f) {
        List<ValuePair<float, Vector3>> result = new List<ValuePair<float, Vector3>>();

        for (int i = 0; i < waypoints.Length; i++) {
            for (int n = 0; n < waypoints[i].Points.Count; n++) {
                var offset = waypoints[i].Points[n] - transform.position;
                var dot = Vector3.Dot(forward.normalized, offset.normalized);
                var distance = offset.magnitude;
                if (distance > minDist && distance < maxDist)
                    result.Add(new ValuePair<float, Vector3>(distance + (Mathf.Abs(recomendedDot - dot) + (dot < 0f ? 1 : 0)) * distance * 10f, waypoints[i].Points[n]));
            }
        }

        if (result.Count > 1) result.Sort(result[0]);
        return result;
    }
}
