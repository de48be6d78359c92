/*
 * Exercises the action-button weapons, the ram's collision handling and the duel reward window,
 * using Level and Named from BattleTests and the EngineHost clock. Most tests load a level, tap
 * the action button, let simulated time run, then check camera, power, health, field, marker or
 * reward state. The ram test builds its own ram and calls its private collision handler by
 * reflection. The duel test ends each round by setting the kill counts and nearly emptying the
 * timer.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static BattleTests;

/// <summary>Job 25's special weapons (the action button), job 30's ram rule and the reward window's duel grants.</summary>
public class WeaponsTests
{
    /// <summary>A tap on the action button.</summary>
    static void Action(float seconds)
    {
        ShotButton button = TestGame.Find<FightUI>().ActionButton;
        // Down and up are sent with no frames between them, so the press is a tap rather than a
        // hold; the given seconds then let the weapon's effect play out.
        button.OnPointerDown(new PointerEventData(null));
        button.OnPointerUp(new PointerEventData(null));
        EngineHost.RunSeconds(seconds);
    }

    [Fact]
    public void TheBinocularsZoomTheViewInAndOut()
    {
        Level(4);
        // The last argument is xUnit's decimal precision, so the field of view is compared to
        // three places: 60 at start, 19.8 after the first tap, back to 60 after the second.
        Assert.Equal(60, StaticController.Camera.fieldOfView, 3);
        Action(1.5f);
        Assert.Equal(19.8f, StaticController.Camera.fieldOfView, 3);
        Action(1.5f);
        Assert.Equal(60, StaticController.Camera.fieldOfView, 3);
    }

    [Fact]
    public void TheEmsSwitchesOffEnemiesInRangeForItsTime()
    {
        Level(11);
        Building bunker = Named<Building>("Bunker");
        // Four seconds after the tap only the bunker is powered off; the vehicles and the player's
        // tank keep power and the tank's health stays at 100.
        Action(4);
        Assert.True(bunker.PowerOff);
        Assert.False(Named<Vehicle>("Truck").PowerOff);
        Assert.False(Named<Vehicle>("Convoy").PowerOff);
        Assert.False(WorldController.PlayerMachine.PowerOff);
        Assert.Equal(100, WorldController.PlayerMachine.GetHealth());
        // By 5.5 seconds after the tap the bunker has its power back.
        EngineHost.RunSeconds(1.5f);
        Assert.False(bunker.PowerOff);
    }

    [Fact]
    public void TheForceFieldGrowsAroundTheTankStopsEnemyShotsFollowsItAndGoesAfterItsTime()
    {
        Level(20);
        Action(1.5f);
        // The field is found by searching every engine object, since the test holds no reference
        // to it.
        ForceField field = EngineHost.Objects.Select(o => o.GetComponent<ForceField>()).First(f => f != null);
        Assert.True(field.isActive);
        Assert.Equal(new Vector3(12, 12, 12), field.transform.localScale);
        MapActiveObject tank = WorldController.PlayerMachine;
        float health = tank.GetHealth();
        // An enemy-faction shot fired from 30 units along z at the tank's centre must leave its
        // health unchanged half a second later.
        BulletController.Launch(BulletController.BulletsType.Bullet, tank.center + new Vector3(0, 0, 30), tank.center, 5, DestroybleObject.Faction.Enemy);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(health, tank.GetHealth());
        WorldController.PlayerMachine.transform.position = new Vector3(5, 0, 5);
        // Two steps are enough for the field to follow the moved tank.
        EngineHost.Step(2);
        Assert.Equal(new Vector3(5, 0, 5), field.transform.position);
        EngineHost.RunSeconds(8);
        Assert.False(field.gameObject.activeSelf);

        // shown again before its time is up, it stays for the new time
        field.Show(tank.transform, 8, new Vector3(12, 12, 12));
        EngineHost.RunSeconds(5);
        // Calling Show at 5 seconds restarts the 8-second time, so at 10 seconds the field is
        // still active at full size.
        field.Show(tank.transform, 8, new Vector3(12, 12, 12));
        EngineHost.RunSeconds(5);
        Assert.True(field.isActive);
        Assert.Equal(new Vector3(12, 12, 12), field.transform.localScale);
    }

    [Fact]
    public void TheAirStrikeMarksTheTargetThenItsMissilesDestroyIt()
    {
        Level(26);
        Building tower = Named<Building>("Tower");
        UnityEngine.Random.InitState(3); // the salvo's spread is random and its blasts are too small to hurt: a seed that hits
        Action(1);
        // One second after the tap the tower is marked and down to 29.5 health; the missiles
        // destroy it within 7 more seconds, and money ends at 300.
        Assert.Equal(29.5f, tower.GetHealth());
        EngineHost.RunSeconds(7);
        Assert.False(tower.isActive);
        Assert.Equal(300, PlayerInfo.Get(PlayerInfo.Param.Money));
    }

    [Fact]
    public void TheRadarImpulseMarksEachTargetInItsColourForItsTime()
    {
        Level(22);
        Action(2);
        // Only active impulses are kept; colour takes the impulse nearest a target's centre and
        // sets alpha to 1, so only the hue is compared.
        var impulses = EngineHost.Objects.Select(o => o.GetComponent<RadarImpulse>()).Where(r => r != null && r.isActive).ToList();
        Func<string, Color> colour = name =>
        {
            Vector3 center = Named<MapActiveObject>(name).center;
            Color c = impulses.OrderBy(r => (r.transform.position - center).magnitude).First().MeshRenderer.material.GetColor("_Color");
            return new Color(c.r, c.g, c.b, 1);
        };
        // Tower and Truck are marked red, Convoy green and Bunker yellow.
        Assert.Equal(4, impulses.Count);
        Assert.Equal(Color.red, colour("Tower"));
        Assert.Equal(Color.red, colour("Truck"));
        Assert.Equal(Color.green, colour("Convoy"));
        Assert.Equal(new Color(1, 1, 0, 1), colour("Bunker"));

        // a destroyed target's mark shrinks away, the others stay
        Vehicle truck = Named<Vehicle>("Truck");
        // The truck's mark is chosen before the hit, while the truck's centre still identifies it.
        RadarImpulse truckImpulse = impulses.OrderBy(r => (r.transform.position - truck.center).magnitude).First();
        truck.Hit(100, Vector3.zero, Vector3.forward);
        EngineHost.RunSeconds(1.5f);
        Assert.False(truckImpulse.isActive);
        Assert.Equal(3, impulses.Count(r => r.isActive));
        // Six seconds later the remaining marks have ended too.
        EngineHost.RunSeconds(6);
        Assert.DoesNotContain(impulses, r => r.isActive);
    }

    /// <summary>The stand-in raises no OnCollisionEnter: the handler is called as the engine would call it.</summary>
    [Fact]
    public void TheRamHurtsWhatHasNoRigidbodyByTheImpulseAndBouncesOffWhatItDestroys()
    {
        Level(1);
        var ram = new GameObject("Ram");
        ram.transform.parent = WorldController.PlayerMachine.transform;
        Rigidbody body = ram.AddComponent<Rigidbody>();
        ram.AddComponent<FixedJoint>();
        TaranControl taran = ram.AddComponent<TaranControl>();
        // Adding TaranControl links the joint to the player's rigidbody, and the test checks that
        // link.
        Assert.Equal(WorldController.PlayerMachine.rigidbody, ram.GetComponent<FixedJoint>().connectedBody);
        MethodInfo enter = typeof(TaranControl).GetMethod("OnCollisionEnter", BindingFlags.NonPublic | BindingFlags.Instance);
        // Each hit builds a Collision whose impulse points along -z with the given size and has a
        // single contact at the target's position.
        Action<GameObject, float> hit = (go, impulse) => enter.Invoke(taran, new object[] { new Collision { gameObject = go, collider = go.GetComponent<Collider>(),
            impulse = new Vector3(0, 0, -impulse), contacts = new[] { new ContactPoint { point = go.transform.position } } } });

        Vehicle truck = Named<Vehicle>("Truck");
        hit(truck.gameObject, 640000);
        // An impulse of 640000 leaves the truck at 20 health.
        Assert.Equal(20, truck.GetHealth());
        Building tower = Named<Building>("Tower");
        hit(Named<BuildingPart>("Part").gameObject, 64000);
        Assert.Equal(20, tower.GetHealth(), 3);
        // A hit that does not destroy the tower leaves the ram's velocity at zero.
        Assert.Equal(Vector3.zero, body.velocity);
        hit(Named<BuildingPart>("Part").gameObject, 128000);
        Assert.False(tower.isActive);
        // When the tower is destroyed the ram bounces along +z at 102400, which is 0.8 of the
        // 128000 impulse.
        Assert.Equal(new Vector3(0, 0, 102400), body.velocity);
    }

    [Fact]
    public void AWonDuelGivesAMedalAndTheDuelChestADrawExperienceOnlyALossNothing()
    {
        TestGame.Boot(("SolbetiaTutorial", 7));
        StaticData.CurrentMission = 10;
        EngineHost.LoadScene("DuelArena");
        EngineHost.RunSeconds(2);
        DuelCounter counter = TestGame.Find<DuelCounter>();
        // The experience bonus is read first so the expected experience can be scaled by it.
        float bonus = GameController.BonusManager.GetBonus(Bonus.BonusType.ExperienceGain);
        Action<int, int> end = (kills, deaths) =>
        {
            counter.RightTeamKills = kills;
            counter.LeftTeamKills = deaths;
            // Setting the private timer just above zero makes the next two steps end the duel with
            // the given counts.
            EngineHost.SetField(counter, "_timer", 0.01f);
            EngineHost.Step(2);
            Assert.False(GameController.isGame);
            Assert.Equal(0, Time.timeScale);
        };

        end(1, 0);
        Assert.Equal("DUELWON", TestGame.Find<GameRewardWindow>().HeadText.text);
        Assert.True(TestGame.Find<GameRewardWindow>().Medal.activeSelf);
        Assert.Equal(1, PlayerInfo.Get(PlayerInfo.Param.MissionCompleteMedal));
        // The win puts chest 11 in the first of four slots, ready 7200 seconds later, and grants
        // 250 experience times the bonus.
        Assert.Equal(new[] { 11, -1, -1, -1 }, StaticData.CurrentChests);
        Assert.Equal(7200, (StaticData.CurrentChestsReadyTime[0] - SynchronizedTime.Time).TotalSeconds, 0);
        Assert.Equal(250 * bonus, PlayerInfo.Get(PlayerInfo.Param.Experience), 3);

        Program.Press("GameRewardWindow.Retry", None);
        EngineHost.RunSeconds(1);
        Assert.True(GameController.isGame);
        end(0, 0);
        Assert.Equal("DUELDRAW", TestGame.Find<GameRewardWindow>().HeadText.text);
        Assert.False(TestGame.Find<GameRewardWindow>().Medal.activeSelf);
        // The draw adds 100 times the bonus, bringing the total to 350, and shows no medal.
        Assert.Equal(350 * bonus, PlayerInfo.Get(PlayerInfo.Param.Experience), 3);

        Program.Press("GameRewardWindow.Retry", None);
        EngineHost.RunSeconds(1);
        end(0, 1);
        Assert.Equal("DUELLOSE", TestGame.Find<GameRewardWindow>().HeadText.text);
        // The loss adds no experience and leaves the medal count and chests unchanged.
        Assert.Equal(350 * bonus, PlayerInfo.Get(PlayerInfo.Param.Experience), 3);
        Assert.Equal(1, PlayerInfo.Get(PlayerInfo.Param.MissionCompleteMedal));
        Assert.Equal(new[] { 11, -1, -1, -1 }, StaticData.CurrentChests);

        Program.Press("GameRewardWindow.Home", None);
        // Home returns to the Solbetia scene.
        TestGame.WaitForScene("Solbetia");
    }
}
