/*
 * Registers one battle scene per campaign mission and builds the same level for all of them.
 * BuildLevel first makes the frame every caller needs: controllers with empty target lists,
 * ground, parents, trees, pickups and borders. It returns early when missionTargets is false;
 * otherwise it adds the buildings, vehicles, the mission's targets and its trigger. Small helpers
 * place each object and attach colliders, prices and center points, and the tutorial scenes reuse
 * BuildLevel and several of these helpers.
 */
using System;
using UnityEngine;
using Faction = DestroybleObject.Faction;
using Target = WorldMissionController.MissionTarget;

/// <summary>
/// The battle levels: each campaign mission's LevelName gets the same small level. The player starts at the
/// origin facing +z; ahead stand the target Tower (0,0,40) and the enemy Bunker (25,0,45, secondary target; on
/// it a turret at the player and a machine gun at the Convoy); the enemy Truck drives from x -100 to 150 along
/// z 80 into its escape zone; the friendly Convoy (the VIP) waits at (-30,0,0); the enemy Chaser (40,0,-10)
/// drives at the player within 60 m; the enemy Jeep (-40,0,60) fires at the Convoy; a money pickup lies at z 10,
/// a health one at z -10; behind the start the Leave border (z -55..-25) and the Death border (z &lt; -55), at the
/// left the Return border (x -75..-45).
/// </summary>
public static partial class Scenes
{
    static void RegisterLevels()
    {
        // MissionData.Init has to run before Missions is read.
        MissionData.Init();
        foreach (Mission mission in MissionData.Missions)
        {
            // Each iteration's level is its own local, so every registered lambda builds under its
            // own mission's name.
            string level = mission.LevelName;
            // Only Company missions get a scene. "TutorPolygon" is skipped because TutorialScenes
            // registers its own builder under that name.
            if (mission.Type == Mission.MissionType.Company && level != "TutorPolygon")
                EngineHost.RegisterScene(level, () => BuildLevel(level));
        }
    }

