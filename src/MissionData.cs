/*
 * Loads the mission list once from the Resources asset "MissionData" and exposes it through static
 * members, sorted by ID.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/MissionData", menuName = "GameConfigs/Base/MissionData", order = 1)]
public class MissionData : ScriptableObject
{
    private static MissionData _current;
    public List<Mission> items;

    public static List<Mission> Missions { get; private set; }
    public static int Count { get { return Missions.Count; } }

    public static void Init()
    {
        // Later calls return at once. Missions stays null until the first Init, so Count must not
        // be read before then.
        if (_current != null)
            return;

        _current = Resources.Load<MissionData>("MissionData");
        Missions = _current.items.OrderBy(x => x.ID).ToList();
    }
}
