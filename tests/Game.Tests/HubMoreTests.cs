/*
 * Drives the hub through the engine host to check the hub tutorial's steps, local notifications on
 * pause and quit, the night-time shift of reminders, and the rate-us window. Each test boots the
 * game or enters the hub, acts on components found with TestGame.Find, and runs engine time with
 * EngineHost.RunSeconds so timed transitions finish before it asserts. Messages and Tap are the
 * shared helpers for the tutorial bubbles. Setup is written straight into global state:
 * StaticData, PlayerPrefs and SolbetiaController.LastAdShow.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 16, 18-20: the hub tutorial, notifications, rate us and the ads' rules.</summary>
public class HubMoreTests
{
    /// <summary>
    /// Empty argument list for Program.Press, for handlers that take no arguments.
    /// </summary>
    static readonly string[] None = new string[0];

    /// <summary>The open bubbles: "object:text".</summary>
    static string Messages()
    {
        // Only active objects whose TutorialMessage reports Active are listed, joined by spaces.
        // Assert.Equal on the result therefore fails if a second bubble is open, while
        // Assert.Contains allows others.
        return string.Join(" ", EngineHost.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<TutorialMessage>())
            .Where(m => m != null && m.Active).Select(m => m.gameObject.name + ":" + m.Message.text));
    }

    static void Tap(TutorialMessage message)
    {
        // Hiding alone is not enough; a second of engine time lets the tutorial react before the
        // next assertion reads its step.
        message.Hide();
        EngineHost.RunSeconds(1);
    }

    [Fact]
    public void HubTutorialLeadsAPlayerBackFromTheTrainingGroundThroughMissionChestCardsAndTheNextMission()
    {
        // Boot takes saved prefs as key and value pairs: SolbetiaTutorial 2 and PolygonTutorial 1,
        // which the hub then reports as Step 1.
        TestGame.Boot(("SolbetiaTutorial", 2), ("PolygonTutorial", 1));
        EngineHost.RunSeconds(1.5f);
        TestGame.Find<FirstLevelLoad>().Play();
        TestGame.WaitForScene("Solbetia");
        var tutorial = TestGame.Find<SolbetiaTutorial>();
        Assert.Equal(1, tutorial.Step);
        Assert.Equal("TargetMessage:SolbetiaTutorial_message1", Messages());
        Tap(tutorial.TargetMessage);
        Assert.True(tutorial.CaseHand.Active);

        // the first mission; back in the hub within the tutorial no interstitial is shown
        DateTime lastAd = SolbetiaController.LastAdShow = SynchronizedTime.Time.AddMinutes(-2);
        TestGame.Find<MissionChooseWindow>().ShowCampaign();
        TestGame.WaitForScene("TutorPolygon");
        // Press calls handlers by name: first the training mission's win, then the return to the
        // hub.
        Program.Press("GameController.GameWon", None);
        Program.Press("GameController.Solbetia", None);
        TestGame.WaitForScene("Solbetia");
        EngineHost.RunSeconds(2);
        Assert.Equal(lastAd, SolbetiaController.LastAdShow);
        tutorial = TestGame.Find<SolbetiaTutorial>();
        Assert.Equal(2, tutorial.Step);
        Assert.Contains("MessageTutor:SolbetiaTutorial_message2", Messages());
        Assert.True(tutorial.CaseHand.Active);

        // the mission's chest: its cards, then the cards window
        TestGame.Find<CasePanel>().Slots[2].Open();
        // Twelve seconds lets the chest-opening sequence finish before the cards are taken.
        EngineHost.RunSeconds(12);
        TestGame.Find<CaseOpenWindow>().TakeCards();
        EngineHost.RunSeconds(2);
        Assert.Equal(3, tutorial.Step);
        // The saved pref (4) runs ahead of tutorial.Step (3). Later the pair is 7 and 8, so the
        // two are not the same number.
        Assert.Equal(4, PlayerPrefs.GetInt("SolbetiaTutorial"));
        Tap(tutorial.MessageTutor);
        Assert.True(tutorial.CaseHand.Active);
        TestGame.Find<LeftButtonPanel>().ShowCardsWindow();
        EngineHost.RunSeconds(6);
        Assert.Equal(4, tutorial.Step);
        Assert.Equal("TutorialMessage:Tutorial_equipCard", Messages());
        Assert.True(tutorial.TutorialHand.Active);

        // Slot 0 already holds card 1, as the later expected list { 1, 2, 3 } shows.
        CardChooseField[] slots = TestGame.Find<CardEquipWindow>().CardSlotsParent.GetListOf<CardChooseField>(false).ToArray();
        HubTests.Drag(2, slots[1]);
        EngineHost.RunSeconds(1);
        // One equipped card does not advance the step; only the second does.
        Assert.Equal(4, tutorial.Step);
        HubTests.Drag(3, slots[2]);
        EngineHost.RunSeconds(1);
        Assert.Equal(new[] { 1, 2, 3 }, StaticData.EquipedCards);
        Assert.Equal("TargetMessage:SolbetiaTutorial_message4", Messages());
        Tap(tutorial.TargetMessage);
        // Tapping the bubble moves the step from 4 straight to 7.
        Assert.Equal(7, tutorial.Step);
        Tap(tutorial.MessageTutor);
        TestGame.Find<LeftButtonPanel>().ShowSolbetia();
        EngineHost.RunSeconds(1);
        Assert.Equal(8, tutorial.Step);
        Assert.Equal(7, PlayerPrefs.GetInt("SolbetiaTutorial"));
        Assert.Equal("MessageTutor:SolbetiaTutorial_message6", Messages());
        Assert.True(TestGame.Find<LeftButtonPanel>().MissionButton.isActive);

        TestGame.Find<MissionChooseWindow>().ShowCampaign();
        TestGame.WaitForScene("Mission1");
        Assert.Equal(1, StaticData.CurrentMission);
    }

    [Fact]
    public void PauseOrQuitRemindsOfChestsTheFreeChestAndQuestsAndResumingCancels()
    {
        HubTests.EnterHub();
        StaticData.CurrentChests[0] = 4;
        TimeSpan wait = TimeSpan.FromHours(1);
        StaticData.CurrentChestsReadyTime[0] = SynchronizedTime.Time + wait;
        EngineHost.Pause(true);
        // Pausing schedules three notifications. Id 0 is the saved chest's and id 5 uses the Info
        // small icon.
        Assert.Equal(new[] { 0, 4, 5 }, LocalNotification.Scheduled.Select(n => n.Id).OrderBy(i => i));
        var chest = LocalNotification.Scheduled.First(n => n.Id == 0);
        Assert.Equal("Iron Crate isReady", chest.Message);
        // The chest's delay is its one-hour wait plus any night shift GetNextNotification adds.
        // The 3598 to 3600 range allows up to two seconds of elapsed time.
        long shift = NotificationsMethod.GetNextNotification(DateTime.Now + wait);
        Assert.InRange(chest.DelaySeconds - shift, 3598, 3600);
        Assert.Equal(LocalNotification.AndroidSmallIcon.Info, LocalNotification.Scheduled.First(n => n.Id == 5).SmallIcon);
        EngineHost.Pause(false);
        // Resuming clears every scheduled notification.
        Assert.Empty(LocalNotification.Scheduled);

        // none while the hub tutorial runs; quitting schedules them too
        PlayerPrefs.SetInt("SolbetiaTutorial", 4);
        // With the tutorial pref at 4, pausing schedules nothing.
        EngineHost.Pause(true);
        Assert.Empty(LocalNotification.Scheduled);
        PlayerPrefs.SetInt("SolbetiaTutorial", 7);
        // At 7, quitting schedules the same three notifications that pausing does.
        EngineHost.Quit();
        Assert.Equal(3, LocalNotification.Scheduled.Count);
    }

    [Fact]
    public void RemindersDueAtNightMoveToTheFirstWholeHourAfterNine()
    {
        // The shift is in whole hours. 20:59 gives 0; 21:00 plus 12 hours gives 09:00; 23:30 plus
        // 10 hours gives 09:30; 08:59 plus 1 hour gives 09:59.
        Assert.Equal(0, NotificationsMethod.GetNextNotification(new DateTime(2024, 5, 1, 20, 59, 0)));
        Assert.Equal(12 * 3600, NotificationsMethod.GetNextNotification(new DateTime(2024, 5, 1, 21, 0, 0)));
        Assert.Equal(10 * 3600, NotificationsMethod.GetNextNotification(new DateTime(2024, 5, 1, 23, 30, 0)));
        Assert.Equal(3600, NotificationsMethod.GetNextNotification(new DateTime(2024, 5, 2, 8, 59, 0)));
    }

    static bool RateUsAfterExperience()
    {
        // Adds 50 experience, reloads the hub and waits four seconds. The result is true only if a
        // RateUsWindow exists and is active.
        PlayerInfo.Add(PlayerInfo.Param.Experience, 50);
        EngineHost.LoadScene("Solbetia");
        EngineHost.RunSeconds(4);
        var window = TestGame.Find<RateUsWindow>();
        return window != null && window.isActive;
    }

    [Fact]
    public void RateUsIsAskedAboveLevelTwoUntilAnswered()
    {
        HubTests.EnterHub();
        // At level 2 no prompt appears; at level 3 it does.
        StaticData.PlayerLevel.Value = 2;
        Assert.False(RateUsAfterExperience());
        StaticData.PlayerLevel.Value = 3;
        Assert.True(RateUsAfterExperience());
        // Answering hides the window and saves RateUs as 1, after which no later reload asks
        // again.
        TestGame.Find<RateUsWindow>().RateUs();
        EngineHost.RunSeconds(0.5f);
        Assert.False(TestGame.Find<RateUsWindow>().gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("RateUs"));
        Assert.False(RateUsAfterExperience());
    }
}
