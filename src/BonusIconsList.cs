/*
 * Maps bonus types and named parameters to display sprites, loaded once from the BonusIconsList
 * resource into static lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class BonusParamIcon {
    public Bonus.BonusType Key;
    public string Name;
    public Sprite Value;
}

[Serializable]
public class OtherParamIcon {
    public string Name;
    public Sprite Value;
}

[CreateAssetMenu(fileName = "Assets/Resources/BonusIconsList", menuName = "GameConfigs/Base/BonusIconsList", order = 1)]
public class BonusIconsList : ScriptableObject {
    public static List<BonusParamIcon> BonusParams { get; private set; }
    public static List<OtherParamIcon> OtherParams { get; private set; }

    public List<BonusParamIcon> paramIcons;
    public List<OtherParamIcon> otherParamIcons;

    private static BonusIconsList _current;
    /// <summary>
    /// Returns null when no entry has this type; Init must run first, or BonusParams is still null.
    /// </summary>
    public static BonusParamIcon GetIcon(Bonus.BonusType paramType) {
        return BonusParams.FirstOrDefault(x => x.Key == paramType);
    }

    /// <summary>
    /// The name must match exactly, case included.
    /// </summary>
    public static OtherParamIcon GetIcon(string paramName) {
        return OtherParams.FirstOrDefault(x => x.Name == paramName);
    }

    /// <summary>
    /// Later calls return at once, and the static lists refer to the loaded asset's own lists.
    /// </summary>
    public static void Init() {
        if (_current != null) {
            return;
        }

        _current = Resources.Load<BonusIconsList>("BonusIconsList");
        BonusParams = _current.paramIcons;
        OtherParams = _current.otherParamIcons;
    }
}
