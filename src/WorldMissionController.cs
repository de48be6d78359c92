/*
 * Tracks mission objectives for a scene: primary and secondary targets, each a set of map objects
 * with a destroy or save action and rewards, plus trigger zones tied to objects. Init resets every
 * completion flag and creates the progress event. Reporting a changed object finds the first
 * objective that lists it and raises OnMissionProgress with that objective. Listeners decide what
 * the change means; nothing here sets Completed or Complete to true.
 */
using System;
using UnityEngine;

public class WorldMissionController : MonoBehaviour
{
    [Serializable]
    public class MissionTarget
    {
        public enum ActionType { Destroy, Save }

        public string Description;

        public ActionType TargetAction;

        public MapActiveObject[] Target;
        public Price[] Rewards;
        public bool Completed;
    }

    [Serializable]
    public class MissionTriggerEvent
    {
        public enum TriggerType
        {
            /// <summary>
            /// Уничтожить до входа игрока в зону
            /// </summary>
            DestroyBeforeEnter,
            /// <summary>
            /// Защитить до входа игрока в зону
            /// </summary>
            SaveUntillEnter,
            /// <summary>
            /// Уничтожить до выхода игрока из зоны
            /// </summary>
            DestroyBeforeExit,
            /// <summary>
            /// Защитить до выхода игрока из зоны
            /// </summary>
            SaveUntilExit
        }
        public TriggerType Type;
        public DestroybleObject Target;
        public Collider Trigger;

        public bool Complete;
    }

    /// <summary>
    /// Created in Init, so Init must run before any MissionStateChange call.
    /// </summary>
    public Event<MissionTarget> OnMissionProgress;

    public MissionTarget[] Targets;
    public MissionTarget[] SecondaryTargets;

    public MissionTriggerEvent[] MissionTriggers;

    public void Init()
    {
        OnMissionProgress = new Event<MissionTarget>();
        // A null trigger array becomes empty so the reset loop and later readers can iterate it.
        if (MissionTriggers == null) MissionTriggers = new MissionTriggerEvent[0];
        for (int i = 0; i < MissionTriggers.Length; i++)
        {
            MissionTriggers[i].Complete = false;
        }
        for (int i = 0; i < Targets.Length; i++)
        {
            Targets[i].Completed = false;
        }

        for (int i = 0; i < SecondaryTargets.Length; i++)
        {
            SecondaryTargets[i].Completed = false;
        }
    }

    /// <summary>
    /// Primary targets are checked before secondary ones, and the search stops at the first match.
    /// An object listed in several objectives only reports the first. An unknown object raises
    /// nothing.
    /// </summary>
    public void MissionStateChange(DestroybleObject destroybleObject)
    {
        for (int i = 0; i < Targets.Length; i++)
        {
            for (int j = 0; j < Targets[i].Target.Length; j++)
            {
                if (Targets[i].Target[j] == destroybleObject)
                {
                    MissionStateChange(Targets[i]);
                    return;
                }
            }
        }
        for (int i = 0; i < SecondaryTargets.Length; i++)
        {
            for (int j = 0; j < SecondaryTargets[i].Target.Length; j++)
            {
                if (SecondaryTargets[i].Target[j] == destroybleObject)
                {
                    MissionStateChange(SecondaryTargets[i]);
                    return;
                }
            }
        }
    }
    public void MissionStateChange(MissionTarget missionTarget)
    {
        OnMissionProgress.Invoke(missionTarget);
    }
}
