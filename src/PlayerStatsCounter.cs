/*
 * Keeps lifetime player statistics in static dictionaries saved under fixed keys through
 * StaticData, and passes every recorded event on to QuestList. Init must run before any record
 * method, after CardList is loaded and MissionData is ready; it loads the saved maps and adds
 * every missing key as 0. Record methods change only memory, so nothing is stored until Save runs.
 */
using System.Collections.Generic;
using System;

public static class PlayerStatsCounter {
	public enum StatType
	{
		MoneyGain,
		PremiumMoneyGain,
		ExpGain,
		LevelGained,
		EnemyKill,
		BuildingDestroy,
		Death,
		MissionStart,
		MissionWon,
		CardBought,
		CardLevel,
		CaseOpen,
		CollectHealth,
		CollectCoin,
		QuestComplete
	}

	public enum EnemyType {
		Other,
		Tower,
		Jeep,
		Tank,
		Duelist
	}

	private static Dictionary<StatType, float> _statCounter;
	private static Dictionary<EnemyType, float> _enemyKills;
	private static Dictionary<Weapon.WeaponType, float> _weaponKills;
	private static Dictionary<DestroybleObject.ObjectType, float> _objectDestroyed;
	private static Dictionary<int, float> _missionStarted;
	private static Dictionary<int, float> _missionWon;
	private static Dictionary<int, float> _cardsUse;

	private static bool _initialized = false;

	/// <summary>
	/// A target not in the Friend faction counts by object type, and an Enemy target also counts by
	/// enemy type and in the EnemyKill total. A weapon kill counts only when the sender is the
	/// current player, and None is a valid weapon key. A Friend target counts only as a death, and
	/// only when it is the current player.
	/// </summary>
	public static void DestroyObject(DestroybleObject target, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) {
		if (target.faction != DestroybleObject.Faction.Friend) {
			_objectDestroyed[target.Type] += 1;
			if (target.faction == DestroybleObject.Faction.Enemy) {
				_enemyKills[target.EnemyType] += 1;
				_statCounter[StatType.EnemyKill] += 1;
			}

			if (sender!= null && sender.Type == DestroybleObject.ObjectType.CurrentPlayer) {
				_weaponKills[weaponType] += 1;
			}
		} else {
			if (target.Type == DestroybleObject.ObjectType.CurrentPlayer) {
				_statCounter[StatType.Death] += 1;
			}
		}

		// QuestList is called in every case, including friendly losses that changed no counter
		// here.
		QuestList.DestroyObject(target, sender, weaponType);
	}

	public static void MissionStart(int missionID) {
		// Init adds only IDs 0 to MissionData.Count - 1, so any other ID throws
		// KeyNotFoundException unless it came from saved data.
		_missionStarted[missionID] += 1;
		QuestList.MissionStart(missionID);
	}

	public static void MissionWon(int missionID) {
		_missionWon[missionID] += 1;
		QuestList.MissionWon(missionID);
	}

	public static void CardUse(List<int> cards) {
		for (int i = 0; i < cards.Count; i++) {
			// Each entry adds 1, so an ID listed twice adds 2; every ID must be a key that Init
			// added.
			_cardsUse[cards[i]] += 1;
		}
		QuestList.CardUse(cards);
	}

	public static void AddStat(StatType type, float count = 1) {
		_statCounter[type] += count;
		QuestList.AddStat(type, count);
	}

