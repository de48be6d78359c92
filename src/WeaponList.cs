/*
 * Loads the WeaponList asset once and indexes its entries by weapon type. Init must run before
 * Items or WeaponPlace are used. A duplicate Type makes Dictionary.Add throw, and a type with no
 * entry makes WeaponPlace throw KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/WeaponList", menuName = "GameConfigs/Base/WeaponList", order = 1)]
public class WeaponList : ScriptableObject
{
    static WeaponList _current;
    public static void Init()
    {
        if (_current != null)
            return;

        _current = Resources.Load<WeaponList>("WeaponList");

        Items = new Dictionary<Weapon.WeaponType, Weapon>();
        for(int i = 0; i < _current.items.Count; i++)
            Items.Add(_current.items[i].Type, _current.items[i]);
    }

    public List<Weapon> items;

    public static Dictionary<Weapon.WeaponType, Weapon> Items;

    static public Weapon.WeaponPlace WeaponPlace(Weapon.WeaponType weaponType)
    {
        return Items[weaponType].Place;
    }
}
