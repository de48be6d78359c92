/*
 * Checks the hub's side panels: chest slots with their timers, boosts and opening; quest rewards
 * and daily replacement; experience turning into levels; and the mission carousel. Each test
 * enters the hub through HubTests.EnterHub and writes its case into StaticData or PlayerInfo. It
 * then acts through components from TestGame.Find and advances engine time before asserting. Slot
 * indexes the chest panel. The asserts show slots 0 and 1 as the free and battle chests, and saved
 * chests 0 and 1 in slots 2 and 3. TapMission is shared with the tutorial test's file set.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The hub's chests, quests, experience and missions.</summary>
public class HubPanelsTests
{
    static CaseSlot Slot(int i)
    {
        // Looks the panel up again on each call, so it reads the current scene's instance.
        return TestGame.Find<CasePanel>().Slots[i];
    }

    [Fact]
    public void LockedSavedChestIsBoostedForGoldThenOpened()
    {
        HubTests.EnterHub();
        StaticData.CurrentChests[0] = 4;
        // 55 minutes left prices the boost at 6 gold, one for each started ten minutes.
        StaticData.CurrentChestsReadyTime[0] = SynchronizedTime.Time.AddMinutes(55);
        TestGame.Find<RightButtonPanel>().ShowChest();
        EngineHost.RunSeconds(1);
        // ShowChest then a second of engine time is needed before the slot's price text is read.
        Assert.Equal("6", Slot(2).OpenPrice.text);

        // While the chest is locked, opening it brings up the boost window instead.
        Slot(2).Open();
        var boost = TestGame.Find<CaseBoostWindow>();
        Assert.True(boost.gameObject.activeSelf);
        Assert.Equal("6", boost.PriceText.text);
        boost.Buy();
        // The hub starts with 80 gold, so 80 - 6 = 74.
        Assert.Equal(74, PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));
        EngineHost.RunSeconds(1);
        Assert.False(boost.gameObject.activeSelf);

        float money = PlayerInfo.Get(PlayerInfo.Param.Money);
        // Once boosted, the same slot opens the chest, and the saved slot is cleared to -1.
        Slot(2).Open();
        Assert.True(TestGame.Find<CaseOpenWindow>().gameObject.activeSelf);
        Assert.Equal(-1, StaticData.CurrentChests[0]);
        EngineHost.RunSeconds(12);
        // The chest's Money loot is checked only as a range, 200 to 400.
        Assert.InRange(PlayerInfo.Get(PlayerInfo.Param.Money) - money, 200, 400);
    }

    [Fact]
    public void BoostWithoutTheGoldLeadsToTheMoneyTab()
    {
        HubTests.EnterHub();
        StaticData.CurrentChests[1] = 4;
        DateTime ready = StaticData.CurrentChestsReadyTime[1] = SynchronizedTime.Time.AddHours(1);
        // 5 gold is below the 6-gold price for an hour.
        PlayerInfo.Set(PlayerInfo.Param.PremiumMoney, 5);
        TestGame.Find<RightButtonPanel>().ShowChest();
        Slot(3).Open();
        TestGame.Find<CaseBoostWindow>().Buy();
        // The failed buy takes no gold and leaves the ready time as it was.
        Assert.Equal(5, PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));
        Assert.Equal(ready, StaticData.CurrentChestsReadyTime[1]);
        var popup = TestGame.Find<PopupWindow>();
        Assert.Equal("no_gold_message", popup.HeadText.text);
        // Program.Click returns a text report of what it did; ConfirmButton on the popup opens the
        // shop.
        Assert.Equal("clicked ConfirmButton", Program.Click("ConfirmButton"));
        Assert.True(TestGame.Find<ShopWindow>().isActive);
        // The shop records the Money tab as ShowWindowType.
        Assert.Equal((int)ShopWindow.ShopType.Money, PlayerPrefs.GetInt("ShowWindowType"));
    }

    [Fact]
    public void BoostPriceIsOneGoldForEachTenMinutesLeft()
    {
        // Price is minutes left divided by ten, rounded up. Negative time gives 0; 1 second gives
        // 1; 600 seconds gives 1; 601 seconds gives 2; 240 minutes gives 24.
        Assert.Equal(0, CaseBoostWindow.Price(TimeSpan.FromSeconds(-5)));
        Assert.Equal(1, CaseBoostWindow.Price(TimeSpan.FromSeconds(1)));
        Assert.Equal(1, CaseBoostWindow.Price(TimeSpan.FromMinutes(10)));
        Assert.Equal(2, CaseBoostWindow.Price(TimeSpan.FromSeconds(601)));
        Assert.Equal(24, CaseBoostWindow.Price(TimeSpan.FromHours(4)));
    }

    [Fact]
    public void FreeAndBattleChestsOpenOnlyWhenReady()
    {
        HubTests.EnterHub();
        TestGame.Find<RightButtonPanel>().ShowChest();
        // Neither chest is ready. No open window appears, and the battle slot shows InfoWindow
        // with 0 of 10 medals.
        Slot(0).Open();
        Slot(1).Open();
        EngineHost.RunSeconds(0.5f);
        Assert.False(TestGame.Find<CaseOpenWindow>().gameObject.activeSelf);
        Assert.Equal("BattleCase", TestGame.Find<InfoWindow>().Name.text);
        Assert.Equal("youhave 0/10", TestGame.Find<InfoWindow>().MedalHave.text);

        // Readiness is set by hand, so Refresh is needed before the panel sees it.
        StaticData.FreeChestReadyTime = SynchronizedTime.Time.AddSeconds(-1);
        PlayerInfo.Set(PlayerInfo.Param.MissionCompleteMedal, 12);
        TestGame.Find<CasePanel>().Refresh();
        Assert.True(TestGame.Find<CasePanel>().HaveCompleteCase());
        Slot(0).Open();
        Assert.Equal("Free Crate", TestGame.Find<CaseOpenWindow>().CaseName.text);
        // Opening the free chest sets its next ready time four hours ahead.
        Assert.InRange((StaticData.FreeChestReadyTime - SynchronizedTime.Time).TotalHours, 3.99, 4);
        EngineHost.RunSeconds(12);
        TestGame.Find<CaseOpenWindow>().Hide();

        Slot(1).Open();
        Assert.Equal("Battle Crate", TestGame.Find<CaseOpenWindow>().CaseName.text);
        // The battle chest costs 10 medals (12 - 10 = 2) and resets a 24-hour timer.
        Assert.Equal(2, PlayerInfo.Get(PlayerInfo.Param.MissionCompleteMedal));
        Assert.InRange((StaticData.BattleChestReadyTime - SynchronizedTime.Time).TotalHours, 23.99, 24);
    }

    [Fact]
    public void ChestOpeningCreditsItsLootAndSkips()
    {
        HubTests.EnterHub();
        int cards = StaticData.CardsCollection.Sum(c => c.Count);
        var open = TestGame.Find<CaseOpenWindow>();
        // Show opens chest 2 directly. Ten Skip calls, each with an engine step, run through the
        // whole sequence.
        open.Show(ChestList.Chests[2]);
        for (int i = 0; i < 10; i++)
        {
            open.Skip();
            EngineHost.Step();
        }
        // Money starts at 250 in the hub, so chest 2 credits 100 Money and 2 cards.
        Assert.Equal(350, PlayerInfo.Get(PlayerInfo.Param.Money));
        Assert.Equal(cards + 2, StaticData.CardsCollection.Sum(c => c.Count));
        Assert.True(open.CloseButton.gameObject.activeSelf);
        open.TakeCards();
        EngineHost.RunSeconds(1);
        Assert.False(open.gameObject.activeSelf);
    }

    [Fact]
    public void CompletedQuestPaysItsRewardAndStaleQuestsAreReplacedNextDay()
    {
        HubTests.EnterHub();
        var panel = TestGame.Find<QuestPanel>();
        Quest done = new Quest(Quest.QuestType.CaseOpen, 1, new Price { Type = PlayerInfo.Param.Money, Value = 300 }, 0);
        // One added value reaches the quest's target of 1, so it is complete.
        done.AddValue(1);
        // The stale quest was last updated two days ago.
        Quest stale = new Quest(Quest.QuestType.EnemyKill, 5, null, 3);
        stale.UpdateTime = SynchronizedTime.Time.AddDays(-2);
        Quest fresh = QuestList.Quests[2];
        QuestList.Quests[0] = done;
        QuestList.Quests[1] = stale;
        // An update day one behind the current day makes Init replace quests. The completed quest
        // and quest 2 survive; the stale one does not.
        SPlayerPrefs.SetInt("QuestUpdateDay", SynchronizedTime.DaysPlayed - 1);
        panel.Init();
        Assert.Same(done, QuestList.Quests[0]);
        Assert.NotSame(stale, QuestList.Quests[1]);
        Assert.Same(fresh, QuestList.Quests[2]);

        panel.Show();
        Assert.True(panel.QuestFields[0].CompleteButton.gameObject.activeSelf);
        // Completing shows the reward window at once and removes the quest from the list.
        panel.QuestFields[0].Complete();
        var window = TestGame.Find<QuestCompleteWindow>();
        Assert.True(window.gameObject.activeSelf);
        Assert.Equal("300", window.RewardCount.text);
        Assert.DoesNotContain(done, QuestList.Quests);
        window.Hide();
        // a second tap on close while the window shrinks pays nothing more
        window.Hide();
        // 250 + 300 = 550. The second Hide did not pay the reward again.
        Assert.Equal(550, PlayerInfo.Get(PlayerInfo.Param.Money));
        EngineHost.RunSeconds(3);
        Assert.False(window.gameObject.activeSelf);
    }

    [Fact]
    public void ExperienceBecomesALevelThatUnlocksADuel()
    {
        HubTests.EnterHub();
        var locker = TestGame.Find<DuelButtonsLocker>();
        Assert.False(locker.Buttons[1].interactable);
        // Enough experience for level 2 plus 100. After the level-up 100 remains, compared to one
        // decimal place.
        PlayerInfo.Add(PlayerInfo.Param.Experience, Constants.ExpToLevel(2) + 100);
        EngineHost.LoadScene("Solbetia");
        EngineHost.RunSeconds(4);
        Assert.Equal(2, StaticData.PlayerLevel.Value);
        var levelUp = TestGame.Find<LevelUpWindow>();
        Assert.True(levelUp.gameObject.activeSelf);
        levelUp.Hide();
        EngineHost.RunSeconds(4);
        Assert.Equal(100, PlayerInfo.Get(PlayerInfo.Param.Experience), 1);
        // Closing the level-up window leaves no experience window open, and the second duel button
        // becomes usable.
        Assert.False(TestGame.Find<ExperienceWindow>().isActive);
        Assert.True(TestGame.Find<DuelButtonsLocker>().Buttons[1].interactable);
    }

    [Fact]
    public void CarouselSettlesTheCurrentCardOnItsBasePosition()
    {
        HubTests.EnterHub();
        var window = TestGame.Find<MissionChooseWindow>();
        // BasePosition is set before ShowCampaign. After three seconds the current card's local x
        // must sit on it within one decimal place.
        window.Scroll.BasePosition = new Vector3(100, 0, 0);
        window.ShowCampaign();
        EngineHost.RunSeconds(3);
        Assert.Equal(100, window.Scroll.CurrentElementTransform.localPosition.x, 1);
    }

    /// <summary>A tap on the carousel's card of that mission.</summary>
    internal static void TapMission(string name)
    {
        // Finds the first active MissionChooseField whose mission has that name and uses its
        // object name. First throws if none matches.
        string card = EngineHost.Objects.Select(o => o.GetComponent<MissionChooseField>())
            .First(f => f != null && f.gameObject.activeInHierarchy && f.Mission.Name == name).name;
        // A tap is replayed as down, click and up at 0 0, one frame each.
        HubTests.Press(card + ".OnPointerDown 0 0", card + ".OnPointerClick 0 0", card + ".OnPointerUp 0 0");
    }

    [Fact]
    public void MissionCarouselStartsTheTappedCardsMissionUnlessLockedAndTheDuelButtonTheDuels()
    {
        HubTests.EnterHub();
        StaticData.PlayerLevel.Value = 3;
        TestGame.Find<MissionChooseWindow>().ShowCampaign();
        // At level 3, Escort Duty leaves FightButton non-interactable, while River Crossing can be
        // started.
        TapMission("Escort Duty");
        Assert.Equal("FightButton is not interactable", Program.Click("FightButton"));
        TapMission("River Crossing");
        Assert.Equal("clicked FightButton", Program.Click("FightButton"));
        // Starting sets CurrentMission to the tapped mission and CurrentScene to its LevelName.
        Assert.Equal("River Crossing", MissionData.Missions[StaticData.CurrentMission].Name);
        Assert.Equal(MissionData.Missions[StaticData.CurrentMission].LevelName, StaticData.CurrentScene);

        Program.Click("DuelButton");
        // One engine step is needed before the medal panel counts as active in the hierarchy.
        EngineHost.Step();
        Assert.True(TestGame.Find<DuelMedalPanel>().gameObject.activeInHierarchy);
        Assert.Equal("clicked Duel2", Program.Click("Duel2"));
        // Duel2 sets mission 10 and the DuelArena scene.
        Assert.Equal(10, StaticData.CurrentMission);
        Assert.Equal("DuelArena", StaticData.CurrentScene);
    }
}
