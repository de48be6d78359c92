/*
 * Respawns duel tanks after a delay and places them at the spawn waypoint chosen by SetPlace. Resp
 * schedules the respawn for the player's machine or for a TankDuelist. When the delay ends, the
 * tank is re-initialised and placed only if GameController.isGame still holds. A duelist respawn
 * also refreshes the radar and mission panels.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class DuelRespController : MonoBehaviour
{
    public RCC_AIWaypointsContainer RespPoints;

    /// <summary>
    /// Objects that are neither the current player nor carry a TankDuelist are not respawned.
    /// </summary>
    public void Resp(DestroybleObject tank, float time)
    {
        if (tank.Type == DestroybleObject.ObjectType.CurrentPlayer)
        {
            DOVirtual.DelayedCall(time, delegate()
            {
                if (GameController.isGame)
                {
                    WorldController.FightUi.PlayerReInit();
                    SetPlace(WorldController.PlayerMachine.transform);
                }
            });
        }
        else
        {
            TankDuelist duelist = tank.GetComponent<TankDuelist>();
            if (duelist != null)
            {
                DOVirtual.DelayedCall(time, delegate()
                {
                    if (GameController.isGame)
                    {
                        duelist.Init();
                        SetPlace(duelist.transform);

                        WorldController.FightUi.RadarPanel.Init(GameController.instance.WorldMissionController, WorldController.FightUi.CameraControll.CameraTransform);
                        WorldController.FightUi.MissionInfoPanel.Refresh();
                    }
                });
            }
        }
    }

    /// <summary>
    /// Scores each waypoint by its distance to the nearest tank, counting the player and every
    /// listed duelist, the target included. Example: nearest distances 250, 320 and 410 give
    /// candidates 1 and 2, one picked at random; distances 100 and 200 leave only waypoint 1.
    /// </summary>
    public void SetPlace(Transform target)
    {
        List<Vector3> tankPositions = new List<Vector3>();
        for (int i = 0; i < WorldController.TankDuelistList.Count; i++)
        {
            tankPositions.Add(WorldController.TankDuelistList[i].transform.position);
        }
        // The player is appended last, so index 0 always exists for the nearest-distance scan.
        tankPositions.Add(WorldController.PlayerMachine.transform.position);

        var indexMax = 0;
        float maxDistance = 0;
        var candidates = new List<int>();
        for (int j = 0; j < RespPoints.waypoints.Count; j++)
        {
            var nearestDistance = (RespPoints.waypoints[j].transform.position - tankPositions[0]).magnitude;
            for (int k = 1; k < tankPositions.Count; k++)
            {
                var distance = (RespPoints.waypoints[j].transform.position - tankPositions[k]).magnitude;
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                }
            }
            // Waypoints farther than 300 units from every tank become candidates.
            if (nearestDistance > 300)
            {
                candidates.Add(j);
            }
            // Distances within 1 unit of the best so far count as a tie and take over with even
            // chance, so near-equal farthest spots vary between respawns.
            if (Mathf.Abs(nearestDistance - maxDistance) <= 1.0f)
            {
                if (UnityEngine.Random.value > 0.5f)
                {
                    indexMax = j;
                    maxDistance = nearestDistance;
                }
            }
            else if (nearestDistance > maxDistance)
            {
                indexMax = j;
                maxDistance = nearestDistance;
            }
        }

        // The farthest waypoint is always a candidate, so a non-empty waypoint list never leaves
        // the random pick empty.
        if (!candidates.Contains(indexMax))
        {
            candidates.Add(indexMax);
        }

        indexMax = UnityEngine.Random.Range(0, candidates.Count);

        target.transform.position = RespPoints.waypoints[candidates[indexMax]].transform.position;
        // Rotation is copied too, so the waypoint's facing sets the spawn heading.
        target.transform.eulerAngles = RespPoints.waypoints[candidates[indexMax]].transform.eulerAngles;
    }
}
