/*
 * Loads the chest list resource once and exposes the chests sorted by ID; the name helpers call
 * Init themselves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/ChestList", menuName = "GameConfigs/Base/ChestList", order = 1)]
public class ChestList : ScriptableObject {
    public static List<Chest> Chests { get; private set; }

    private static ChestList _current;
    public List<Chest> items;

    public static void Init() {
        if (_current != null) {
            return;
        }

        _current = Resources.Load<ChestList>("ChestList");
        // Sorting makes list position follow ID, whatever order the asset stores the chests in.
        Chests = _current.items.OrderBy(x => x.ID).ToList();
    }

    /// <summary>
    /// Получить список названий сундуков
    /// </summary>
    public static List<string> GetChestNames() {
        Init();
        return Chests.Select(chest => chest.Name).ToList();
    }
    
    /// <summary>
    /// Получить сундук по его названию
    /// </summary>
    public static Chest GetChestId(string name) {
        Init();
        // Returns null for an unknown name, and the first chest when names repeat.
        return Chests.FirstOrDefault(x => x.Name == name);
    }
}
