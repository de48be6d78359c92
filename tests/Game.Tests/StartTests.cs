/*
 * Starts the game from the boot scene, as a new player or a saved one. It checks the route through
 * the loading scene and that quitting and restarting keeps progress. It also covers the one-time
 * graphics reset popup, the clock's sync with a time service, and the links between the loaded
 * data tables. TestGame.Boot or Restart followed by Program.Start stands for a new process. Play
 * then waits for the play button and follows the scene change.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 1 and 2: the start through the loading scene, save and load, the crash popup, the synchronised clock, the data links.</summary>
public class StartTests
{
    static void Play(string scene)
    {
        // The play button must be showing 1.2 seconds after start; callers check that it was
        // hidden before that.
        EngineHost.RunSeconds(1.2f);
        Assert.True(TestGame.Find<FirstLevelLoad>().PlayButton.activeSelf);
        Assert.Equal("pressed FirstLevelLoad.Play", Program.Press("FirstLevelLoad.Play", new string[0]));
        // Steps single frames, at most 100 of them, until either the loading scene or the target
        // scene is active. This shows that the press took effect before WaitForScene's longer
        // half-second waits begin.
        for (int i = 0; i < 100 && EngineHost.ActiveScene != "LoadScene" && EngineHost.ActiveScene != scene; i++)
            EngineHost.Step();
        TestGame.WaitForScene(scene);
    }

    [Theory]
    [InlineData(0, "TutorPolygon")]
    [InlineData(9, "Solbetia")]
    public void PlayLeadsThroughTheLoadingSceneToTheTrainingGroundOrTheHub(int tutorial, string scene)
    {
        TestGame.Boot(("SolbetiaTutorial", tutorial));
        Assert.Equal(250, PlayerInfo.Get(PlayerInfo.Param.Money));
        Assert.Equal(80, PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));
        // A new player starts with card 1 bought and equipped, and with no other card equipped.
        Assert.True(StaticData.CardsCollection[1].Bought);
        Assert.Equal(new[] { 1 }, StaticData.EquipedCards);
        Assert.False(TestGame.Find<FirstLevelLoad>().PlayButton.activeSelf);
        Play(scene);
        // Once the target scene runs, the loading overlay must be hidden again.
        Assert.False(StaticController.LoadLevel.gameObject.activeSelf);
    }

    [Fact]
    public void QuitAndRestartKeepTheProgress()
    {
        TestGame.Boot(("SolbetiaTutorial", 9));
        Play("Solbetia");
        PlayerInfo.Add(PlayerInfo.Param.Money, 100);
        PlayerInfo.Add(PlayerInfo.Param.MissionCompleteMedal, 3);
        StaticData.CardsCollection[5].Bought = true;
        StaticData.CardsCollection[5].Count = 4;
        StaticData.CardsCollection[1].Level = 2;
        StaticData.EquipedCards.Add(5);
        StaticData.CurrentChests[1] = 3;
        // The ready time is the synchronized clock plus two hours, and after the restart it must
        // come back equal to that exact time.
        DateTime ready = SynchronizedTime.Time.AddHours(2);
        StaticData.CurrentChestsReadyTime[1] = ready;
        StaticData.PlayerLevel = new SInt(4);
        // A freshly generated quest with one step of progress checks that both its type and its
        // value survive the save.
        QuestList.Quests[0] = QuestList.GenerateQuest();
        QuestList.Quests[0].AddValue(1);
        float questValue = QuestList.Quests[0].Value;
        var questType = QuestList.Quests[0].Type;

        // Quit comes before Restart so the game can write its saves while its objects still exist;
        // Restart then drops the static state, and Start reads the saves back.
        EngineHost.Quit();
        TestGame.Restart();
        Program.Start();

        // The starting money of 250 plus the 100 added gives 350.
        Assert.Equal(350, PlayerInfo.Get(PlayerInfo.Param.Money));
        Assert.Equal(3, PlayerInfo.Get(PlayerInfo.Param.MissionCompleteMedal));
        Assert.True(StaticData.CardsCollection[5].Bought);
        Assert.Equal(4, StaticData.CardsCollection[5].Count);
        Assert.Equal(2, StaticData.CardsCollection[1].Level);
        Assert.Equal(new[] { 1, 5 }, StaticData.EquipedCards);
        // Only chest slot 1 was filled, so the other three slots read -1.
        Assert.Equal(new[] { -1, 3, -1, -1 }, StaticData.CurrentChests);
        Assert.Equal(ready, StaticData.CurrentChestsReadyTime[1]);
        Assert.Equal(4, StaticData.PlayerLevel.Value);
        Assert.Equal(questType, QuestList.Quests[0].Type);
        Assert.Equal(questValue, QuestList.Quests[0].Value);
        Play("Solbetia");
    }

    [Fact]
    public void ALaunchThatNeverReachedTheHubShowsTheGraphicResetPopupOnce()
    {
        // Quitting after one second, without pressing Play, leaves behind a launch that never
        // reached the hub.
        TestGame.Boot(("SolbetiaTutorial", 9));
        EngineHost.RunSeconds(1);
        EngineHost.Quit();
        // The first restart after that launch must show the popup, and the second, which follows a
        // launch that did reach the hub, must not. The title is compared through Localizator so
        // the check does not depend on the language.
        for (int run = 0; run < 2; run++)
        {
            TestGame.Restart();
            Program.Start();
            Play("Solbetia");
            bool shown = EngineHost.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Text>())
                .Any(t => t.text == Localizator.s("GraphicReset_title"));
            Assert.Equal(run == 0, shown);
            EngineHost.Quit();
        }
    }

    [Fact]
    public void SynchronizedTimeTakesTheServiceTimeWhenTheGameClockIsBehind()
    {
        // Binding port 0 gets a free loopback port from the system, which is then released for the
        // stub service to take.
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        int port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        TimeServiceStub.Start(port);
        // GAME_HOSTS maps the time server's host name to the local stub.
        Environment.SetEnvironmentVariable("GAME_HOSTS", new Uri(Constants.TIME_SERVER_ADRESS).Host + "=127.0.0.1:" + port);
        try
        {
            TestGame.FreshPrefs();
            // Saved a day ago, before the device restarted (its uptime clock began again).
            StaticData.SavePrefData("LastSynchroTime", DateTime.UtcNow.AddDays(-1));
            // A last timer reading of long.MaxValue is larger than any current reading, which is
            // the restarted-device case described in the comment above.
            StaticData.SavePrefData("LastTimerTime", long.MaxValue);
            EngineHost.Quit();
            TestGame.Restart();
            Program.Start();
            var clock = EngineHost.Objects.SelectMany(o => o.GetComponents<SynchronizedTime>()).Single();
            // Sleeps 50 ms between frames, up to 100 times or about 5 seconds, so that the network
            // reply has time to arrive.
            for (int i = 0; i < 100 && !clock.Synchronized; i++)
            {
                Thread.Sleep(50);
                EngineHost.Step();
            }
            Assert.True(clock.Synchronized);
            // After the sync, game time must be within 5 seconds of real UTC time rather than a
            // day behind.
            Assert.True(Math.Abs((DateTime.UtcNow - SynchronizedTime.Time).TotalSeconds) < 5);
        }
        finally
        {
            // Cleared in finally so that later tests resolve the real host and the stub is not
            // left running.
            Environment.SetEnvironmentVariable("GAME_HOSTS", null);
            TimeServiceStub.Stop();
        }
    }

    [Fact]
    public void TheDataAssetsLoadWithTheLinksTheGameReliesOn()
    {
        TestGame.Boot();
        // Card IDs must equal their list positions, 0 to Count-1, because other tables look up
        // CardList.Cards by ID.
        Assert.Equal(Enumerable.Range(0, CardList.Cards.Count), CardList.Cards.Select(c => c.ID));
        foreach (Card card in CardList.Cards.Where(c => c.Type == Card.CardType.Weapon))
        {
            Assert.True(WeaponList.Items.ContainsKey(card.WeaponType), card.Name);
            // A weapon card without an object passes; a card with one must carry a WeaponObject of
            // the same weapon type.
            if (card.Object != null)
                Assert.Equal(card.WeaponType, card.Object.GetComponent<WeaponObject>().WeaponType);
        }
        Assert.All(CardList.ArmorCards, id => Assert.Equal(Card.CardType.Skin, CardList.Cards[id].Type));
        Assert.All(WeaponList.Items.Values.Where(w => w.ShootEffect != null), w => Assert.NotNull(w.ShootEffect.GetComponent<ForceField>()));
        foreach (Mission mission in MissionData.Missions)
        {
            // Reward chests and chest cards are matched by name against the entry at their ID, so
            // an ID that points at an entry with a different name fails.
            Assert.All(mission.RewardChests, r => Assert.Equal(r.Chest.Name, ChestList.Chests[r.Chest.ID].Name));
            Assert.All(mission.RecommendedCards, id => Assert.InRange(id, 0, CardList.Cards.Count - 1));
        }
        foreach (Chest chest in ChestList.Chests)
            Assert.All(chest.Cards.Where(d => d.Cards != null).SelectMany(d => d.Cards), c => Assert.Equal(c.Name, CardList.Cards[c.ID].Name));
        Assert.NotEmpty(LoadingNote.Instant.Notes);
    }
}