    /// <summary>
    /// Builds a level's root objects and returns its WorldController. Without missionTargets only the frame is
    /// built (ground, start, parents, trees, pickups, borders; no buildings, vehicles or mission targets), for the
    /// training ground and the duels to add their own.
    /// </summary>
    public static WorldController BuildLevel(string scene, bool missionTargets = true)
    {
        WorldController world = Add<WorldController>(scene);
        WorldMissionController mission = world.gameObject.AddComponent<WorldMissionController>();
        world.gameObject.AddComponent<GameController>();
        // Targets, secondary targets and triggers start as empty arrays, so a frame-only level
        // still has non-null lists.
        mission.Targets = new Target[0];
        mission.SecondaryTargets = new Target[0];
        mission.MissionTriggers = new WorldMissionController.MissionTriggerEvent[0];

        // StartPosition is a bare object at the origin. The Return border sends tanks back to it,
        // and the duel arena moves it.
        world.StartPosition = new GameObject("StartPosition").transform;
        // The ground node sits at y -0.5 with a 1000×1×1000 box, so its top face is at y 0 and it
        // spans x and z from -500 to 500.
        world.GroundCollider = Box(Node("Ground", null, new Vector3(0, -0.5f, 0), 0), Vector3.zero, new Vector3(1000, 1, 1000), false);
        world.TreeParent = new GameObject("Trees").transform;
        world.BuildingsParent = new GameObject("Buildings").transform;
        world.VehiclesParent = new GameObject("Vehicles").transform;
        world.CollectableItems = new GameObject("CollectableItems").transform;

        foreach (float x in new[] { -10f, 12f })
        {
            // The trees stand at x -10 and 12 on z 28. Each one's 1×4×1 box, centered 2 up,
            // reaches from the ground to height 4.
            Tree tree = Node("Tree", world.TreeParent, new Vector3(x, 0, 28), Constants.TREE_LAYER).AddComponent<Tree>();
            Box(tree.gameObject, new Vector3(0, 2, 0), new Vector3(1, 4, 1), false);
            tree.Type = DestroybleObject.ObjectType.Tree;
            tree.ExplosionType = ExplosionController.ExplosionType.Tree;
        }
        Pickup(world, CollectableItem.CollectableType.Money, 25, new Vector3(0, 0, 10));
        Pickup(world, CollectableItem.CollectableType.Health, 30, new Vector3(0, 0, -10));
        // Each border object sits at the origin, so the center given here places its box. Leave
        // covers z -55..-25, Death covers z -105..-55, and Return covers x -75..-45 and z -20..30;
        // only Return gets a target to send the tank to.
        Border(WorldBorder.BorderType.Leave, new Vector3(0, 2, -40), new Vector3(200, 10, 30), null);
        Border(WorldBorder.BorderType.Death, new Vector3(0, 2, -80), new Vector3(200, 10, 50), null);
        Border(WorldBorder.BorderType.Return, new Vector3(-60, 2, 5), new Vector3(30, 10, 50), world.StartPosition);
        // Frame-only callers stop here, keeping the empty target arrays set above.
        if (!missionTargets)
            return world;

        // The Tower has 30 health and rewards 50 money and 20 experience; the Bunker has 60 health
        // and rewards 20 money.
        Building tower = MakeBuilding(world, "Tower", new Vector3(0, 0, 40), 30, Price(PlayerInfo.Param.Money, 50), Price(PlayerInfo.Param.Experience, 20));
        Building bunker = MakeBuilding(world, "Bunker", new Vector3(25, 0, 45), 60, Price(PlayerInfo.Param.Money, 20));
        // The pivot sits 5 m above the bunker, at (25, 5, 45), and the turret's GunPosition is
        // made at that same point under it.
        Transform pivot = Node("GunPivot", bunker.transform, bunker.transform.position + new Vector3(0, 5, 0), 0).transform;
        ShootingEnemy turret = bunker.gameObject.AddComponent<ShootingEnemy>();
        turret.AttackRadius = 60;
        turret.GunRotate = new[] { pivot };
        turret.GunPosition = Node("GunPosition", pivot, pivot.position, 0).transform;
        MachineGunTower gun = bunker.gameObject.AddComponent<MachineGunTower>();
        // The machine gun shares the turret's gun position. Its target list is set to the convoy
        // once the convoy exists.
        gun.gunPosition = turret.GunPosition;

        var waypoints = new GameObject("TruckWaypoints").AddComponent<RCC_AIWaypointsContainer>();
        waypoints.waypoints.Add(Node("Waypoint1", waypoints.transform, new Vector3(-100, 0, 80), 0).transform);
        waypoints.waypoints.Add(Node("Waypoint2", waypoints.transform, new Vector3(150, 0, 80), 0).transform);
        // The truck starts on the first waypoint, (-100, 0, 80), and runs one way toward the
        // second, (150, 0, 80), where the escape zone lies.
        Vehicle truck = MakeVehicle(world, "Truck", new Vector3(-100, 0, 80), Faction.Enemy, Price(PlayerInfo.Param.Money, 40));
        truck.gameObject.AddComponent<RCC_AICarController>();
        truck.Waypoints = waypoints;
        truck.Direction = Vehicle.RunDirection.OneWay;
        // No reward is passed, so the convoy's Reward is an empty params array.
        Vehicle convoy = MakeVehicle(world, "Convoy", new Vector3(-30, 0, 0), Faction.Friend);
        gun.targets = new MapActiveObject[] { convoy };
        Vehicle chaser = MakeVehicle(world, "Chaser", new Vector3(40, 0, -10), Faction.Enemy);
        chaser.gameObject.AddComponent<RCC_AICarController>();
        chaser.Behavior = Vehicle.AgroBehavior.Agressive;
        ShootingEnemy sight = chaser.gameObject.AddComponent<ShootingEnemy>();
        sight.AttackRadius = 60;
        sight.OnlyTargetCheck = true;
        ShootingVechicle jeep = MakeVehicle(world, "Jeep", new Vector3(-40, 0, 60), Faction.Enemy).gameObject.AddComponent<ShootingVechicle>();
        // The jeep both turns and fires from a single point 3 m above it.
        jeep.gunRotatePoint = jeep.gunPosition = Node("Gun", jeep.transform, jeep.transform.position + new Vector3(0, 3, 0), 0).transform;
        jeep.targets = new MapActiveObject[] { convoy };
        // The escape trigger is a 10×4×10 box on the mission layer, centered 2 up, covering x
        // 145..155 and z 75..85 around the truck's last waypoint.
        Collider escape = Box(Node("EscapeZone", null, new Vector3(150, 0, 80), Constants.MISSION_LAYER), new Vector3(0, 2, 0), new Vector3(10, 4, 10), true);

        // The truck is both a primary destroy target and the subject of the DestroyBeforeEnter
        // trigger with the escape zone. The first target pays 100 money, and saving the convoy
        // pays nothing.
        mission.Targets = new[]
        {
            new Target { Description = "DestroyTargets", TargetAction = Target.ActionType.Destroy, Target = new MapActiveObject[] { tower, truck }, Rewards = new[] { Price(PlayerInfo.Param.Money, 100) } },
            new Target { Description = "SaveConvoy", TargetAction = Target.ActionType.Save, Target = new MapActiveObject[] { convoy }, Rewards = new Price[0] }
        };
        mission.SecondaryTargets = new[]
        {
            new Target { Description = "DestroyBunker", TargetAction = Target.ActionType.Destroy, Target = new MapActiveObject[] { bunker }, Rewards = new[] { Price(PlayerInfo.Param.Experience, 30) } }
        };
        mission.MissionTriggers = new[]
        {
            new WorldMissionController.MissionTriggerEvent { Type = WorldMissionController.MissionTriggerEvent.TriggerType.DestroyBeforeEnter, Target = truck, Trigger = escape }
        };
        return world;
    }

