/*
 * Sets up the menu scene and launches missions. Awake initializes StaticData, dresses the tank
 * with the equipped cards, starts menu music and sets the indicator panels. Start initializes the
 * windows after one frame, resets the time scale, starts the tutorial and may show an ad. It then
 * shows the rooted-device and graphic-reset popups, reports the scene as loaded and runs
 * ExperienceWindow.Init last. Each mission entry point stores the mission in StaticData and loads
 * its level scene.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Debug = UnityEngine.Debug;

public class SolbetiaController : MonoBehaviour
{
  public CardEquipWindow CardEquipWindow;
  public LeftButtonPanel LeftButtonPanel;
  public MissionChooseWindow MissionChooseWindow;
  public TankSkinController TankSkin;
  public ExperienceWindow ExperienceWindow;
  public SolbetiaTutorial SolbetiaTutorial;

  public GameObject MoneyIndicator;
  public GameObject DuelMedalsPanel;
  public GameObject DuelButtonsLocker;

  [HideInInspector]
  public static DateTime LastAdShow;
  static int _adCounter;
  void Awake()
  {
    StaticData.Init();
    TankSkin.Init(StaticData.EquipedCards);
    SoundManager.PlayMusic("menu_music");
    MoneyIndicator.SetActive(true);
    DuelMedalsPanel.SetActive(false);
    DuelButtonsLocker.SetActive(false);
  }

  IEnumerator Start()
  {
    QualityWindow.QualityInit(true);

    // Waiting one frame defers the window setup to the next frame.
    yield return null;
    CardEquipWindow.Init(TankSkin);
    LeftButtonPanel.Init();
    MissionChooseWindow.Init();
    Time.timeScale = 1;
    SolbetiaTutorial.Init();
    ShowAd();
    if (RootChecker.IsRootedDevice())
      PopupWindow.Show(Localizator.s("root_warning"), Localizator.s("root_warning_message"), 1);
    if (LastAdShow == default(DateTime))
      LastAdShow = SynchronizedTime.Time;

    StaticController.LoadLevel.SceneLoaded();

    if (FirstLevelLoad.ShowCrashPopup)
    {
      PopupWindow.Show(Localizator.s("GraphicReset_title"), Localizator.s("GraphicReset_message"), 1);
      FirstLevelLoad.ShowCrashPopup = false;
    }

    // The graphics-failure flag is cleared 0.1s after the menu finishes its setup.
    DOVirtual.DelayedCall(0.1f, () => { PlayerPrefs.SetInt("FirstLaunchGraphic_fail", 0); });

    ExperienceWindow.Init();
  }

  public void StartMission()
  {
    // Past tutorial step 2, fewer than two equipped cards sends the tutorial to step 4 and
    // launches nothing. Otherwise the tutorial moves to step 6 and mission 1 is forced.
    if(SolbetiaTutorial.isActive && SolbetiaTutorial.Step>2)
    {
      if(StaticData.EquipedCards.Count<2)
      {
        SolbetiaTutorial.Step=4;
        return;
      }
      else
      {
        SolbetiaTutorial.Step=6;
        StaticData.CurrentMission=1;
      }
    }
    StaticData.CurrentScene = MissionData.Missions[StaticData.CurrentMission].LevelName;
    StaticController.LoadLevel.LoadScene();
  }

  public void StartDuel(int duelNumber)
  {
    // First throws if no duel mission has this Value.
    StartMission(MissionData.Missions.First(x => x.Type == Mission.MissionType.Duel && x.Value == duelNumber).ID);
  }

  public void StartMission(int mission)
  {
    StaticData.CurrentMission = mission;
    // Missions is indexed directly by the mission number.
    StaticData.CurrentScene = MissionData.Missions[StaticData.CurrentMission].LevelName;
    StaticController.LoadLevel.LoadScene();
  }

  public void Settings()
  {
    SettingsWindow.Show();
  }

  void OnApplicationQuit()
  {
    StaticData.Save();
  }

  /// <summary>
  /// The first call only records the time. Later calls show an interstitial once more than one
  /// minute has passed and the tutorial is inactive, then restart the interval and increment
  /// _adCounter.
  /// </summary>
  public static void ShowAd()
  {
    if (LastAdShow == default(DateTime))
      LastAdShow = SynchronizedTime.Time;
    else if ((SynchronizedTime.Time - LastAdShow).TotalMinutes > 1 && !SolbetiaTutorial.isActive)
    {
      DordevelLocator.getPlugin().ShowInterstitial();
      LastAdShow = SynchronizedTime.Time;
      _adCounter++;
    }
  }
}
