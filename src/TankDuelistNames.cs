/*
 * Loads the TankDuelistNames asset from Resources on first access and caches it; it stays null if
 * no such asset exists.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/TankDuelistNames", menuName = "GameConfigs/Base/TankDuelistNames", order = 1)]
public class TankDuelistNames : ScriptableObject
{
    public string[] Names;

    static TankDuelistNames _instant;
    public static TankDuelistNames Instant
    {
        get
        {
            if(_instant == null)
                _instant = Resources.Load<TankDuelistNames>("TankDuelistNames");
            return _instant;
        }
    }
}
