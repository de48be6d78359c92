/*
 * Defines one card: its identity and icon, its kind, bonuses scaled by card level, a weapon type
 * that selects the weapon place, and a rarity that picks its frame sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class Card {
    public enum CardType {
        Weapon,
        Bonus,
        Skin,
    }

    public enum CardRare {
        Simple,
        Rare,
        Epic,
        Legendary
    }
    
    public string Name;
    public int ID;
    public string Description;
    public Sprite Icon;

    public CardType Type;
    public Weapon.WeaponType WeaponType;
    public Bonus[] Bonuses;
    
    public CardRare RareType;
    public Texture TankTexture;
    public GameObject Object;
}
