/*
 * Runs one mission and decides how it ends. Init links the world and mission controllers, creates
 * new bonus and stats counters and flags every mission target. The Start coroutine then starts the
 * level and shows the opening mission text. World objects report through the static
 * ObjectDestroyed and ObjectInWaypoint, which go through the static instance and do nothing while
 * isGame is false. Each ending method clears isGame first, so later events cannot cause a second
 * ending, then records player stats and opens the reward window.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Dordevel;

public class GameController : MonoBehaviour {
	public WorldController WorldController;
	public WorldMissionController WorldMissionController;

	public static GameStatsCounter GameStatsCounter;
	public static BonusManager BonusManager;
	public static bool isGame {get; private set;}

	private DuelRespController _duelResp;

	public static GameController instance;

	public void Init(WorldController worldController) {
		WorldController = worldController;
		WorldMissionController = WorldController.GetComponent<WorldMissionController>();
		_duelResp = WorldController.GetComponent<DuelRespController>();
		WorldMissionController.Init();
		BonusManager = new BonusManager();
		GameStatsCounter = new GameStatsCounter();

		// Every primary and secondary target is flagged, so that ObjectDestroyed sends its
		// destruction on to CheckTargets.
		for (int i = 0; i < WorldMissionController.Targets.Length; i++) {
			for (int j = 0; j < WorldMissionController.Targets[i].Target.Length; j++) {
				WorldMissionController.Targets[i].Target[j].isTarget = true;
			}
		}
		for (int i = 0; i < WorldMissionController.SecondaryTargets.Length; i++) {
			for (int j = 0; j < WorldMissionController.SecondaryTargets[i].Target.Length; j++) {
				WorldMissionController.SecondaryTargets[i].Target[j].isTarget = true;
			}
		}

		// The static handlers reach this object through instance, and isGame stays false until
		// StartLevel.
		instance = this;
		isGame = false;

		SoundManager.PlayMusic("fight_music");
	}

	private IEnumerator Start() {
		StartLevel();
		// WaitForSeconds runs on scaled time, so the time scale is 1 before the half-second wait.
		Time.timeScale = 1f;
		QualityWindow.QualityInit(false);
		yield return new WaitForSeconds(0.5f);
		StaticController.LoadLevel.SceneLoaded();
		yield return null;
		// For Company and Polygon missions outside the tutorial, the opening text is shown. It
		// pauses time once shown and restores it when hidden. Its format slots {0}, {1} and {2}
		// receive a newline and an opening and closing colour tag.
		if (!PolygonTutorial.isActive) {
			if (MissionData.Missions[StaticData.CurrentMission].Type == Mission.MissionType.Company
			    || MissionData.Missions[StaticData.CurrentMission].Type == Mission.MissionType.Polygon) {
				WorldController.FightUi.MissionMessage.Init(null);
				WorldController.FightUi.MissionMessage.OnShowed = () => {
					Time.timeScale = 0f;
				};
				WorldController.FightUi.MissionMessage.Show(string.Format(Localizator.s(MissionData.Missions[StaticData.CurrentMission].StartGirlText), '\n', "<color=#f1c40f>", "</color>"));
				WorldController.FightUi.MissionMessage.OnHide = () => {
					Time.timeScale = 1f;
				};
			}
		}
	}

	public void StartLevel() {
		Time.timeScale = 1f;
		GameStatsCounter = new GameStatsCounter();
		// A duel replaces the mission targets with one Destroy target holding the active duelists.
		// A mission Value of 2 or more picks the plural description key, so a Value of 3 gives
		// "Duel_Targets_descr".
		if (MissionData.Missions[StaticData.CurrentMission].Type == Mission.MissionType.Duel) {
			WorldMissionController.Targets = new WorldMissionController.MissionTarget[1] {
				new WorldMissionController.MissionTarget() {
					Completed = false,
					Description  = (int)MissionData.Missions[StaticData.CurrentMission].Value >= 2 ? "Duel_Targets_descr" : "Duel_Target_descr",
					Target = WorldController.TankDuelistMapActiveList.ToArray(),
					TargetAction = WorldMissionController.MissionTarget.ActionType.Destroy
				}
			};
		}
		for (int i = 0; i < WorldController.TankDuelistMapActiveList.Count; i++) {
			WorldController.TankDuelistMapActiveList[i].isTarget = true;
		}
		WorldController.StartLevel();
        // Set last, so no destruction event is scored before the world has started.
        isGame = true; 
	}

	public void GameOver(string message = "") {
		isGame = false;
		PlayerStatsCounter.MissionStart(StaticData.CurrentMission);
		PlayerStatsCounter.CardUse(StaticData.EquipedCards);
		// Each ending records the mission start and the cards used, and only the win endings also
		// record MissionWon.
		GameRewardWindow.ShowLose(message);
	}

	public void GameWon() {
		if (Level0Tutorial.isActive) {
			Level0Tutorial.instantiate.Step = 1;
		}
		isGame = false;
		PlayerStatsCounter.MissionStart(StaticData.CurrentMission);
		PlayerStatsCounter.CardUse(StaticData.EquipedCards);
		PlayerStatsCounter.MissionWon(StaticData.CurrentMission);
		GameRewardWindow.ShowWon();
	}

	public void GameDuelDraw() {
		isGame = false;
		PlayerStatsCounter.MissionStart(StaticData.CurrentMission);
		PlayerStatsCounter.CardUse(StaticData.EquipedCards);
		// This experience goes through GameStatsCounter.Add, so the bonus multiplies it.
		GameStatsCounter.Add(GameStatsCounter.StatType.ExperienceGain, 100f);
		GameRewardWindow.ShowDuelDraw();
	}

	public void GameDuelWon() {
		isGame = false;
		PlayerStatsCounter.MissionStart(StaticData.CurrentMission);
		PlayerStatsCounter.CardUse(StaticData.EquipedCards);
		PlayerStatsCounter.MissionWon(StaticData.CurrentMission);
		// With an experience bonus of 1.5, this 250 becomes 375.
		GameStatsCounter.Add(GameStatsCounter.StatType.ExperienceGain, 250f);
		GameRewardWindow.ShowDuelWon();
	}

	public void GameDuelLose() {
		isGame = false;
		PlayerStatsCounter.MissionStart(StaticData.CurrentMission);
		PlayerStatsCounter.CardUse(StaticData.EquipedCards);
		GameRewardWindow.ShowDuelLose();
	}

	public static void ObjectDestroyed(DestroybleObject destroyedObject, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None) {
		if (!isGame) {
			return;
		}
		// During the polygon tutorial, a destruction only shows its message and goes to the
		// tutorial; no stats are recorded.
		if (PolygonTutorial.isActive) {
			if (destroyedObject.isTarget || destroyedObject.faction == DestroybleObject.Faction.Enemy) {
				WorldController.FightUi.TargetMessageController.ShowDestroyed(destroyedObject);
			}
			PolygonTutorial.instantiate.OnTargetDestroy(destroyedObject);
		}
		else {
			
			PlayerStatsCounter.DestroyObject(destroyedObject, sender, weaponType);
			if (MissionData.Missions[StaticData.CurrentMission].Type == Mission.MissionType.Duel) {
				// A duelist other than the player adds to the right team, and the player adds to
				// the left. The counts are also saved under keys built from the mission Value; a
				// Value of 2 gives "Duel_2_kills".
				if (destroyedObject.isTarget && destroyedObject.Type != DestroybleObject.ObjectType.CurrentPlayer) {
					WorldController.FightUi.DuelCounter.RightTeamKills++;
					SPlayerPrefs.SetInt("Duel_" + (int)MissionData.Missions[StaticData.CurrentMission].Value + "_kills", SPlayerPrefs.GetInt("Duel_" + (int)MissionData.Missions[StaticData.CurrentMission].Value + "_kills", 0) + 1);
				} 
				else if (destroyedObject.Type == DestroybleObject.ObjectType.CurrentPlayer) {
					WorldController.FightUi.DuelCounter.LeftTeamKills++;
					SPlayerPrefs.SetInt("Duel_" + (int)MissionData.Missions[StaticData.CurrentMission].Value + "_death", SPlayerPrefs.GetInt("Duel_" + (int)MissionData.Missions[StaticData.CurrentMission].Value + "_death", 0) + 1);
				}

				// In a duel, every destroyed object is passed to the respawn controller with 5.
				instance._duelResp.Resp(destroyedObject,5f);

			}
			// Only non-friendly objects pay their rewards and count toward the destruction stats.
			// Object types other than the three listed below count nothing.
			if (destroyedObject.faction != DestroybleObject.Faction.Friend) {
				if (destroyedObject.Reward != null) {
					for (int i = 0; i < destroyedObject.Reward.Length; i++) {
						GameStatsCounter.Add(destroyedObject.Reward[i]);
					}
				}
				switch (destroyedObject.Type) {
				case DestroybleObject.ObjectType.Vechicle:
					GameStatsCounter.Add(GameStatsCounter.StatType.VechiclesDestroyed, 1f);
					break;
				case DestroybleObject.ObjectType.Building:
					GameStatsCounter.Add(GameStatsCounter.StatType.BuildingsDestroyed, 1f);
					break;
				case DestroybleObject.ObjectType.Tree:
					GameStatsCounter.Add(GameStatsCounter.StatType.TreeDestroyed, 1f);
					break;
				}
			}

			if (MissionData.Missions[StaticData.CurrentMission].Type == Mission.MissionType.Company) {
				if (destroyedObject.isTarget || destroyedObject.faction == DestroybleObject.Faction.Enemy) {
					WorldController.FightUi.TargetMessageController.ShowDestroyed(destroyedObject);
				}
				// Mission outcomes are only checked in Company missions, and only for flagged
				// targets.
				if (destroyedObject.isTarget) {
					instance.CheckTargets(destroyedObject);
					instance.WorldMissionController.MissionStateChange(destroyedObject);
				}
			}
		}
	}

	private void CheckTargets(DestroybleObject destroyedObject) {
		// The player's own destruction ends the mission at once.
		if (destroyedObject.Type == DestroybleObject.ObjectType.CurrentPlayer) {
			if (isGame) {
				GameOver(Localizator.s("YouDead"));
			}
			return;
		}
		if (isGame) {
			CheckWon();
		}
		// isGame is checked again after each step, because CheckWon or GameOver may already have
		// ended the mission.
		if (isGame) {
			// Losing any member of a Save target fails the mission.
			if (WorldMissionController.Targets.Any(x => x.TargetAction == WorldMissionController.MissionTarget.ActionType.Save && x.Target.Any(t => !t.isActive))) {
				GameOver(Localizator.s("VIPDead"));
			}
		}
		for (int i = 0; i < WorldMissionController.SecondaryTargets.Length; i++) {
			// A Destroy secondary target is completed once all its members are inactive. Completed
			// stops its rewards and message from being given again. This loop runs even after the
			// mission has ended.
			if (!WorldMissionController.SecondaryTargets[i].Completed && WorldMissionController.SecondaryTargets[i].TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy) {
				if (WorldMissionController.SecondaryTargets[i].Target.Count(x => x.isActive) == 0) {
					WorldMissionController.SecondaryTargets[i].Completed = true;
					for (int j = 0; j < WorldMissionController.SecondaryTargets[i].Rewards.Length; j++) {
						GameStatsCounter.Add(WorldMissionController.SecondaryTargets[i].Rewards[j]);
					}
					WorldController.FightUi.TargetMessageController.ShowTarget(WorldMissionController.SecondaryTargets[i]);
				}
			}

		}
	}

	public static void ObjectInWaypoint(DestroybleObject target, Collider waypoint, bool enter) {
		if (!isGame) {
			return;
		}
		// Only the first trigger that matches both the object and the collider is handled, and an
		// event with no matching trigger is ignored.
		WorldMissionController.MissionTriggerEvent trigger = instance.WorldMissionController.MissionTriggers.FirstOrDefault(x => x.Target == target && x.Trigger == waypoint);
		if (trigger != null) {
			if (trigger.Target == target && trigger.Trigger == waypoint) {
				instance.CheckTrigger(trigger, target, waypoint, enter);
			}
		}

	}

	private void CheckTrigger(WorldMissionController.MissionTriggerEvent trigger, DestroybleObject target, Collider waypoint, bool enter) {
		switch (trigger.Type) {
		// Destroy-before triggers fail the mission when the target crosses. Save triggers mark
		// themselves complete and then test for a win.
		case WorldMissionController.MissionTriggerEvent.TriggerType.DestroyBeforeEnter:
			if (enter) {
				trigger.Complete = true;
				GameOver(Localizator.s("TargetEscaped"));
			}
			break;
		case WorldMissionController.MissionTriggerEvent.TriggerType.DestroyBeforeExit:
			if (!enter) {
				trigger.Complete = true;
				GameOver(Localizator.s("TargetEscaped"));
			}
			break;
		case WorldMissionController.MissionTriggerEvent.TriggerType.SaveUntillEnter:
			if (enter) {
				trigger.Complete = true;
				CheckWon();
			}
			break;
		case WorldMissionController.MissionTriggerEvent.TriggerType.SaveUntilExit:
			if (!enter) {
				trigger.Complete = true;
				CheckWon();
			}
			break;
		default:
			break;
		}
	}

	private void CheckWon() {
		// Any Destroy target that still has an active member blocks the win. A mission with no
		// Destroy targets goes straight to the trigger check.
		if (WorldMissionController.Targets.Count(x => x.TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy) > 0) {
			if (WorldMissionController.Targets.Count(x => x.TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy && x.Target.Any(t => t.isActive)) != 0) {
				return;
			}
		}
		// Every Save trigger must also be complete before GameWon runs.
		for (int i = 0; i < WorldMissionController.MissionTriggers.Length; i++) {
			if (WorldMissionController.MissionTriggers[i].Type == WorldMissionController.MissionTriggerEvent.TriggerType.SaveUntilExit ||
				WorldMissionController.MissionTriggers[i].Type == WorldMissionController.MissionTriggerEvent.TriggerType.SaveUntillEnter) {
				if (!WorldMissionController.MissionTriggers[i].Complete) {
					return;
				}
			}
		}
		GameWon();
	}

	private void OnDestroy() {
		// The static state is reset so a later scene starts with no stale instance.
		isGame = false;
		instance = null;
	}

	private void OnApplicationQuit() {
		StaticData.Save();
	}

	public void Solbetia() {
		// All tweens are stopped without being completed, then the Solbetia scene is loaded.
		DG.Tweening.DOTween.KillAll(false);
		StaticData.CurrentScene = "Solbetia";
		StaticController.LoadLevel.LoadScene();
	}

}
