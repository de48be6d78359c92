/*
 * Holds the game's global settings and player progress in static fields, loads them at startup and
 * writes them back on Save. Init must run before the data is used. It starts the other static
 * systems in a fixed order and sets up the ad plugin. It then calls Load, which fills in defaults
 * for missing keys and pads saved card data to the current card count. Complex values are stored
 * as base64 text of BinaryFormatter output, in SPlayerPrefs by default or in plain PlayerPrefs
 * when asked. The Sound and Music setters raise change events.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Linq;
using static Utils;
using UnityEngine;////для Screen.sleepTimeout = -1;

/// <summary>
/// Static class for save and load static data
/// </summary>
public static class StaticData
{
    /// <summary>
    /// analog constructorа
    /// </summary>
    public static void Init()
    {
        // Repeated calls do nothing. _loaded is set only at the end, so an exception partway
        // through leaves it false and a later call starts over.
        if (_loaded)
            return;

        Screen.sleepTimeout = -1;
        ResourcesData.Init();
        PlayerInfo.Init();
        WeaponList.Init();
        CardList.Init();
        ChestList.Init();
        BonusIconsList.Init();
        MissionData.Init();

        SynchronizedTime.Init();
        SoundList.Init();
        PlayerStatsCounter.Init();
        QuestList.Init();

        // The ad plugin is created and initialized before AdButton.Init asks it for its button.
        GameObject adObj = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/DordevelAdsPlugin"));
        adObj.GetComponent<Dordevel.DordevelPlugin>().Init();

        ShopWindowPurchasesList.Init();

        StaticController.Load();

        AdButton.Init();

        // Load runs after CardList.Init and SynchronizedTime.Init. It sizes card data from
        // CardList.Cards and uses SynchronizedTime.Time for default chest times.
        Load();

        // Turns any duel "started" flags still set at startup into played counts.
        CheckDuelGames();

        _loaded = true;
    }

    /// <summary>
    /// Card indices that Load always marks bought; the first one is the equipped card when nothing
    /// is saved.
    /// </summary>
    static readonly int[] _defaultCards = new int[] { 1 };

    #region Events
    public static Event<bool> OnSoundChange = new Event<bool>();
    public static Event<bool> OnMusicChange = new Event<bool>();
    #endregion

    #region Data

    public static bool TankMoveByCamera = false;

    #region Properties
    static bool _sound;
    /// <summary>
    /// The setter raises OnSoundChange even when the value does not change, so Load also fires it.
    /// </summary>
    public static bool Sound
    {
        get { return _sound; }
        set
        {
            _sound = value;
            OnSoundChange.Invoke(_sound);
        }
    }

    static bool _music;
    public static bool Music
    {
        get { return _music; }
        set
        {
            _music = value;
            OnMusicChange.Invoke(_music);
        }
    }
    public static bool FirstLaunch;

    public static string CurrentScene = "Solbetia";

    public static List<PlayerCardInfo> CardsCollection;
    public static List<int> EquipedCards;
    static bool _loaded;
    public static CicleList<int> FavoriteCards;

    public static bool[] ShowedBoughtCards;
    public static SInt PlayerLevel;

    public static int CurrentMission;
    public static int PlayerRank;
    public static List<int> MissionRank;

    /// <summary>
    /// In a new save, each slot holds -1 and the ready-time array has the same length.
    /// </summary>
    public static int[] CurrentChests;
    public static DateTime[] CurrentChestsReadyTime;
    public static DateTime FreeChestReadyTime;
    public static DateTime BattleChestReadyTime;
    #endregion
    #endregion

    private static void Load()
    {
        // Missing keys default to on for sound, music and first launch.
        Sound = PlayerPrefs.GetInt("Sound", 1) == 1;
        Music = PlayerPrefs.GetInt("Music", 1) == 1;
        FirstLaunch = PlayerPrefs.GetInt("FirstLaunch", 1) == 1;

        CurrentMission = PlayerPrefs.GetInt("CurrentMission", 0);

        if (SPlayerPrefs.HasKey("CardsCollection"))
            CardsCollection = LoadPrefData<List<PlayerCardInfo>>("CardsCollection");
        else
            CardsCollection = new List<PlayerCardInfo>();

        // Adds one entry per card in CardList. For example, 10 saved entries and 12 cards add 2
        // default records. A longer saved list is left as it is.
        for (int i = CardsCollection.Count; i < CardList.Cards.Count; i++)
        {
            CardsCollection.Add(new PlayerCardInfo());
        }

        if (SPlayerPrefs.HasKey("EquipedCards"))
            EquipedCards = LoadPrefData<List<int>>("EquipedCards");
        else
        {
            EquipedCards = new List<int>();
            EquipedCards.Add(_defaultCards[0]);
        }
        // CardsCollection is indexed directly, so each default card id must be below
        // CardList.Cards.Count.
        for (int i = 0; i < _defaultCards.Length; i++)
        {
            CardsCollection[_defaultCards[i]].Bought = true;
            // Only an untouched default card (level 1, count 0) gets a count of 1, so existing
            // progress is kept.
            if (CardsCollection[_defaultCards[i]].Level == 1 && CardsCollection[_defaultCards[i]].Count == 0)
                CardsCollection[_defaultCards[i]].Count = 1;
        }

        if (SPlayerPrefs.HasKey("FavoriteCards"))
            FavoriteCards = LoadPrefData<CicleList<int>>("FavoriteCards");
        else
            FavoriteCards = new CicleList<int>(10);

        if (SPlayerPrefs.HasKey("CurrentChests"))
        {
            CurrentChests = LoadPrefData<int[]>("CurrentChests");
        }
        else
        {
            CurrentChests = new int[Constants.MAX_SIMPLE_CASE_COUNT];
            for (int i = 0; i < CurrentChests.Length; i++)
            {
                CurrentChests[i] = -1;
            }
        }
        if (SPlayerPrefs.HasKey("CurrentChestsReadyTime"))
            CurrentChestsReadyTime = LoadPrefData<DateTime[]>("CurrentChestsReadyTime");
        else
            CurrentChestsReadyTime = new DateTime[Constants.MAX_SIMPLE_CASE_COUNT];
        if (SPlayerPrefs.HasKey("FreeChestReadyTime"))
            FreeChestReadyTime = LoadPrefData<DateTime>("FreeChestReadyTime");
        else
            FreeChestReadyTime = SynchronizedTime.Time.AddSeconds(Constants.FREE_CASE_TIME).Add(new TimeSpan(0, 0, 0));

        if (SPlayerPrefs.HasKey("BattleChestReadyTime"))
            BattleChestReadyTime = LoadPrefData<DateTime>("BattleChestReadyTime");
        else
            BattleChestReadyTime = SynchronizedTime.Time;

        PlayerLevel = new SInt(SPlayerPrefs.GetInt("PlayerLevel", 1));

        // Incremented and logged as an analytics event on each Load, that is, once per Init.
        int sessionCount = PlayerPrefs.GetInt("SessionCount", 0);
        sessionCount++;
        Amplitude.Instance.logEvent("SessionStart", new Dictionary<string, object>(){{ "Session", sessionCount }});
        PlayerPrefs.SetInt("SessionCount", sessionCount);

        // Stored in plain PlayerPrefs, unlike the other serialized data. On first run each card
        // counts as shown if it is already bought, so only later purchases count as not shown.
        if (PlayerPrefs.HasKey("ShowedBoughtCards"))
            ShowedBoughtCards = LoadPrefData<bool[]>("ShowedBoughtCards", false);
        else
        {
            ShowedBoughtCards = new bool[CardsCollection.Count];

            for (int i = 0; i < CardsCollection.Count; ++i)
                ShowedBoughtCards[i] = CardsCollection[i].Bought;

            SavePrefData<bool[]>("ShowedBoughtCards", ShowedBoughtCards, false);
        }

        // Grows the saved flags when cards were added. Old flags are kept, and each new slot
        // copies the card's Bought state. For example, 10 flags and 12 cards add two entries.
        if (ShowedBoughtCards.Length < CardsCollection.Count)
        {
            bool[] tmp = new bool[CardsCollection.Count];
            for (int i = 0; i < ShowedBoughtCards.Length; ++i)
                tmp[i] = ShowedBoughtCards[i];

            for (int i = ShowedBoughtCards.Length; i < CardsCollection.Count; ++i)
                tmp[i] = CardsCollection[i].Bought;

            ShowedBoughtCards = tmp;

            SavePrefData<bool[]>("ShowedBoughtCards", ShowedBoughtCards, false);
        }

        // With no tutorial value saved, the startup scene is switched to the tutorial one.
        if (PlayerPrefs.GetInt("SolbetiaTutorial", 0) == 0)
        {
            CurrentScene = "TutorPolygon";
        }
    }

    /// <summary>
    /// Sound, Music, FirstLaunch and CurrentMission go to plain PlayerPrefs, and the rest go to
    /// SPlayerPrefs. ShowedBoughtCards is written when it changes rather than here.
    /// </summary>
    public static void Save()
    {
        PlayerPrefs.SetInt("Sound", Sound ? 1 : 0);
        PlayerPrefs.SetInt("Music", Music ? 1 : 0);
        PlayerPrefs.SetInt("FirstLaunch", FirstLaunch ? 1 : 0);
        PlayerPrefs.SetInt("CurrentMission", CurrentMission);

        SavePrefData<List<PlayerCardInfo>>("CardsCollection", CardsCollection);
        SavePrefData<List<int>>("EquipedCards", EquipedCards);
        SavePrefData<CicleList<int>>("FavoriteCards", FavoriteCards);

        SPlayerPrefs.SetInt("PlayerLevel", PlayerLevel.Value);

        SavePrefData<int[]>("CurrentChests", CurrentChests);
        SavePrefData<DateTime[]>("CurrentChestsReadyTime", CurrentChestsReadyTime);
        SavePrefData<DateTime>("FreeChestReadyTime", FreeChestReadyTime);
        SavePrefData<DateTime>("BattleChestReadyTime", BattleChestReadyTime);

        SynchronizedTime.Save();
        PlayerStatsCounter.Save();
        QuestList.Save();
    }

    /// <summary>
    /// T must be serializable by BinaryFormatter, and serialization errors propagate. Only a
    /// PlayerPrefsException from storing is caught, and it is reported as false.
    /// </summary>
    public static bool SavePrefData<T>(string prefKey, T serializableObject, bool useSPlayerPrefs = true)
    {
        using (MemoryStream memoryStream = new MemoryStream())
        {
            bool result = false;
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(memoryStream, serializableObject);

            string serializedObject = Convert.ToBase64String(memoryStream.ToArray());

            try
            {
                if (useSPlayerPrefs)
                    SPlayerPrefs.SetString(prefKey, serializedObject);
                else
                    PlayerPrefs.SetString(prefKey, serializedObject);

                result = true;
            }
            catch (PlayerPrefsException)
            {
                result = false;
            }

            return result;
        }
    }
    /// <summary>
    /// Returns default(T) when the key is missing. Invalid base64, or data of another type, throws
    /// instead.
    /// </summary>
    public static T LoadPrefData<T>(string prefKey, bool useSPlayerPrefs = true)
    {
        if (useSPlayerPrefs ? SPlayerPrefs.HasKey(prefKey) : PlayerPrefs.HasKey(prefKey))
        {
            string rawData;
            if (useSPlayerPrefs)
                rawData = SPlayerPrefs.GetString(prefKey);
            else
                rawData = PlayerPrefs.GetString(prefKey);
            using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(rawData)))
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                T deserializedObject = (T)binaryFormatter.Deserialize(memoryStream);

                return deserializedObject;
            }
        }

        return default(T);
    }

    /// <summary>
    /// Marks every card bought and sets both currencies to fixed amounts. Nothing is saved here.
    /// </summary>
    public static void ActivateCheat()
    {
        for (int i = 0; i < CardsCollection.Count; ++i)
            CardsCollection[i].Bought = true;
        PlayerInfo.Set(PlayerInfo.Param.Money, 100000);
        PlayerInfo.Set(PlayerInfo.Param.PremiumMoney, 10000);
    }

    public static int NotShowedCards
    {
        // Counts cards that are bought but not yet shown. The flag's position indexes
        // CardsCollection, so the flags must not outnumber the cards.
        get { return ShowedBoughtCards.Where((t, i) => CardsCollection[i].Bought && !t).Count(); }
        // The setter takes a card index, not a count. Out-of-range indices are ignored, and
        // marking an unshown card saves the array at once.
        set
        {
            if (value < 0 || value >= ShowedBoughtCards.Length)
                return;
            if (!ShowedBoughtCards[value])
            {
                ShowedBoughtCards[value] = true;
                SavePrefData<bool[]>("ShowedBoughtCards", ShowedBoughtCards, false);
            }
        }
    }

    

    public static void CheckDuelGames()
    {
        // Checks duel slots 1 to 3. A "started" flag in PlayerPrefs becomes one more "played"
        // count in SPlayerPrefs, and the flag is cleared, so each flag is counted once.
        for (int i = 1; i <= 3; ++i)
        {
            if (PlayerPrefs.GetInt("Duel_" + i + "_started", 0) == 1)
            {
                SPlayerPrefs.SetInt("Duel_" + i + "_played", SPlayerPrefs.GetInt("Duel_" + i + "_played", 0) + 1);

                PlayerPrefs.SetInt("Duel_" + i + "_started", 0);
            }
        }
    }

    /// <summary>
    /// Clears both stores, but the static fields keep their values. Init will not reload them,
    /// because _loaded stays true.
    /// </summary>
    public static void ResetPrefs()
    {
        PlayerPrefs.DeleteAll();
        SPlayerPrefs.DeleteAll();
    }

    public static void SetTankMoveByCamera()
    {
        TankMoveByCamera = true;
    }

    public static void SetTankMoveClassic()
    {
        TankMoveByCamera = false;
    }
}

public class Event<T> : UnityEngine.Events.UnityEvent<T> { }
public class Event<T, K> : UnityEngine.Events.UnityEvent<T, K> { }
