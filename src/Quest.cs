/*
 * Tracks player quests and their rewards. Quest holds progress toward a target; QuestList keeps a
 * saved list of quest slots, with null marking an empty slot. Game events such as kills, mission
 * starts and wins, card use and stat gains go to the event methods. Each event method scans every
 * slot, calls AddValue on the quests whose type and filter fields match, and saves the list only
 * if something changed. New quests come from a fixed chain of campaign quests and then from random
 * types, with targets and rewards scaled by player level. Init must run before any event method,
 * because they all index Quests directly.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Quest
{
    /// <summary>
    /// Progress so far, either summed or a running best depending on MaxValue.
    /// </summary>
    public QuestType Type;
    public float Value;
    /// <summary>
    /// Threshold that sets Complete; GenerateQuest always passes it through SetReward, which
    /// truncates it to a whole number.
    /// </summary>
    public float TargetValue;
    /// <summary>
    /// Meaning depends on Type: a mission index for MissionComplete, a card index for CardUsed, and
    /// for SpecificDuelKill a value compared with the current mission's Value.
    /// </summary>
    public float StatValue;
    public PlayerStatsCounter.EnemyType EnemyType;
    public DestroybleObject.ObjectType ObjectType;
    public Weapon.WeaponType WeaponType;
    public Price RewardMoney;
    public int RewardChest;
    /// <summary>
    /// When true, AddValue keeps the largest single report instead of adding reports together.
    /// </summary>
    public bool MaxValue;
    /// <summary>
    /// Both timestamps come from SynchronizedTime.Time, so SynchronizedTime.Init must have run
    /// before any Quest is built, including the CompanyQuests array.
    /// </summary>
    public DateTime GeneratedTime;
    public DateTime UpdateTime;

    /// <summary>
    /// Only AddValue sets this, and nothing here clears it, so a quest stays complete even if more
    /// progress arrives.
    /// </summary>
    public bool Complete;

    /// <summary>
    /// GenerateQuest walks these values as integers, skips 0 and casts back, so reordering the
    /// members changes which types it can pick.
    /// </summary>
    public enum QuestType
    {
        MissionComplete,
        EnemyKill,
        DestroyObject,
        CollectHealth,
        SpecificEnemyKill,
        CaseOpen,
        CardLevelUp,
        EnemyKillWithWeapon,
        CardUsed,
        MissionWon,
        MissionStart,
        LevelGet,
        DuelStart,
        DuelWon,
        DuelKill,
        SpecificDuelKill
    }

    public Quest(QuestType type, float targetValue, Price rewardMoney, int rewardChest, bool maxValue = false,float statValue = 0, PlayerStatsCounter.EnemyType enemyType = PlayerStatsCounter.EnemyType.Other, DestroybleObject.ObjectType objectType = DestroybleObject.ObjectType.None, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        Type = type;
        TargetValue = targetValue;
        Value = 0;
        RewardMoney = rewardMoney;
        RewardChest = rewardChest;
        MaxValue = maxValue;
        StatValue = statValue;
        EnemyType = enemyType;
        ObjectType = objectType;
        WeaponType = weaponType;
        Complete = false;
        GeneratedTime = SynchronizedTime.Time;
        UpdateTime = SynchronizedTime.Time;
    }

    /// <summary>
    /// Example with MaxValue false and TargetValue 3: three calls of 1 reach 3 and set Complete.
    /// With MaxValue true, reports of 2 and then 1 leave Value at 2. The check runs on every call,
    /// so progress past the target keeps Complete true.
    /// </summary>
    public void AddValue(float value)
    {
        if(MaxValue)
        {
            if (Value < value)
                Value = value;
        }
        else
        {
            Value += value;
        }
        if (Value >= TargetValue)
            Complete = true;
        UpdateTime = SynchronizedTime.Time;
    }
}

public static class QuestList
{
    /// <summary>
    /// Fixed-size slot list: Init pads it to at least three entries, and RemoveQuest appends one
    /// entry for each one it removes, so the count stays the same.
    /// </summary>
    public static List<Quest> Quests;
    static bool _initialized = false;

    /// <summary>
    /// Campaign chain, indexed by the saved "CompanyQuestComplete" counter. Each entry has a target
    /// of 1, a StatValue naming the mission to win, a chest reward and no money reward.
    /// </summary>
    public static Quest[] CompanyQuests = new Quest[]
    {
        new Quest(Quest.QuestType.MissionComplete, 1, null, 5, false, 1),
        new Quest(Quest.QuestType.MissionComplete, 1, null, 7, false, 2),
        new Quest(Quest.QuestType.MissionComplete, 1, null, 8, false, 3),
        new Quest(Quest.QuestType.MissionComplete, 1, null, 8, false, 4),
        new Quest(Quest.QuestType.MissionComplete, 1, null, 9, false, 5),
        new Quest(Quest.QuestType.MissionComplete, 1, null, 10, false, 6)
    };

    /// <summary>
    /// Repeated calls do nothing. A saved list with fewer than three entries is padded with nulls;
    /// a longer list is kept whole.
    /// </summary>
    public static void Init()
    {
        if (_initialized)
            return;

        Quests = StaticData.LoadPrefData<List<Quest>>("Quests");
        if (Quests == null)
            Quests = new List<Quest>();
        for (int i = Quests.Count; i < 3; i++)
            Quests.Add(null);

        _initialized = true;
    }

    public static void Save()
    {
        StaticData.SavePrefData<List<Quest>>("Quests", Quests);
    }

    /// <summary>
    /// Enemy kills count toward EnemyKill, SpecificEnemyKill with a matching EnemyType, or
    /// EnemyKillWithWeapon with a matching weapon in campaign missions. In duel missions they count
    /// toward DuelKill, or SpecificDuelKill when StatValue equals the mission's Value. The mission
    /// comes from StaticData.CurrentMission, not from a parameter.
    /// </summary>
    public static void DestroyObject(DestroybleObject target, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        bool haveChanges = false;
        if (target.faction == DestroybleObject.Faction.Enemy)
        {
            if (MissionData.Missions[StaticData.CurrentMission].Type == Mission.MissionType.Company)
            {
                for (int i = 0; i < Quests.Count; i++)
                {
                    if (Quests[i] == null)
                        continue;
                    if (Quests[i].Type == Quest.QuestType.EnemyKill ||
                            (Quests[i].Type == Quest.QuestType.SpecificEnemyKill && Quests[i].EnemyType == target.EnemyType) ||
                            (Quests[i].Type == Quest.QuestType.EnemyKillWithWeapon && Quests[i].WeaponType == weaponType))
                    {
                        Quests[i].AddValue(1);
                        haveChanges = true;
                    }
                }
            }
            else if (MissionData.Missions[StaticData.CurrentMission].Type == Mission.MissionType.Duel)
            {
                for (int i = 0; i < Quests.Count; i++)
                {
                    if (Quests[i] == null)
                        continue;
                    if (Quests[i].Type == Quest.QuestType.DuelKill
                        || (Quests[i].Type == Quest.QuestType.SpecificDuelKill && Quests[i].StatValue == MissionData.Missions[StaticData.CurrentMission].Value))
                    {
                        Quests[i].AddValue(1);
                        haveChanges = true;
                    }
                }
            }
        }

        // Only non-enemy buildings count toward DestroyObject. Enemy buildings take the kill
        // branch above instead.
        if (target.faction != DestroybleObject.Faction.Enemy && target.Type == DestroybleObject.ObjectType.Building)
        {
            for (int i = 0; i < Quests.Count; i++)
            {
                if (Quests[i] == null)
                    continue;
                if (Quests[i].Type == Quest.QuestType.DestroyObject)
                {
                    Quests[i].AddValue(1);
                    haveChanges = true;
                }
            }
        }

        if (haveChanges)
            Save();
    }

    /// <summary>
    /// Campaign missions advance MissionStart quests and duel missions advance DuelStart quests;
    /// any other mission type changes nothing.
    /// </summary>
    public static void MissionStart(int missionID)
    {
        bool haveChanges = false;
        if (MissionData.Missions[missionID].Type == Mission.MissionType.Company)
        {
            for (int i = 0; i < Quests.Count; i++)
            {
                if (Quests[i] == null)
                    continue;
                if (Quests[i].Type == Quest.QuestType.MissionStart)
                {
                    Quests[i].AddValue(1);
                    haveChanges = true;
                }
            }
        }
        else if (MissionData.Missions[missionID].Type == Mission.MissionType.Duel)
        {
            for (int i = 0; i < Quests.Count; i++)
            {
                if (Quests[i] == null)
                    continue;
                if (Quests[i].Type == Quest.QuestType.DuelStart)
                {
                    Quests[i].AddValue(1);
                    haveChanges = true;
                }
            }
        }
        if (haveChanges)
            Save();
    }

    public static void MissionWon(int missionID)
    {
        bool haveChanges = false;
        // A MissionComplete quest counts only when its StatValue equals this mission id.
        // MissionWon quests count for any campaign mission.
        if (MissionData.Missions[missionID].Type == Mission.MissionType.Company)
        {
            for (int i = 0; i < Quests.Count; i++)
            {
                if (Quests[i] == null)
                    continue;
                if ((Quests[i].Type == Quest.QuestType.MissionComplete && Quests[i].StatValue == missionID) ||
                    Quests[i].Type == Quest.QuestType.MissionWon)
                {
                    Quests[i].AddValue(1);
                    haveChanges = true;
                }
            }
        }
        else if(MissionData.Missions[missionID].Type == Mission.MissionType.Duel)
        {
            for (int i = 0; i < Quests.Count; i++)
            {
                if (Quests[i] == null)
                    continue;
                if (Quests[i].Type == Quest.QuestType.DuelWon)
                {
                    Quests[i].AddValue(1);
                    haveChanges = true;
                }
            }
        }
        if (haveChanges)
            Save();
    }

    /// <summary>
    /// Each matching entry in cards adds 1, so repeats count separately. For example, cards [2, 5,
    /// 2] give a CardUsed quest with StatValue 2 two points.
    /// </summary>
    public static void CardUse(List<int> cards)
    {
        bool haveChanges = false;
        for (int i = 0; i < Quests.Count; i++)
        {
            if (Quests[i] == null)
                continue;
            if (Quests[i].Type == Quest.QuestType.CardUsed)
            {
                for (int k = 0; k < cards.Count; k++)
                {
                    if (Quests[i].StatValue == cards[k])
                    {
                        Quests[i].AddValue(1);
                        haveChanges = true;
                    }
                }
            }
        }
        if (haveChanges)
            Save();
    }
    
    /// <summary>
    /// The count passes straight to AddValue. Stat types without a case below change nothing, but
    /// the quest panel is still refreshed.
    /// </summary>
    public static void AddStat(PlayerStatsCounter.StatType type, float count = 1)
    {
        bool haveChanges = false;
        switch (type)
        {
            case PlayerStatsCounter.StatType.CaseOpen:
                for (int i = 0; i < Quests.Count; i++)
                {
                    if (Quests[i] == null)
                        continue;
                    if (Quests[i].Type == Quest.QuestType.CaseOpen)
                    {
                        Quests[i].AddValue(count);
                        haveChanges = true;
                    }
                }
                break;
            case PlayerStatsCounter.StatType.CardLevel:
                for (int i = 0; i < Quests.Count; i++)
                {
                    if (Quests[i] == null)
                        continue;
                    if (Quests[i].Type == Quest.QuestType.CardLevelUp)
                    {
                        Quests[i].AddValue(count);
                        haveChanges = true;
                    }
                }
                break;
            case PlayerStatsCounter.StatType.CollectHealth:
                for (int i = 0; i < Quests.Count; i++)
                {
                    if (Quests[i] == null)
                        continue;
                    if (Quests[i].Type == Quest.QuestType.CollectHealth)
                    {
                        Quests[i].AddValue(count);
                        haveChanges = true;
                    }
                }
                break;
            case PlayerStatsCounter.StatType.LevelGained:
                for (int i = 0; i < Quests.Count; i++)
                {
                    if (Quests[i] == null)
                        continue;
                    if (Quests[i].Type == Quest.QuestType.LevelGet)
                    {
                        Quests[i].AddValue(count);
                        haveChanges = true;
                    }
                }
                break;
            default:
                break;
        }
        if (haveChanges)
            Save();
        QuestPanel.RefreshStatic();
    }

    /// <summary>
    /// A quest that is not in the list is ignored. Otherwise the slot count is kept by appending at
    /// the end, so later quests shift up one place. Finishing a campaign quest bumps the counter,
    /// and the next chain entry is appended only if no other MissionComplete quest remains and the
    /// chain is not used up. For example, a counter going from 5 to 6 with six entries appends
    /// null.
    /// </summary>
    public static void RemoveQuest(Quest quest)
    {
        if(Quests.Contains(quest))
        {
            Quests.Remove(quest);
            if (quest.Type == Quest.QuestType.MissionComplete)
            {
                int completeQuest = SPlayerPrefs.GetInt("CompanyQuestComplete", 0) + 1;
                SPlayerPrefs.SetInt("CompanyQuestComplete", completeQuest);
                if (Quests.All(x => x == null || x.Type != Quest.QuestType.MissionComplete) && completeQuest < CompanyQuests.Length)
                    Quests.Add(CompanyQuests[completeQuest]);
                else
                    Quests.Add(null);
            }
            else
                Quests.Add(null);
        }
    }

    /// <summary>
    /// The next campaign quest wins whenever none is in the list and the chain is not used up.
    /// Otherwise one type is drawn uniformly from those not already in a slot, leaving out index 0,
    /// the duel types below level 3 and SpecificDuelKill below level 10. If no type is left,
    /// indexing the empty list throws.
    /// </summary>
    public static Quest GenerateQuest()
    {
        int completeQuest = SPlayerPrefs.GetInt("CompanyQuestComplete", 0);
        if (Quests.All(x => x == null || x.Type != Quest.QuestType.MissionComplete) && completeQuest < CompanyQuests.Length)
            return CompanyQuests[completeQuest];
        List<Quest.QuestType> availableQuests = new List<Quest.QuestType>();
        for (int i = 0; i < Enum.GetValues(typeof(Quest.QuestType)).Length; i++)
        {
            if (i == 0)
                continue;
            if (StaticData.PlayerLevel.Value < 3 && (i == (int)Quest.QuestType.DuelKill || i == (int)Quest.QuestType.DuelStart || i == (int)Quest.QuestType.DuelWon))
                continue;
            if (StaticData.PlayerLevel.Value < 10 && i == (int)Quest.QuestType.SpecificDuelKill)
                continue;
            if (Quests.All(x => x == null || (int)x.Type != i))
                availableQuests.Add((Quest.QuestType)i);
        }

        Quest.QuestType newType = availableQuests[UnityEngine.Random.Range(0, availableQuests.Count)];
        switch (newType)
        {
            case Quest.QuestType.EnemyKill:
                // Targets grow with player level and are truncated in SetReward. At level 4 this
                // gives 12; CaseOpen at level 9 gives 1 + 0.73 × 3 = 3.19, which becomes 3.
                return SetReward(new Quest(newType, 3 * StaticData.PlayerLevel.Value, null, 0));
            case Quest.QuestType.DestroyObject:
                return SetReward(new Quest(newType, 3 * StaticData.PlayerLevel.Value, null, 0, false, 0, PlayerStatsCounter.EnemyType.Other, DestroybleObject.ObjectType.Building));
            case Quest.QuestType.CollectHealth:
                return SetReward(new Quest(newType, 1 * StaticData.PlayerLevel.Value, null, 0));
            case Quest.QuestType.SpecificEnemyKill:
                // The integer overload of Random.Range excludes its maximum, so the enemy type is
                // one of the values 1 to 3.
                return SetReward(new Quest(newType, 2 + 0.5f * StaticData.PlayerLevel.Value, null, 0, false, 0, (PlayerStatsCounter.EnemyType)UnityEngine.Random.Range(1, 4)));
            case Quest.QuestType.CaseOpen:
                return SetReward(new Quest(newType, 1 + 0.73f * Mathf.Sqrt(StaticData.PlayerLevel.Value), null, 0));
            case Quest.QuestType.CardLevelUp:
                return SetReward(new Quest(newType, 1, null, 0));
            case Quest.QuestType.EnemyKillWithWeapon:
                List<Weapon.WeaponType> avilableWeaponTypes = new List<Weapon.WeaponType>();
                // CardsCollection and CardList.Cards are read with the same index, so they must
                // line up card for card. If no weapon card is bought, the pick below throws.
                for (int i = 0; i < StaticData.CardsCollection.Count; i++)
                {
                    if (StaticData.CardsCollection[i].Bought && CardList.Cards[i].Type == Card.CardType.Weapon)
                        avilableWeaponTypes.Add(CardList.Cards[i].WeaponType);
                }
                return SetReward(new Quest(newType, 2 + 0.5f * StaticData.PlayerLevel.Value, null, 0, false, 0, PlayerStatsCounter.EnemyType.Other, DestroybleObject.ObjectType.None, avilableWeaponTypes[UnityEngine.Random.Range(0, avilableWeaponTypes.Count)]));
            case Quest.QuestType.CardUsed:
                List<int> availableCards = new List<int>();
                for (int i = 0; i < StaticData.CardsCollection.Count; i++)
                {
                    if (StaticData.CardsCollection[i].Bought)
                        availableCards.Add(i);
                }
                return SetReward(new Quest(newType, 3+0.233f*StaticData.PlayerLevel.Value, null, 0, false, availableCards[UnityEngine.Random.Range(0, availableCards.Count)]));
            case Quest.QuestType.MissionWon:
                return SetReward(new Quest(newType, 2 + 0.1f * StaticData.PlayerLevel.Value, null, 0));
            case Quest.QuestType.MissionStart:
                return SetReward(new Quest(newType, 3 + 0.233f * StaticData.PlayerLevel.Value, null, 0));
            case Quest.QuestType.LevelGet:
                return SetReward(new Quest(newType, 1, null, 0));
            case Quest.QuestType.DuelStart:
                return SetReward(new Quest(newType, 3 + 0.233f * StaticData.PlayerLevel.Value, null, 0));
            case Quest.QuestType.DuelWon:
                return SetReward(new Quest(newType, 2 + 0.1f * StaticData.PlayerLevel.Value, null, 0));
            case Quest.QuestType.DuelKill:
                return SetReward(new Quest(newType, 2 + 0.267f * StaticData.PlayerLevel.Value, null, 0));
            case Quest.QuestType.SpecificDuelKill:
                return SetReward(new Quest(newType, 2 + 0.267f * StaticData.PlayerLevel.Value, null, 0, false, UnityEngine.Random.Range(1,4)));
            default:
                return null;
        }
    }
    /// <summary>
    /// About 20% of draws give a chest by level band, about 40% premium money and about 40% regular
    /// money.
    /// </summary>
    static Quest SetReward(Quest quest)
    {
        quest.TargetValue = (int)quest.TargetValue;
        float rand = UnityEngine.Random.value;
        if (rand > 0.8f)
        {
            quest.RewardMoney = null;
            if (StaticData.PlayerLevel.Value < 10)
                quest.RewardChest = 14;
            else if (StaticData.PlayerLevel.Value < 20)
                quest.RewardChest = 8;
            else if (StaticData.PlayerLevel.Value < 30)
                quest.RewardChest = 9;
        }
        else
        {
            if (rand > 0.4f)
            {
                // Premium amount is 2 plus a tenth of the level, truncated and capped at 5. For
                // example, level 25 gives 4.5, which becomes 4, and the cap is reached from level
                // 30.
                int reward = (int)(2 + StaticData.PlayerLevel.Value/10f);
                if (reward > 5)
                    reward = 5;
                quest.RewardMoney = new Price() { Type = PlayerInfo.Param.PremiumMoney, Value = reward };
            }
            else
            {
                // Level 50 gives 790; from level 71 on the amount is capped at 1000.
                int reward = 290 + 10 * StaticData.PlayerLevel.Value;
                if (reward > 1000)
                    reward = 1000;
                quest.RewardMoney = new Price() { Type = PlayerInfo.Param.Money, Value = reward };
            }
        }
        return quest;
    }

    /// <summary>
    /// Builds localization keys. The SpecificEnemy key ends with the enum member's name, and the
    /// SpecificDuel key ends with StatValue as an integer.
    /// </summary>
    public static string QuestDescription(Quest quest)
    {
        switch (quest.Type)
        {
            case Quest.QuestType.EnemyKill:
                return Localizator.s("QuestEnemyKill");
            case Quest.QuestType.MissionComplete:
                return Localizator.s("QuestMissionComplete") + '\n' + Localizator.s(MissionData.Missions[(int)quest.StatValue].Name);
            case Quest.QuestType.DestroyObject:
                return Localizator.s("QuestDestroyObject");
            case Quest.QuestType.CollectHealth:
                return Localizator.s("QuestCollectHealth");
            case Quest.QuestType.SpecificEnemyKill:
                return Localizator.s("QuestSpecificEnemyKill") + " " + Localizator.s("QuestSpecificEnemy" + quest.EnemyType);
            case Quest.QuestType.CaseOpen:
                return Localizator.s("QuestCaseOpen");
            case Quest.QuestType.CardLevelUp:
                return Localizator.s("QuestCardLevelUp");
            case Quest.QuestType.EnemyKillWithWeapon:
                // First throws if no weapon card has this quest's WeaponType.
                return Localizator.s("QuestEnemyKillWithWeapon") + " " + Localizator.s(CardList.Cards.First(x => x.Type == Card.CardType.Weapon && x.WeaponType == quest.WeaponType).Name);
            case Quest.QuestType.CardUsed:
                return Localizator.s("QuestCardUsed") + " " + Localizator.s(CardList.Cards[(int)quest.StatValue].Name);
            case Quest.QuestType.MissionWon:
                return Localizator.s("QuestMissionWon");
            case Quest.QuestType.MissionStart:
                return Localizator.s("QuestMissionStart");
            case Quest.QuestType.LevelGet:
                return Localizator.s("QuestLevelGet");
            case Quest.QuestType.DuelStart:
                return Localizator.s("QuestDuelStart");
            case Quest.QuestType.DuelWon:
                return Localizator.s("QuestDuelWon");
            case Quest.QuestType.DuelKill:
                return Localizator.s("QuestDuelKill");
            case Quest.QuestType.SpecificDuelKill:
                return Localizator.s("QuestDuelKill") + " " + Localizator.s("QuestSpecificDuel" + (int)quest.StatValue);
            default:
                return "Quest description failed 0/10";
        }
    }

    public static string QuestProgress(Quest quest)
    {
        // F0 rounds to whole numbers; Value 2 with target 12 shows "2/12".
        return quest.Value.ToString("F0") + "/" + quest.TargetValue.ToString("F0");
    }

    /// <summary>
    /// True if any slot holds a completed quest, whether or not its reward has been claimed.
    /// </summary>
    public static bool HaveCompleteQuest()
    {
        for (int i = 0; i < Quests.Count; i++)
            if (Quests[i] != null && Quests[i].Complete)
                return true;
        return false;
    }
}