    /// <summary>
    /// The parent is set before the position, so the position is in world space. A child made at
    /// bunker.position + (0, 5, 0) ends up 5 m above the bunker whatever its parent.
    /// </summary>
    static GameObject Node(string name, Transform parent, Vector3 position, int layer)
    {
        var go = new GameObject(name);
        go.layer = layer;
        if (parent != null)
            go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// The center and size are in the object's local space.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static Price Price(PlayerInfo.Param type, float value)
    {
        return new Price { Type = type, Value = value };
    }

    /// <summary>
    /// Adds a child "Center" at the given height above the target's position and stores it as
    /// CenterTransform: 2 m up for buildings, 1 m for vehicles.
    /// </summary>
    static void Center(MapActiveObject target, float height)
    {
        target.CenterTransform = Node("Center", target.transform, target.transform.position + new Vector3(0, height, 0), 0).transform;
    }

    /// <summary>An enemy building of one part (its NormalObject holds the collider) with the given health and reward.</summary>
    static Building MakeBuilding(WorldController world, string name, Vector3 position, float health, params Price[] reward)
    {
        Building building = Node(name, world.BuildingsParent, position, Constants.ENEMY_LAYER).AddComponent<Building>();
        building.Name = name;
        building.Type = DestroybleObject.ObjectType.Building;
        building.MyFaction = Faction.Enemy;
        building.MaxHealth = health;
        building.Reward = reward;
        Center(building, 2);
        // The building, its part and the part's NormalObject all share one position. Only
        // NormalObject carries a collider, a 6×4×6 box from the ground to height 4, together with
        // a DestroyblePart.
        BuildingPart part = Node("Part", building.transform, position, Constants.ENEMY_LAYER).AddComponent<BuildingPart>();
        part.MyFaction = Faction.Enemy;
        part.NormalObject = Node("NormalObject", part.transform, position, Constants.ENEMY_LAYER);
        Box(part.NormalObject, new Vector3(0, 2, 0), new Vector3(6, 4, 6), false);
        part.NormalObject.AddComponent<DestroyblePart>();
        Center(part, 2);
        return building;
    }

    static Vehicle MakeVehicle(WorldController world, string name, Vector3 position, Faction faction, params Price[] reward)
    {
        // Every vehicle goes on the enemy layer, friend or foe, with a 5000 mass rigidbody and a
        // 2.5×2×5 box centered 1 up.
        GameObject go = Node(name, world.VehiclesParent, position, Constants.ENEMY_LAYER);
        go.AddComponent<Rigidbody>().mass = 5000;
        Box(go, new Vector3(0, 1, 0), new Vector3(2.5f, 2, 5), false);
        Vehicle vehicle = go.AddComponent<Vehicle>();
        vehicle.Name = name;
        vehicle.Type = DestroybleObject.ObjectType.Vechicle;
        vehicle.MyFaction = faction;
        // Every vehicle gets 20 health, and its wheel arrays are empty rather than null.
        vehicle.MaxHealth = 20;
        vehicle.Reward = reward;
        vehicle.DestroyExplosion = ExplosionController.ExplosionType.Vechicle;
        vehicle.FrontWheels = new WheelCollider[0];
        vehicle.RearWheels = new WheelCollider[0];
        vehicle.AdditionWheels = new Vehicle.AdditionSteerWheels[0];
        Center(vehicle, 1);
        return vehicle;
    }

    static void Pickup(WorldController world, CollectableItem.CollectableType type, float value, Vector3 position)
    {
        // The name comes from the enum, for example "MoneyPickup", and a 1 m trigger cube sits
        // centered half a metre up.
        CollectableItem item = Node(type + "Pickup", world.CollectableItems, position, 17).AddComponent<CollectableItem>();
        Box(item.gameObject, new Vector3(0, 0.5f, 0), Vector3.one, true);
        item.Type = type;
        item.Value = value;
    }

    static void Border(WorldBorder.BorderType type, Vector3 center, Vector3 size, Transform returnTarget)
    {
        // The border object stays at the origin, so center acts as the box's world position. The
        // name is the type plus "Border", for example "LeaveBorder".
        WorldBorder border = Node(type + "Border", null, Vector3.zero, 18).AddComponent<WorldBorder>();
        Box(border.gameObject, center, size, true);
        border.Type = type;
        border.ReturnTarget = returnTarget;
    }
}
