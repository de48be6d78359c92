/*
 * Auto-aim for the player's tank. Each physics step it looks along the targeting transform (the
 * camera): CurrentRaycastTarget is the object under the crosshair, PlayerCurrentTarget the
 * player's target ahead (ChooseTarget), outlined while chosen. PlayerCurrentTargetOffset is where
 * the crosshair meets that target, relative to its centre (zero when it is off the target).
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoTargetController : MonoBehaviour
{
    public MapActiveObject PlayerCurrentTarget { get; private set; }
    public Vector3 PlayerCurrentTargetOffset { get; private set; }
    public MapActiveObject CurrentRaycastTarget { get; private set; }

    private Transform _targetingTransform;
    private float _distance;

    public void SetTargettingTransform(Transform targetingTransform, float distance)
    {
        _targetingTransform = targetingTransform;
        _distance = distance;
    }

    public void ResetTarget()
    {
        SetTarget(null);
        PlayerCurrentTargetOffset = Vector3.zero;
    }

    private void FixedUpdate()
    {
        if (_targetingTransform == null || WorldController.PlayerTargets == null)
        {
            return;
        }
        RaycastHit hit;
        CurrentRaycastTarget = RaycastTarget(out hit);
        SetTarget(ChooseTarget(WorldController.PlayerTargets, _targetingTransform.position, _targetingTransform.forward, _distance));
        PlayerCurrentTargetOffset = PlayerCurrentTarget != null && CurrentRaycastTarget == PlayerCurrentTarget ? hit.point - PlayerCurrentTarget.center : Vector3.zero;
    }

    private void SetTarget(MapActiveObject target)
    {
        if (target == PlayerCurrentTarget)
        {
            return;
        }
        if (PlayerCurrentTarget != null)
        {
            PlayerCurrentTarget.OutlineSetActive(false);
        }
        PlayerCurrentTarget = target;
        if (target != null)
        {
            target.OutlineSetActive(true);
        }
    }

    /// <summary>
    /// The nearest active object hit along the crosshair, skipping the player's own tank.
    /// </summary>
    private MapActiveObject RaycastTarget(out RaycastHit nearest)
    {
        nearest = default(RaycastHit);
        MapActiveObject result = null;
        float nearestDist = float.MaxValue;
        RaycastHit[] hits = Physics.RaycastAll(_targetingTransform.position, _targetingTransform.forward, _distance, Constants.TARGET_LAYER_MASK);
        for (int i = 0; i < hits.Length; i++)
        {
            MapActiveObject obj = hits[i].collider.GetComponentInParent<MapActiveObject>();
            if (obj == WorldController.PlayerMachine || hits[i].distance >= nearestDist)
            {
                continue;
            }
            nearest = hits[i];
            nearestDist = hits[i].distance;
            result = obj != null && obj.isActive ? obj : null;
        }
        return result;
    }

    /// <summary>
    /// The target of a side (Enemy: EnemyTargets, Friend: PlayerTargets) ahead of a transform,
    /// within Constants.AUTOTARGET_DISTANCE.
    /// </summary>
    public static MapActiveObject CheckTargetByTransform(Transform targetingTransform, DestroybleObject.Faction faction)
    {
        List<MapActiveObject> targets;
        switch (faction)
        {
            case DestroybleObject.Faction.Enemy:
                targets = WorldController.EnemyTargets;
                break;
            case DestroybleObject.Faction.Friend:
                targets = WorldController.PlayerTargets;
                break;
            default:
                targets = new List<MapActiveObject>();
                break;
        }
        return ChooseTarget(targets, targetingTransform.position, targetingTransform.forward, Constants.AUTOTARGET_DISTANCE);
    }

    /// <summary>
    /// Of the active targets within distance, the one nearest the view's heading. The heading is
    /// taken in the ground plane so that the view's downward pitch hides no target at range; the
    /// target's direction keeps its height, so a target below the view near it stays out. The
    /// cone allowed narrows with range, from AUTOTARGET_MAX_ANGLE at the origin to
    /// AUTOTARGET_MIN_ANGLE at the full distance. Null when none qualifies.
    /// </summary>
    public static MapActiveObject ChooseTarget(List<MapActiveObject> targets, Vector3 origin, Vector3 forward, float distance)
    {
        MapActiveObject result = null;
        float bestAngle = float.MaxValue;
        for (int i = 0; i < targets.Count; i++)
        {
            if (!targets[i].isActive)
            {
                continue;
            }
            Vector3 direction = targets[i].center - origin;
            float range = direction.magnitude;
            if (range > distance)
            {
                continue;
            }
            float angle = Vector3.Angle(new Vector3(forward.x, 0, forward.z), direction);
            if (angle <= Mathf.Lerp(Constants.AUTOTARGET_MAX_ANGLE, Constants.AUTOTARGET_MIN_ANGLE, range / distance) && angle < bestAngle)
            {
                result = targets[i];
                bestAngle = angle;
            }
        }
        return result;
    }
}
