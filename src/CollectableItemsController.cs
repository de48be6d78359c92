/*
 * Keeps one pool of CollectableItem per CollectableType, plus a static list of the items currently
 * shown. Init must run before the static Show, which takes an item from that type's pool and shows
 * it. Hide deactivates every pooled item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CollectableItemsController : MonoBehaviour {
    public static List<CollectableItem> ActiveItems = new List<CollectableItem>();
    static Dictionary<CollectableItem.CollectableType, ListIterator<CollectableItem>> _items;

    public void Init(Transform worldCollectableItems) {
        ActiveItems.Clear();

        _items = new Dictionary<CollectableItem.CollectableType, ListIterator<CollectableItem>>();
        // Casting the loop index assumes the enum values run 0, 1, … with no gaps, as Money and
        // Health do.
        for (int i = 0; i < System.Enum.GetValues(typeof(CollectableItem.CollectableType)).Length; i++) {
            _items.Add((CollectableItem.CollectableType)i, new ListIterator<CollectableItem>());
        }

        List<CollectableItem> items = Utils.GetListOf<CollectableItem>(transform);
        List<CollectableItem> fromScene = Utils.GetListOf<CollectableItem>(worldCollectableItems);
        // Items placed in the scene are shown where they stand and counted as active at once;
        // items under this controller only join the pools.
        for (int i = 0; i < fromScene.Count; i++) {
            fromScene[i].Show(fromScene[i].transform.position, fromScene[i].Value);
            _items[fromScene[i].Type].list.Add(fromScene[i]);
            ActiveItems.Add(fromScene[i]);
        }
        for (int i = 0; i < items.Count; i++) {
            _items[items[i].Type].list.Add(items[i]);
        }
    }

    public static void Hide() {
        if (_items != null) {
            foreach (ListIterator<CollectableItem> pool in _items.Values) {
                foreach (CollectableItem item in pool.list) {
                    item.Hide();
                }
            }
        }
    }

    public static void Show(CollectableItem.CollectableType type, Vector3 position, float value, bool drop = true, Vector3 velocity = default(Vector3)) {
        CollectableItem item = _items[type].next;
        item.Show(position, value, drop, velocity);
        ActiveItems.Add(item);
    }

    public static void RefreshActiveItems() {
        for (int i = 0; i < ActiveItems.Count; i++) {
            if (!ActiveItems[i].isActiveAndEnabled) {
                // Stepping i back after RemoveAt keeps the element that slid into slot i from
                // being skipped: for [A inactive, B], A is removed and B is then checked at index
                // 0.
                ActiveItems.RemoveAt(i);
                i--;
            }
        }
    }
}
