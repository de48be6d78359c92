// Stand-in for the vehicle AI asset: drives its transform toward the next waypoint or the chase target
// at a plain speed, facing where it goes, and reports the end of a lap (or reaching the target).
using System;
using System.Collections.Generic;
using UnityEngine;

public class RCC_AIWaypointsContainer : MonoBehaviour
{
    public List<Transform> waypoints = new List<Transform>();
}

public class RCC_AICarController : MonoBehaviour
{
    public enum AIType { CircleWaypoints, ReturnWaypoints, OnWayWaypoints, ChasePlayer }

    public AIType _AIType;
    public RCC_AIWaypointsContainer waypointsContainer;
    public Transform targetChase;
    public Action OnLapComplete;

    const float Speed = 10f, Reach = 3f;
    int current, step = 1;
    bool arrived, finished;

    public void Init() { current = 0; step = 1; arrived = finished = false; }

    void FixedUpdate()
    {
        Transform goal = targetChase;
        if (_AIType != AIType.ChasePlayer)
        {
            if (waypointsContainer == null || waypointsContainer.waypoints.Count == 0) return;
            goal = waypointsContainer.waypoints[Math.Min(current, waypointsContainer.waypoints.Count - 1)];
        }
        if (goal == null) return;
        Vector3 to = goal.position - transform.position;
        to.y = 0;
        float dist = to.magnitude;
        if (dist <= Reach)
        {
            if (!arrived) { arrived = true; Reached(); }
            return;
        }
        arrived = false;
        // The stub turns and moves the transform itself at a fixed speed, with no wheels, physics
        // or throttle, while the asset's AI feeds steering and throttle input to its car
        // controller.
        transform.rotation = Quaternion.LookRotation(to);
        transform.position += to / dist * Math.Min(Speed * Time.fixedDeltaTime, dist);
    }

    void Reached()
    {
        if (_AIType != AIType.ChasePlayer)
        {
            int n = waypointsContainer.waypoints.Count;
            if (current + step >= 0 && current + step < n) { current += step; arrived = false; return; }
            if (_AIType == AIType.CircleWaypoints) current = 0;
            else if (_AIType == AIType.ReturnWaypoints) { step = -step; current = Math.Max(0, Math.Min(n - 1, current + step)); }
            else if (finished) return;
            else finished = true;
            arrived = false;
        }
        if (OnLapComplete != null) OnLapComplete();
    }
}
