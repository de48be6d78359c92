/*
 * Configures a chest: its icons, open animation and opening time, resource drops with count
 * ranges, and card drops by list or rarity with a drop chance.
 */
using System;
using UnityEngine;

[Serializable]
public class Chest {
    [Serializable]
    public class DropResourse {
        public PlayerInfo.Param Type;
        public int MinCount = 1, MaxCount = 2;
    }

    [Serializable]
    public class DropCard {
        public CardName[] Cards;
        public bool AllCards = false;
        public Card.CardRare CardRare;
        /// <summary>
        /// Only MaxCount has an initializer, so MinCount starts at 0.
        /// </summary>
        public int MinCount, MaxCount = 1;
        public float DropChance = 0.5f;
    }

    public string Name;
    public int ID;

    public Sprite Icon;
    public Sprite IconSmall;
    public string OpenAnimationName;

    public DropResourse[] Resourses;
    public DropCard[] Cards;
    public float TimeToOpen;
}
