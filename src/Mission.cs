/*
 * Configures a mission: its scene name, recommended card IDs, reward chests each with a chance
 * defaulting to 1, required player level defaulting to 1, its type and a float Value.
 */
using System;
using UnityEngine;

[Serializable]
public class Mission {
    public string Name;
    public Sprite Icon;
    public string Description;
    public int ID;
    public string LevelName;
    public int[] RecommendedCards;
    public MissionRewardDrop[] RewardChests;
    public int LevelReq = 1;
    public MissionType Type;
    public float Value;
    public Texture2D ColorCorrect;
    public string StartGirlText;

    [Serializable]
    public class MissionRewardDrop {
        public ChestName Chest;
        public float Chance = 1;
    }

    public enum MissionType {
        Company,
        Survival,
        Duel,
        Polygon
    }
}
