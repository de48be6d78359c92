using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Target = WorldMissionController.MissionTarget;

/// <summary>
/// The training ground "TutorPolygon" and the duel level "DuelArena", both on BuildLevel's frame. Until the
/// training ground is done its level holds PolygonTutorial: the first target tank at (0,0,40), two more at z 50, the
/// waypoints at z 80 and 120, the last target at (0,0,160). Done, the same level is mission 0 (the full level
/// of LevelScenes) with Level0Tutorial. The arena (start at z 200, away from the borders behind
/// the origin) holds one TankDuelist (DuelistsInit copies it; it aims from above its turret), the four respawn points
/// DuelRespController reads, navigation points every 50 m over x -150..150, z 200..450, and Return borders 50 m
/// outside them that send a tank back to the start.
/// </summary>
public static partial class Scenes
{
    static void RegisterTutorials()
    {
        EngineHost.RegisterScene("TutorPolygon", BuildPolygon);
        EngineHost.RegisterScene("DuelArena", BuildDuelArena);
    }

    static void BuildPolygon()
    {
        if (PlayerPrefs.GetInt("PolygonTutorial", 0) != 0)
        {
            BuildLevel("TutorPolygon");
            Add<Level0Tutorial>("Level0Tutorial").TutorialName = "Level0Tutorial";
            return;
        }
        WorldController world = BuildLevel("TutorPolygon", false);
        PolygonTutorial tutorial = Add<PolygonTutorial>("PolygonTutorial");
        Transform ui = tutorial.transform;
        tutorial.TutorialName = "PolygonTutorial";
        tutorial.WorldController = world;
        tutorial.WorldMissionController = world.GetComponent<WorldMissionController>();
        tutorial.TargetMessage = Add<TutorialMessage>("TargetMessage", ui);
        tutorial.SlideMessage = Add<TutorialMessage>("SlideMessage", ui);
        tutorial.TutorialMessage = Add<TutorialMessage>("TutorialMessage", ui);
        tutorial.CompleteMessage = Add<TutorialMessage>("CompleteMessage", ui);
        tutorial.RadarMessage = Add<TutorialMessage>("RadarMessage", ui);
        tutorial.GraphicsOptimize = Add<TutorialGraphicsOptimize>("GraphicsOptimize", ui);
        tutorial.TargetArrow = Enumerable.Range(1, 4).Select(i => Add<PolygonTutorialTargetArrow>("TargetArrow" + i, ui)).ToArray();
        tutorial.FirstTarget = Targets(world, "Polygon_target", new Vector3(0, 0, 40));
        tutorial.SecondaryTarget = Targets(world, "Polygon_targets", new Vector3(-15, 0, 50), new Vector3(15, 0, 50));
        tutorial.ThirdTarget = Targets(world, "Polygon_target", new Vector3(0, 0, 160));
        tutorial.WayColliders = new GameObject("WayColliders");
        tutorial.FirstWaypoint = Waypoint("FirstWaypoint", new Vector3(0, 0, 80), out tutorial.FirstWaypointTarget);
        tutorial.SecondWaypoint = Waypoint("SecondWaypoint", new Vector3(0, 0, 120), out tutorial.SecondWaypointTarget);
    }

    static Target Targets(WorldController world, string description, params Vector3[] positions)
    {
        return new Target
        {
            Description = description,
            TargetAction = Target.ActionType.Destroy,
            Target = positions.Select(p => (MapActiveObject)MakeVehicle(world, "Target", p, DestroybleObject.Faction.Enemy)).ToArray(),
            Rewards = new Price[0]
        };
    }

    /// <summary>The radar impulse that marks a waypoint, and the target the radar shows there.</summary>
    static RadarImpulse Waypoint(string name, Vector3 position, out Target target)
    {
        RadarImpulse impulse = Node(name, null, position, 0).AddComponent<RadarImpulse>();
        impulse.MeshRenderer = Node("Impulse", impulse.transform, position, 0).AddComponent<MeshRenderer>();
        impulse.MeshRenderer.sharedMaterial = new Material { name = "radar_impulse" };
        MapActiveObject mark = Node(name + "Mark", null, position, 0).AddComponent<MapActiveObject>();
        mark.Name = name;
        mark.gameObject.SetActive(false);
        target = new Target { Description = "Polygon_waypoint", TargetAction = Target.ActionType.Destroy, Target = new[] { mark }, Rewards = new Price[0] };
        return impulse;
    }

    static void BuildDuelArena()
    {
        WorldController world = BuildLevel("DuelArena", false);
        world.StartPosition.position = new Vector3(0, 0, 200);
        var points = new[] { new Vector3(0, 0, 350), new Vector3(120, 0, 300), new Vector3(-120, 0, 300), new Vector3(0, 0, 450) };
        DuelRespController resp = world.gameObject.AddComponent<DuelRespController>();
        resp.RespPoints = new GameObject("RespPoints").AddComponent<RCC_AIWaypointsContainer>();
        foreach (Vector3 point in points)
            resp.RespPoints.waypoints.Add(Node("RespPoint", resp.RespPoints.transform, point, 0).transform);
        EnemyRespPoint navigation = Add<EnemyRespPoint>("NavigationPoints");
        navigation.Points = (from x in Enumerable.Range(-3, 7) from z in Enumerable.Range(4, 6) select new Vector3(x * 50, 0, z * 50)).ToList();
        Transform center = Node("ArenaCenter", null, new Vector3(0, 0, 300), 0).transform;
        Border(WorldBorder.BorderType.Return, new Vector3(0, 2, 160), new Vector3(420, 10, 20), world.StartPosition);
        Border(WorldBorder.BorderType.Return, new Vector3(0, 2, 490), new Vector3(420, 10, 20), world.StartPosition);
        Border(WorldBorder.BorderType.Return, new Vector3(-200, 2, 325), new Vector3(20, 10, 350), world.StartPosition);
        Border(WorldBorder.BorderType.Return, new Vector3(200, 2, 325), new Vector3(20, 10, 350), world.StartPosition);

        var tank = (GameObject)Object.Instantiate(Resources.Load("Prefab/Game/T_90"), world.VehiclesParent);
        tank.name = "Duelist";
        tank.layer = Constants.ENEMY_LAYER;
        tank.transform.position = points[0];
        TankController controller = tank.GetComponent<TankController>();
        controller.Type = DestroybleObject.ObjectType.Player;
        controller.MyFaction = DestroybleObject.Faction.Enemy;
        TankDuelist duelist = tank.AddComponent<TankDuelist>();
        duelist.TargettingTransform = duelist.FrontRaycast = Node("TargettingTransform", tank.transform, points[0] + new Vector3(0, 2.5f, 0), 0).transform;
        duelist.SkinsList = new List<CardName> { new CardName { ID = 8 }, new CardName { ID = 12 }, new CardName { ID = 16 }, new CardName { ID = 23 } };
        StaticNavigation staticNavigation = tank.AddComponent<StaticNavigation>();
        staticNavigation.RoundBig = staticNavigation.RoundSmall = staticNavigation.OtherPoints = navigation;
        staticNavigation.Center = center;
    }
}
