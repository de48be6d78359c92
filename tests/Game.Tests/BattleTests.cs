/*
 * Plays mission 1 of the campaign inside the engine host and checks its rules by their effects.
 * Each test boots the same save with TestGame.Boot and loads the Mission1 scene, mostly through
 * Level, which also closes the intro. It then advances simulated time with EngineHost.RunSeconds
 * or Step and presses UI handlers by name through Program.Press. Outcomes are read from static
 * state such as Time.timeScale, PlayerInfo and StaticData, and from scene objects looked up by
 * name with Named. A finished game is read from the reward window's text through Result, and
 * hidden values are read from private fields by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Jobs 22-30: a campaign level (host/LevelScenes.cs) played through the game's own code.</summary>
public class BattleTests
{
    /// <summary>
    /// Empty argument list for Program.Press calls to handlers that take no arguments.
    /// </summary>
    internal static readonly string[] None = new string[0];

    /// <summary>Mission 1 loaded, its intro message closed.</summary>
    internal static void Level(params int[] cards)
    {
        TestGame.Boot(("SolbetiaTutorial", 7));
        foreach (int card in cards)
        {
            // Each given card is marked bought and equipped before the scene loads.
            // RewardsCarryTheMoneyBonusAndCountTheMoneyStatOnce passes card 6 here and then
            // expects a money bonus above 1 in the level.
            StaticData.CardsCollection[card].Bought = true;
            StaticData.EquipedCards.Add(card);
        }
        StaticData.CurrentMission = 1;
        EngineHost.LoadScene("Mission1");
        // Two seconds let the scene start and show its intro. As the first test checks, timeScale
        // is 0 until TutorialMessage.Hide, and half a second after it, it is back at 1.
        EngineHost.RunSeconds(2);
        Program.Press("TutorialMessage.Hide", None);
        EngineHost.RunSeconds(0.5f);
    }

    internal static T Named<T>(string name) where T : Component
    {
        // Takes the first object with the given name that carries a T, skipping same-named objects
        // without one. First throws if there is none, so a misspelt name fails the test instead of
        // yielding null.
        return EngineHost.Objects.Where(o => o.name == name).Select(o => o.GetComponent<T>()).First(c => c != null);
    }

    static string Result()
    {
        // The loss tests compare this text with the reason key, for example YouDead or
        // TargetEscaped.
        return TestGame.Find<GameRewardWindow>().MessageText.text;
    }

    [Fact]
    public void TheLevelStartsPausedOnTheIntroAndTheCannonDestroysTheTowerForItsReward()
    {
        TestGame.Boot(("SolbetiaTutorial", 7));
        StaticData.CurrentMission = 1;
        EngineHost.LoadScene("Mission1");
        EngineHost.RunSeconds(2);
        // Without the Hide that Level presses, the intro message keeps the game paused.
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("Destroy <color=#f1c40f>all towers</color>", Program.Show());
        Program.Press("TutorialMessage.Hide", None);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(1, Time.timeScale);
        // Once time runs, the auto-aim has locked on to the tower's part named Part.
        Assert.Equal(Named<BuildingPart>("Part"), TestGame.Find<AutoTargetController>().PlayerCurrentTarget);

        Assert.Equal("pressed WeaponController.ShotSpecial", Program.Press("WeaponController.ShotSpecial", None));
        EngineHost.RunSeconds(1);
        Assert.False(Named<Building>("Tower").isActive);
        // The save starts with 250 money and the tower pays 50, giving 300. The same figures recur
        // below: the truck adds 40 (340) and the pickup 25 (275).
        Assert.Equal(300, PlayerInfo.Get(PlayerInfo.Param.Money));
        Assert.Equal(20, PlayerInfo.Get(PlayerInfo.Param.Experience));
        // One of the two targets is down; the winning test shows the other is the truck.
        Assert.Contains("DestroyTargets 1/2", Program.Show());

        // the reward message stays over the tower while the view turns
        var reward = (RectTransform)TestGame.Find<TargetMessageController>().TargetMessageRewards.First(r => r.gameObject.activeInHierarchy).transform;
        Vector2 shown = reward.anchoredPosition;
        // Turning the camera 10 degrees about Y and stepping one frame must move the popup by more
        // than a unit, so it follows the tower's world position on screen.
        StaticController.Camera.transform.eulerAngles += new Vector3(0, 10, 0);
        EngineHost.Step();
        Assert.True((reward.anchoredPosition - shown).magnitude > 1);

        // and rises half a unit over its two seconds
        TargetMessageReward message = reward.GetComponent<TargetMessageReward>();
        // Shown again at (0, 10, 40), then 2.5 s passes, which is past the rise. The private
        // _targetPosition, read by reflection, must then rest at y 10.5 to three decimals.
        message.Show("Destroyed", new Price[0], new Vector3(0, 10, 40));
        EngineHost.RunSeconds(2.5f);
        Vector3 risen = (Vector3)typeof(TargetMessageReward).GetField("_targetPosition", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(message);
        Assert.Equal(10.5f, risen.y, 3);
    }

    [Fact]
    public void TheTargetPanelShowsTheNameColourAndHealthOfTheAutoAimsTarget()
    {
        Level();
        TargetMessageController panel = TestGame.Find<TargetMessageController>();
        Assert.Equal("Tower", panel.TargetName.text);
        Assert.Equal(panel.TargetColor, panel.TargetName.color);
        Assert.Equal(1, panel.Target.alpha);
        // 15 damage to the part leaves the health fill at one half, once a frame lets the panel
        // update.
        Named<BuildingPart>("Part").Hit(15, Vector3.zero, Vector3.forward);
        EngineHost.Step();
        Assert.Equal(0.5f, panel.HealthFill.fillAmount, 3);
    }

    [Fact]
    public void DestroyingEveryTargetWinsAMedalAndTheMissionChest()
    {
        Level();
        // The special shot downs the tower as in the first test, but the game goes on while the
        // truck remains.
        Program.Press("WeaponController.ShotSpecial", None);
        EngineHost.RunSeconds(1);
        Assert.True(GameController.isGame);
        // The fourth argument names the player's machine as the attacker. 100 damage destroys the
        // truck, and one Step lets the game see that every target is gone.
        Named<Vehicle>("Truck").Hit(100, Vector3.zero, Vector3.forward, WorldController.PlayerMachine);
        EngineHost.Step();
        Assert.False(GameController.isGame);
        Assert.Equal(0, Time.timeScale);
        Assert.True(TestGame.Find<GameRewardWindow>().Medal.activeSelf);
        Assert.Equal(1, PlayerInfo.Get(PlayerInfo.Param.MissionCompleteMedal));
        // A win puts 3 in the first chest slot, where a loss puts -1. Money is 250 + 50 for the
        // tower + 40 for the truck.
        Assert.Equal(3, StaticData.CurrentChests[0]);
        Assert.Equal(340, PlayerInfo.Get(PlayerInfo.Param.Money));
    }

    [Theory]
    [InlineData("YouDead")]
    [InlineData("VIPDead")]
    [InlineData("TargetEscaped")]
    public void LosingThePlayerOrTheVipOrLettingTheTruckEscapeLoses(string why)
    {
        Level();
        if (why == "YouDead")
            WorldController.PlayerMachine.Hit(1000, Vector3.zero, Vector3.forward);
        else if (why == "VIPDead")
        {
            // the truck and the jeep destroyed, the bunker's machine gun finishes the convoy
            Named<Vehicle>("Truck").Hit(100, Vector3.zero, Vector3.forward);
            Named<Vehicle>("Jeep").Hit(100, Vector3.zero, Vector3.forward);
            Named<Vehicle>("Convoy").Hit(19.5f, Vector3.zero, Vector3.forward);
            // Twenty seconds give the bunker's gun time to finish the weakened convoy. The last
            // branch waits 28 s, long enough for the truck to escape.
            EngineHost.RunSeconds(20);
        }
        else
            EngineHost.RunSeconds(28);
        EngineHost.Step();
        Assert.False(GameController.isGame);
        Assert.Equal(why, Result());
        Assert.False(TestGame.Find<GameRewardWindow>().Medal.activeSelf);
        Assert.Equal(0, PlayerInfo.Get(PlayerInfo.Param.MissionCompleteMedal));
        // A loss leaves the medal off, keeps the medal count at 0 and puts -1 in the first chest
        // slot.
        Assert.Equal(-1, StaticData.CurrentChests[0]);
    }

    [Fact]
    public void PausePlaysOnAndRetryRestartsTheLevel()
    {
        Level();
        Program.Press("WeaponController.ShotSpecial", None);
        EngineHost.RunSeconds(1);
        Program.Press("FightUI.PauseShow", None);
        // Pausing freezes time at once, without waiting for a frame.
        Assert.Equal(0, Time.timeScale);
        Program.Press("PauseWindow.Play", None);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(1, Time.timeScale);
        Assert.False(TestGame.Find<PauseWindow>().gameObject.activeSelf);
        Program.Press("FightUI.PauseShow", None);
        // Retry from the pause window restarts the level: the tower destroyed above stands again
        // and the game runs.
        Program.Press("PauseWindow.Retry", None);
        EngineHost.RunSeconds(0.5f);
        Assert.True(Named<Building>("Tower").isActive);
        Assert.True(GameController.isGame);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void RecoveryPaysOneGoldAndPutsTheTankBack()
    {
        Level();
        Transform tank = WorldController.PlayerMachine.transform;
        tank.position = new Vector3(5, 0, 5);
        Program.Press("TankRecover.Recover", None);
        // Recovery costs one premium money, 80 down to 79, and here puts the tank back at the
        // origin.
        Assert.Equal(79, PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));
        Assert.Equal(Vector3.zero, tank.position);

        // driven up the range, it goes back to a place it passed
        HubTests.Press("PersMoveField.OnPointerDown 200 200", "PersMoveField.OnDrag 200 300");
        EngineHost.RunSeconds(12);
        Program.Press("TankRecover.Recover", None);
        Assert.InRange(tank.position.z, 5, 40);
    }

    [Fact]
    public void BulletsSpareTheirOwnSideAndExplosionsFallOffWithDistance()
    {
        Level();
        Vehicle convoy = Named<Vehicle>("Convoy"), truck = Named<Vehicle>("Truck");
        Building bunker = Named<Building>("Bunker");
        // The bunker's machine gun and the jeep's shooting are switched off, so only the launched
        // rounds change health.
        bunker.GetComponent<MachineGunTower>().enabled = false;
        Named<Vehicle>("Jeep").GetComponent<ShootingVechicle>().enabled = false;
        EngineHost.RunSeconds(0.5f);
        float health = convoy.GetHealth();
        // Each round starts 10 m behind its target's center, flies to it and carries 5 damage. The
        // last argument is the round's faction.
        BulletController.Launch(BulletController.BulletsType.Bullet, convoy.center + new Vector3(0, 0, -10), convoy.center, 5, DestroybleObject.Faction.Friend);
        BulletController.Launch(BulletController.BulletsType.Bullet, bunker.center + new Vector3(0, 0, -10), bunker.center, 5, DestroybleObject.Faction.Enemy);
        EngineHost.RunSeconds(0.5f);
        // The Friend round leaves the convoy unchanged and the Enemy round leaves the bunker at
        // 60. An Enemy round at the convoy then costs it the full 5.
        Assert.Equal(health, convoy.GetHealth());
        Assert.Equal(60, bunker.GetHealth());
        BulletController.Launch(BulletController.BulletsType.Bullet, convoy.center + new Vector3(0, 0, -10), convoy.center, 5, DestroybleObject.Faction.Enemy);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(health - 5, convoy.GetHealth(), 3);

        // Explosions of radius 10 near the truck: the Enemy one 5 m away leaves it at 20, and the
        // Friend one takes it to 15. One 11 m away, outside the radius, changes nothing. The
        // 1000000 damage argument is far above the 5 lost.
        ExplosionController.MakeExplosion(truck.center + new Vector3(5, 0, 0), 1000000, 10, DestroybleObject.Faction.Enemy);
        Assert.Equal(20, truck.GetHealth());
        ExplosionController.MakeExplosion(truck.center + new Vector3(5, 0, 0), 1000000, 10, DestroybleObject.Faction.Friend);
        Assert.Equal(15, truck.GetHealth(), 3);
        ExplosionController.MakeExplosion(truck.center + new Vector3(11, 0, 0), 1000000, 10, DestroybleObject.Faction.Friend);
        Assert.Equal(15, truck.GetHealth(), 3);
    }

    [Fact]
    public void RewardsCarryTheMoneyBonusAndCountTheMoneyStatOnce()
    {
        Level(6);
        // _statCounter is a private static dictionary, read by reflection to see the money
        // statistic.
        var stats = (Dictionary<PlayerStatsCounter.StatType, float>)typeof(PlayerStatsCounter).GetField("_statCounter", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        float before = stats[PlayerStatsCounter.StatType.MoneyGain];
        float bonus = GameController.BonusManager.GetBonus(Bonus.BonusType.MoneyGain);
        Assert.True(bonus > 1);
        Program.Press("WeaponController.ShotSpecial", None);
        EngineHost.RunSeconds(1);
        // Money is 250 plus the tower's 50 scaled by the bonus, and the statistic grows by that
        // amount once. With a bonus of 1.2 that is 310 money and a gain of 60, where counting it
        // twice would show 120.
        Assert.Equal(250 + 50 * bonus, PlayerInfo.Get(PlayerInfo.Param.Money), 3);
        Assert.Equal(50 * bonus, stats[PlayerStatsCounter.StatType.MoneyGain] - before, 3);
    }

    [Fact]
    public void BordersKillReturnOrWarnWithATimerAndPickupsPay()
    {
        Level();
        TankController tank = (TankController)WorldController.PlayerMachine;
        // Moving onto the pickup at z 10 pays 25, from 250 to 275, and hides it.
        tank.transform.position = new Vector3(0, 0, 10);
        EngineHost.RunSeconds(0.1f);
        Assert.Equal(275, PlayerInfo.Get(PlayerInfo.Param.Money));
        Assert.False(Named<CollectableItem>("MoneyPickup").gameObject.activeSelf);

        // At z -40 a warning appears, and going back to the origin clears it without ending the
        // game.
        tank.transform.position = new Vector3(0, 0, -40);
        EngineHost.RunSeconds(1);
        Assert.Contains("leavingTheZone", Program.Show());
        tank.transform.position = Vector3.zero;
        EngineHost.RunSeconds(1);
        Assert.DoesNotContain("leavingTheZone", Program.Show());
        Assert.True(GameController.isGame);

        // At x -50 the tank is pushed back inside within 3 s.
        tank.transform.position = new Vector3(-50, 0, 0);
        EngineHost.RunSeconds(3);
        Assert.True(tank.transform.position.x > -50);

        // At z -80 the game is lost at once, with the YouDead reason.
        tank.transform.position = new Vector3(0, 0, -80);
        EngineHost.RunSeconds(0.1f);
        Assert.Equal("YouDead", Result());
    }

    [Fact]
    public void TheWarningCountsDownRealMinutesAndSeconds()
    {
        Level();
        WarningMessage warning = TestGame.Find<FightUI>().WarningMessage;
        // 90 s shows as 1:30. After 20.5 s, the 69.5 s left show as 1:09, so seconds are cut down,
        // not rounded; 59.5 giving 0:59 confirms it.
        warning.Show("leavingTheZone", 90, null);
        Assert.Equal("leavingTheZone\n1:30", warning.Message.text);
        EngineHost.RunSeconds(20.5f);
        Assert.Equal("leavingTheZone\n1:09", warning.Message.text);
        warning.Show("leavingTheZone", 59.5f, null);
        Assert.Equal("leavingTheZone\n0:59", warning.Message.text);
    }

    [Fact]
    public void AVehicleOnOneWaypointStartsThereAndAnAggressiveOneWithoutItsDriverStaysQuiet()
    {
        Level();
        Vehicle truck = null, chaser = null;
        Transform waypoint = Named<Vehicle>("Truck").Waypoints.waypoints[0];
        // Objects are made inside EngineHost.Build. The truck copy gets a waypoint container
        // holding only the original's first waypoint, and the chaser copy loses its
        // RCC_AICarController.
        EngineHost.Build(() =>
        {
            truck = UnityEngine.Object.Instantiate(Named<Vehicle>("Truck"));
            truck.Waypoints = new GameObject("OneWaypoint").AddComponent<RCC_AIWaypointsContainer>();
            truck.Waypoints.waypoints.Add(waypoint);
            chaser = UnityEngine.Object.Instantiate(Named<Vehicle>("Chaser"));
            UnityEngine.Object.DestroyImmediate(chaser.GetComponent<RCC_AICarController>());
            chaser.transform.position = new Vector3(-20, 0, -20);
        });
        // Debug.Log writes to Console.Error in this engine, so standard error is captured to catch
        // any logged exception. It is restored in finally, even when an assertion fails.
        TextWriter error = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        try
        {
            // Init is called by hand on the new copies, after which the one-waypoint truck stands
            // on that waypoint.
            truck.Init();
            chaser.Init();
            Assert.Equal(waypoint.position, truck.transform.position);
            // the chaser sees the player at the start, 28 m away
            EngineHost.RunSeconds(3);
            Assert.True(chaser.GetComponent<ShootingEnemy>().HasTarget());
        }
        finally
        {
            Console.SetError(error);
        }
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void EnemyGunsFireAtThePlayerAndTheAutoAimTakesTheTargetNearestTheView()
    {
        Level();
        MapActiveObject tower = Named<BuildingPart>("Part"), truck = Named<Vehicle>("Truck");
        var targets = new List<MapActiveObject> { Named<Building>("Bunker").GetComponentInChildren<BuildingPart>(), tower, truck };
        // ChooseTarget takes the candidates, view origin, view direction and range. Straight ahead
        // within 300 the tower wins, and within 30 nothing qualifies. A view turned toward (25, 0,
        // 45) picks the bunker's part.
        Assert.Equal(tower, AutoTargetController.ChooseTarget(targets, Vector3.zero, Vector3.forward, 300));
        Assert.Null(AutoTargetController.ChooseTarget(targets, Vector3.zero, Vector3.forward, 30));
        Assert.Equal(targets[0], AutoTargetController.ChooseTarget(targets, Vector3.zero, new Vector3(25, 0, 45), 300));
        // Looking down at the truck from 7 m above and 5 m behind yields no target.
        Assert.Null(AutoTargetController.ChooseTarget(new List<MapActiveObject> { truck }, truck.center + new Vector3(0, 7, -5), new Vector3(0, -0.4f, 1), 300));
        tower.Hit(1000, Vector3.zero, Vector3.zero);
        // Once destroyed, the tower is no longer chosen, and the bunker part is not taken straight
        // ahead either.
        Assert.Null(AutoTargetController.ChooseTarget(targets.Take(2).ToList(), Vector3.zero, Vector3.forward, 300));

        // Moved to (10, 0, 10) for 6 s, the player takes damage from the enemy guns.
        WorldController.PlayerMachine.transform.position = new Vector3(10, 0, 10);
        EngineHost.RunSeconds(6);
        Assert.True(WorldController.PlayerMachine.GetHealth() < 100);
    }
}
