/*
 * Plays the training ground, the first mission's tutorial and two duels through to their end
 * states. It drives the game with Program.Press, taps on tutorial messages and direct hits. It
 * checks the messages shown, the kill counters and the saved tutorial and duel keys. Message
 * collects the active tutorial texts, Tap hides one of them and waits, Shoot fires the special
 * weapon, and Turn drags the camera. Duel boots a player past the tutorials into a numbered duel
 * arena.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 31-33: the training ground, the first mission's tutorial and the duels (host/TutorialScenes.cs).</summary>
public class TutorialDuelTests
{
    /// <summary>
    /// Shared empty argument list for presses that take no arguments.
    /// </summary>
    static readonly string[] None = new string[0];

    static string Message()
    {
        // Joins with spaces the texts of every active TutorialMessage on active objects, so
        // Contains can find one message key among several on screen.
        return string.Join(" ", EngineHost.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<TutorialMessage>())
            .Where(m => m != null && m.Active).Select(m => m.Message.text));
    }

    static void Tap(string message)
    {
        Assert.Contains(message, Message());
        // Hides the first active message whose text equals the key exactly, then runs a second of
        // frames so the next step can appear.
        EngineHost.Objects.Select(o => o.GetComponent<TutorialMessage>()).First(m => m != null && m.Active && m.Message.text == message).Hide();
        EngineHost.RunSeconds(1);
    }

    static void Shoot()
    {
        Program.Press("WeaponController.ShotSpecial", None);
        // Three seconds of frames give the shot time to land before the next check.
        EngineHost.RunSeconds(3);
    }

    /// <summary>The view dragged through these screen positions, a frame each, held a moment, let go.</summary>
    static void Turn(params int[] positions)
    {
        // The drag starts at screen point 0, 0, and each later position is a separate drag event
        // with the height fixed at 0.
        HubTests.Press("TankCameraControll.OnBeginDrag 0 0");
        foreach (int x in positions)
            HubTests.Press("TankCameraControll.OnDrag " + x + " 0");
        EngineHost.RunSeconds(0.5f);
        HubTests.Press("TankCameraControll.OnEndDrag " + positions.Last() + " 0");
        EngineHost.RunSeconds(1);
    }

    [Fact]
    public void TheTrainingGroundTakesANewPlayerThroughItsStepsToSolbetia()
    {
        TestGame.Boot();
        Program.Press("FirstLevelLoad.Play", None);
        TestGame.WaitForScene("TutorPolygon");
        Tap("PilygonTutorial_message0");
        Assert.Contains("PilygonTutorial_message1", Message());

        // the view turned right past the target and back onto it
        Turn(60, 120, 180, 240, 180, 120, 60, 0);
        EngineHost.RunSeconds(2);
        Assert.Contains("PilygonTutorial_message3", Message());
        Shoot();
        Assert.Contains("PilygonTutorial_message4", Message());
        Shoot();
        Turn(60, 120);
        Shoot();
        Tap("PilygonTutorial_message5");
        Assert.Contains("PilygonTutorial_message6", Message());
        // the joystick pushed forward: the tank drives to both waypoints, then brakes short of the last target
        HubTests.Press("PersMoveField.OnPointerDown 200 200", "PersMoveField.OnDrag 200 300");
        EngineHost.RunSeconds(17);
        Assert.Contains("PilygonTutorial_message7", Message());
        EngineHost.RunSeconds(5);
        HubTests.Press("PersMoveField.OnPointerUp 200 300");
        EngineHost.RunSeconds(3);
        Assert.Contains("PilygonTutorial_message8", Message());
        // After release and braking, the tank must have stopped between 125 and 150 along z.
        Assert.InRange(WorldController.PlayerMachine.transform.position.z, 125, 150);
        Shoot();
        EngineHost.RunSeconds(1);
        Tap("PilygonTutorial_message9");

        TestGame.WaitForScene("Solbetia");
        // Finishing the training ground saves PolygonTutorial as 1 and SolbetiaTutorial as 2 and
        // makes mission 0 current.
        Assert.Equal(1, PlayerPrefs.GetInt("PolygonTutorial"));
        Assert.Equal(2, PlayerPrefs.GetInt("SolbetiaTutorial"));
        Assert.Equal(0, StaticData.CurrentMission);
    }

    static void Duel(int number)
    {
        // Tutorial keys of 7 and 1 start the player in the hub with the training ground already
        // done.
        TestGame.Boot(("SolbetiaTutorial", 7), ("PolygonTutorial", 1));
        Program.Press("FirstLevelLoad.Play", None);
        TestGame.WaitForScene("Solbetia");
        Program.Press("SolbetiaController.StartDuel", new[] { number.ToString() });
        TestGame.WaitForScene("DuelArena");
    }

    [Fact]
    public void ADuelWonAfterTheTimerCountsTheWinAndTheHubShowsIt()
    {
        Duel(1);
        TankDuelist duelist = TestGame.Find<TankDuelist>();
        Assert.Contains("Duel_Target_descr 0/1", Program.Show());
        Assert.Contains(duelist.MapActiveObject.Name, TankDuelistNames.Instant.Names);
        // The first duel's bot has a difficulty between 0.63 and 0.73.
        Assert.InRange(duelist.Difficulty, 0.63f, 0.73f);
        // The bot's first equipped card is a special-gun weapon, and its second is an armor card.
        Assert.Equal(Weapon.WeaponPlace.SpecialGun, WeaponList.WeaponPlace(CardList.Cards[duelist.EqupedCards[0]].WeaponType));
        Assert.Contains(duelist.EqupedCards[1], CardList.ArmorCards);

        // a bot 200 m ahead of the view is the auto-aim's target, and the held main gun destroys it
        duelist.transform.position = WorldController.PlayerMachine.transform.position + new Vector3(0, 0, 200);
        EngineHost.Step();
        Assert.Contains("target " + duelist.MapActiveObject.Name, Program.Show());
        Program.Press("SpecialShot.OnPointerDown", None);
        // Checks every half second, for up to 15 seconds, until the bot is destroyed.
        for (int i = 0; i < 30 && duelist.MapActiveObject.isActive; i++)
            EngineHost.RunSeconds(0.5f);
        Assert.Contains("text DuelCounter/RightTeam: 1", Program.Show());
        Assert.False(duelist.MapActiveObject.isActive);
        // The destroyed bot must be active again after 6 seconds.
        EngineHost.RunSeconds(6);
        Assert.True(duelist.MapActiveObject.isActive);
        // the player destroys the bot whenever it is up, before its fire destroys the player
        for (int i = 0; i < 175; i++)
        {
            if (duelist.MapActiveObject.isActive)
                duelist.MapActiveObject.Hit(1000, Vector3.zero, Vector3.forward, WorldController.PlayerMachine);
            EngineHost.RunSeconds(1);
        }
        Assert.Contains("DUELWON", Program.Show());
        Assert.False(GameController.isGame);
        // The win is kept through SPlayerPrefs rather than PlayerPrefs.
        Assert.Equal(1, SPlayerPrefs.GetInt("Duel_1_won", 0));

        Program.Press("GameRewardWindow.Home", None);
        TestGame.WaitForScene("Solbetia");
        // The played count is recorded by the time the hub is back, and the duel panel then shows
        // one win and one battle.
        Assert.Equal(1, SPlayerPrefs.GetInt("Duel_1_played", 0));
        Assert.Equal("clicked DuelButton", Program.Click("DuelButton"));
        EngineHost.Step();
        DuelMedalPanel medals = TestGame.Find<DuelMedalPanel>();
        Assert.Equal("1", medals.WonCount[0].text);
        Assert.Equal("1", medals.BattleCount.text);
    }

    [Fact]
    public void ADuelLostToTheBotsAfterTheTimerCountsTheDeathsAndNoWin()
    {
        Duel(2);
        var duelists = EngineHost.Objects.Select(o => o.GetComponent<TankDuelist>()).Where(d => d != null).ToList();
        // The second duel has two bots with different names and different armor cards.
        Assert.Equal(2, duelists.Count);
        Assert.NotEqual(duelists[0].MapActiveObject.Name, duelists[1].MapActiveObject.Name);
        Assert.NotEqual(duelists[0].EqupedCards[1], duelists[1].EqupedCards[1]);
        // the bots' fire destroys the player, who comes back
        EngineHost.RunSeconds(15);
        // Within 15 seconds the bots destroy the player once, so the left counter reads 1; 6
        // seconds later the player is active again.
        Assert.Contains("text DuelCounter/LeftTeam: 1", Program.Show());
        EngineHost.RunSeconds(6);
        Assert.True(WorldController.PlayerMachine.isActive);
        EngineHost.RunSeconds(160);
        Assert.Contains("DUELLOSE", Program.Show());
        // The saved death count must equal the left team's kills, and the win key must stay 0.
        Assert.Equal(TestGame.Find<DuelCounter>().LeftTeamKills, SPlayerPrefs.GetInt("Duel_2_death", 0));
        Assert.Equal(0, SPlayerPrefs.GetInt("Duel_2_won", 0));
    }

    [Fact]
    public void TheFirstMissionWonMovesTheHubTutorialToItsChestStep()
    {
        // SolbetiaTutorial 2 is the value the training ground saves at its end, so this player
        // starts at the first mission.
        TestGame.Boot(("SolbetiaTutorial", 2), ("PolygonTutorial", 1));
        Program.Press("FirstLevelLoad.Play", None);
        TestGame.WaitForScene("Solbetia");
        Program.Press("SolbetiaController.StartMission", None);
        TestGame.WaitForScene("TutorPolygon");
        Assert.True(Level0Tutorial.isActive);
        Program.Press("TutorialMessage.Hide", None);
        EngineHost.RunSeconds(0.5f);
        Shoot();
        // A hit of 100 on the truck ends the mission by the next frame. That saves Level0Tutorial
        // as 1 and moves SolbetiaTutorial to 3.
        EngineHost.Objects.Select(o => o.GetComponent<Vehicle>()).First(v => v != null && v.name == "Truck").Hit(100, Vector3.zero, Vector3.forward, WorldController.PlayerMachine);
        EngineHost.Step();
        Assert.False(GameController.isGame);
        Assert.Equal(1, PlayerPrefs.GetInt("Level0Tutorial"));
        Assert.Equal(3, PlayerPrefs.GetInt("SolbetiaTutorial"));
        Assert.False(Level0Tutorial.isActive);
    }

    [Fact]
    public void OnALowFrameRateTheTrainingGroundOffersLowerGraphicsFirst()
    {
        TestGame.Boot();
        Program.Press("FirstLevelLoad.Play", None);
        TestGame.WaitForScene("TutorPolygon");
        Tap("PilygonTutorial_message0");
        var tutorial = TestGame.Find<PolygonTutorial>();
        // A frame time of 0.05 seconds gives 20 frames a second; finally puts back 0.02 so that
        // later tests run at the usual rate.
        EngineHost.FrameTime = 0.05f;
        int shadows;
        try
        {
            EngineHost.RunSeconds(1);
            Assert.True(tutorial.GraphicsOptimize.isFpsLow);
            // Turning the head by 45 degrees reaches step 1, where the graphics offer shows
            // because the frame rate is low.
            tutorial.RotateHead(45);
            Assert.Equal(1, tutorial.Step);
            Assert.True(tutorial.GraphicsOptimize.Active);
            // The shadow resolution level is read before Optimize. Afterwards the saved level must
            // be one lower, the offer hidden, and the tutorial at step 2 or later.
            shadows = QualityWindow.GetSettingStatic(QualityWindow.QualityField.QualityType.ShadowResolution);
            tutorial.GraphicsOptimize.Optimize();
            EngineHost.RunSeconds(1);
        }
        finally
        {
            EngineHost.FrameTime = 0.02f;
        }
        Assert.True(tutorial.Step >= 2);
        Assert.False(tutorial.GraphicsOptimize.Active);
        Assert.Equal(shadows - 1, PlayerPrefs.GetInt("Quality_" + QualityWindow.QualityField.QualityType.ShadowResolution));
    }
}