	public static void Init() {
		if (_initialized) {
			return;
		}

		// A null result starts an empty map; a loaded map keeps its saved entries and only gets
		// missing keys added.
		_statCounter = StaticData.LoadPrefData<Dictionary<StatType, float>>("PlayerStatsCounter_StatCounter");
		if (_statCounter == null) {
			_statCounter = new Dictionary<StatType, float>();
		}

		// Adding every enum value up front lets the record methods use += without checking for the
		// key.
		for (int i = 0; i < Enum.GetValues(typeof(StatType)).Length; i++) {
			if (!_statCounter.ContainsKey((StatType)i)) {
				_statCounter.Add((StatType)i, 0);
			}
		}


		_enemyKills = StaticData.LoadPrefData<Dictionary<EnemyType, float>>("PlayerStatsCounter_EnemyKills");
		if (_enemyKills == null) {
			_enemyKills = new Dictionary<EnemyType, float>();
		}
		for (int i = 0; i < Enum.GetValues(typeof(EnemyType)).Length; i++) {
			if (!_enemyKills.ContainsKey((EnemyType)i)) {
				_enemyKills.Add((EnemyType)i, 0);
			}
		}

		_weaponKills = StaticData.LoadPrefData<Dictionary<Weapon.WeaponType, float>>("PlayerStatsCounter_WeaponKills");
		if (_weaponKills == null) {
			_weaponKills = new Dictionary<Weapon.WeaponType, float>();
		}
		for (int i = 0; i < Enum.GetValues(typeof(Weapon.WeaponType)).Length; i++) {
			if (!_weaponKills.ContainsKey((Weapon.WeaponType)i)) {
				_weaponKills.Add((Weapon.WeaponType)i, 0);
			}
		}

		_objectDestroyed = StaticData.LoadPrefData<Dictionary<DestroybleObject.ObjectType, float>>("PlayerStatsCounter_ObjectDestroyed");
		if (_objectDestroyed == null) {
			_objectDestroyed = new Dictionary<DestroybleObject.ObjectType, float>();
		}
		for (int i = 0; i < Enum.GetValues(typeof(DestroybleObject.ObjectType)).Length; i++) {
			if (!_objectDestroyed.ContainsKey((DestroybleObject.ObjectType)i)) {
				_objectDestroyed.Add((DestroybleObject.ObjectType)i, 0);
			}
		}

		_missionStarted = StaticData.LoadPrefData<Dictionary<int, float>>("PlayerStatsCounter_MissionStarted");
		if (_missionStarted == null) {
			_missionStarted = new Dictionary<int, float>();
		}
		// Adds keys 0 to MissionData.Count - 1: with 3 missions, that is 0, 1 and 2.
		for (int i = 0; i < MissionData.Count; i++) {
			if (!_missionStarted.ContainsKey(i)) {
				_missionStarted.Add(i, 0);
			}
		}

		_missionWon = StaticData.LoadPrefData<Dictionary<int, float>>("PlayerStatsCounter_MissionWon");
		if (_missionWon == null) {
			_missionWon = new Dictionary<int, float>();
		}
		for (int i = 0; i < MissionData.Count; i++) {
			if (!_missionWon.ContainsKey(i)) {
				_missionWon.Add(i, 0);
			}
		}

		_cardsUse = StaticData.LoadPrefData<Dictionary<int, float>>("PlayerStatsCounter_CardsUse");
		if (_cardsUse == null) {
			_cardsUse = new Dictionary<int, float>();
		}
		// Card keys are list positions 0 to Count - 1, so CardList.Init must already have run.
		for (int i = 0; i < CardList.Cards.Count; i++) {
			if (!_cardsUse.ContainsKey(i)) {
				_cardsUse.Add(i, 0);
			}
		}

		// Set only once every map is ready, so later calls skip reloading and keep counts that are
		// not yet saved.
		_initialized = true;
	}

	/// <summary>
	/// Writes all seven maps under the same keys Init reads, so the two sets of keys must stay the
	/// same.
	/// </summary>
	public static void Save() {
		StaticData.SavePrefData<Dictionary<StatType, float>>("PlayerStatsCounter_StatCounter", _statCounter);
		StaticData.SavePrefData<Dictionary<EnemyType, float>>("PlayerStatsCounter_EnemyKills", _enemyKills);
		StaticData.SavePrefData<Dictionary<Weapon.WeaponType, float>>("PlayerStatsCounter_WeaponKills", _weaponKills);
		StaticData.SavePrefData<Dictionary<DestroybleObject.ObjectType, float>>("PlayerStatsCounter_ObjectDestroyed", _objectDestroyed);
		StaticData.SavePrefData<Dictionary<int, float>>("PlayerStatsCounter_MissionStarted", _missionStarted);
		StaticData.SavePrefData<Dictionary<int, float>>("PlayerStatsCounter_MissionWon", _missionWon);
		StaticData.SavePrefData<Dictionary<int, float>>("PlayerStatsCounter_CardsUse", _cardsUse);
	}
}
