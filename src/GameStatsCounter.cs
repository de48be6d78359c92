/*
 * Match totals, one float per StatType, covering destroyed object counts and money and experience
 * gains. Money and experience pass through the bonus multiplier and are also added to PlayerInfo,
 * and money is also recorded in PlayerStatsCounter. Add(Price) maps a reward type onto one of
 * these stats.
 */
using System.Collections.Generic;
using System;
using Dordevel;

public class GameStatsCounter {

    public enum StatType{
        VechiclesDestroyed,
        BuildingsDestroyed,
        TreeDestroyed,
        MoneyGain,
        PremiunMoneyGain,
        ExperienceGain
    }

    private Dictionary<StatType, float> _stats;

    public GameStatsCounter() {
        _stats = new Dictionary<StatType, float>();
        // The enum has default values 0 to 5, so the cast from the index covers every member and
        // GetStats always finds its key.
        for (int i = 0; i < Enum.GetValues(typeof(StatType)).Length; i++) {
            _stats.Add((StatType)i, 0f);
        }
    }

    public float GetStats(StatType type) {
        return _stats[type];
    }

    public Dictionary<StatType, float> GetAllStats() {
        // This returns the live dictionary, so callers see later additions and can change it.
        return _stats;
    }

    public void Add(StatType type, float value) {
        // A MoneyGain of 100 with a bonus of 1.2 adds 120 here and 120 to the player's money.
        // Destruction counts are neither scaled nor passed on.
        if (type == StatType.MoneyGain || type == StatType.PremiunMoneyGain) {
            value *= GameController.BonusManager.GetBonus(Bonus.BonusType.MoneyGain, Weapon.WeaponPlace.Machinegun);
        }
        else if (type == StatType.ExperienceGain) {
            value *= GameController.BonusManager.GetBonus(Bonus.BonusType.ExperienceGain, Weapon.WeaponPlace.Machinegun);
        }
        _stats[type] += value;
        // vvvvvv          PLAYER STATS          vvvvvv
        switch (type) {
            case StatType.MoneyGain:
                PlayerInfo.Add(PlayerInfo.Param.Money, value);
                PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.MoneyGain, value);
                break;
            case StatType.PremiunMoneyGain:
                PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, value);
                PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.PremiumMoneyGain, value);
                break;
            case StatType.ExperienceGain:
                PlayerInfo.Add(PlayerInfo.Param.Experience, value);
                break;
        }
        // ^^^^^^          PLAYER STATS          ^^^^^^
    }

    public void Add(Price reward) {
        // Reward types other than the three below are ignored.
        switch (reward.Type) {
            case PlayerInfo.Param.Money:
                Add(StatType.MoneyGain, reward.Value);
                break;
            case PlayerInfo.Param.PremiumMoney:
                Add(StatType.PremiunMoneyGain, reward.Value);
                break;
            case PlayerInfo.Param.Experience:
                Add(StatType.ExperienceGain, reward.Value);
                break;
        }
    }
}
