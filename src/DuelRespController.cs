using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class DuelRespController : MonoBehaviour
{
    public RCC_AIWaypointsContainer RespPoints;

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

    public void SetPlace(Transform target)
    {
        List<Vector3> list = new List<Vector3>();
        for (int i = 0; i < WorldController.TankDuelistList.Count; i++)
        {
            list.Add(WorldController.TankDuelistList[i].transform.position);
        }
        list.Add(WorldController.PlayerMachine.transform.position);

        var indexMax = 0;
        float value = 0;
        var forbidden = new List<int>();
        for (int j = 0; j < RespPoints.waypoints.Count; j++)
        {
            var val = (RespPoints.waypoints[j].transform.position - list[0]).magnitude;
            for (int k = 1; k < list.Count; k++)
            {
                var val2 = (RespPoints.waypoints[j].transform.position - list[k]).magnitude;
                if (val2 < val)
                {
                    val = val2;
                }
            }
            if (val > 300)
            {
                forbidden.Add(j);
            }
            if (Mathf.Abs(val - value) <= 1.0f)
            {
                if (UnityEngine.Random.value > 0.5f)
                {
                    indexMax = j;
                    value = val;
                }
            }
            else if (val > value)
            {
                indexMax = j;
                value = val;
            }
        }

        if (!forbidden.Contains(indexMax))
        {
            forbidden.Add(indexMax);
        }

        indexMax = UnityEngine.Random.Range(0, forbidden.Count);

        target.transform.position = RespPoints.waypoints[forbidden[indexMax]].transform.position;
        target.transform.eulerAngles = RespPoints.waypoints[forbidden[indexMax]].transform.eulerAngles;
    }
}
