/*
 * Sets up a battle scene and holds its shared state in static lists. Awake pauses scaled time and
 * finds or creates the player tank, the tank camera, the GameController and the FightUI. It
 * collects trees, buildings, vehicles and duelists under their parents, including inactive ones,
 * and for duel missions it clones and equips duelists. StartLevel must come after Awake: it
 * initialises world objects, builds the player and enemy target lists, starts the bullet and
 * explosion systems and places the player. FillTargets sorts objects by faction into those lists
 * and can run again to rebuild them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dordevel;

public class WorldController : MonoBehaviour
{
    public Transform TreeParent;
    public Transform BuildingsParent;
    public Transform VehiclesParent;
    public Transform CollectableItems;

    public Transform StartPosition;

    public Collider GroundCollider;

    /// <summary>
    /// These statics are shared by all code, and each Awake replaces them with this scene's
    /// objects.
    /// </summary>
    public static List<Tree> TreeList;
    public static List<Building> BuildingsList;
    public static List<BuildingPart> BuildingsPartsList;
    public static List<Vehicle> VehiclesList;
    public static List<TankDuelist> TankDuelistList;

    public static List<MapActiveObject> TankDuelistMapActiveList;
    public static List<MapActiveObject> PlayerTargets;
    public static List<MapActiveObject> EnemyTargets;

    public static MapActiveObject PlayerMachine;
    public static Collider Ground;

    [HideInInspector]
    public BulletController BulletController;
    [HideInInspector]
    public ExplosionController ExplosionController;
    [HideInInspector]
    public CollectableItemsController CollectableItemsController;

    [HideInInspector]
    public static FightUI FightUi;
    [HideInInspector] public MachineCameraPoint CameraTransform;
    
    [HideInInspector] public GameController GameController;

    private TutorialController _tutorial;
    
    private void Awake()
    {
        Resources.UnloadUnusedAssets();

        StaticData.Init();

        // Freezes scaled time as the scene loads, before the level is started.
        Time.timeScale = 0;

        CameraTransform = FindObjectOfType<MachineCameraPoint>();

        _tutorial = FindObjectOfType<TutorialController>();
        if (_tutorial != null)
        {
            _tutorial.Init();
        }

        Ground = GroundCollider;

        TankController[] tanks = FindObjectsOfType<TankController>();
        foreach (TankController tank in tanks)
        {
            // Takes the first tank marked CurrentPlayer. If none is found, a T_90 prefab is loaded
            // and spawned.
            if (tank.Type == DestroybleObject.ObjectType.CurrentPlayer)
            {
                PlayerMachine = tank;
                break;
            }
        }

        if (PlayerMachine == null)
        {
            PlayerMachine = (Instantiate(Resources.Load("Prefab/Game/T_90")) as GameObject).GetComponent<TankController>();
        }

        // A camera that is not of the Tank type is destroyed and replaced by the TankCamera
        // prefab.
        if (CameraTransform != null && CameraTransform.Type != MachineCameraPoint.CameraType.Tank)
        {
            Destroy(CameraTransform.gameObject);
            CameraTransform = null;
        }
        
        if (CameraTransform == null)
        {
            CameraTransform =
                (Instantiate(Resources.Load("Prefab/Game/TankCamera")) as GameObject).GetComponent<MachineCameraPoint>();
        }

        // While PolygonTutorial is active, the colour grading of mission 7 is used instead of the
        // current mission's.
        StaticController.PlaceCamera(CameraTransform.CameraPosition, MissionData.Missions[!PolygonTutorial.isActive ? StaticData.CurrentMission : 7].ColorCorrect);

        PlayerMachine.isTarget = true;

        GameController = FindObjectOfType<GameController>();
        if (GameController == null)
        {
            GameController = gameObject.AddComponent<GameController>();
        }

        GameController.Init(this);

        BulletController = StaticController.BulletController;
        ExplosionController = StaticController.ExplosionController;

        CollectableItemsController = StaticController.CollectableItemsController;

        FightUi = FindObjectOfType<FightUI>();
        if (FightUi == null)
        {
            FightUi = (Instantiate(Resources.Load("Prefab/Game/FightUI"), null) as GameObject).GetComponentInChildren<FightUI>();
        }
        
        // The true argument also gathers inactive children, so hidden objects are initialised and
        // targeted as well.
        TreeList = TreeParent.GetComponentsInChildren<Tree>(true).ToList();
        BuildingsList = BuildingsParent.GetComponentsInChildren<Building>(true).ToList();
        BuildingsPartsList = BuildingsParent.GetComponentsInChildren<BuildingPart>(true).ToList();
        VehiclesList = VehiclesParent.GetComponentsInChildren<Vehicle>(true).ToList();
        TankDuelistList = VehiclesParent.GetComponentsInChildren<TankDuelist>(true).ToList();

        #region Расстановка дуэлянтов

        // Duelists are cloned before the MapActiveObject list is built below, so clones are
        // included in it.
        if (MissionData.Missions[StaticData.CurrentMission].Type == Mission.MissionType.Duel)
        {
            DuelistsInit();
        }

        #endregion

        
        TankDuelistMapActiveList = new List<MapActiveObject>();
        for (int i = 0; i < TankDuelistList.Count; i++)
        {
            TankDuelistMapActiveList.Add(TankDuelistList[i].MapActiveObject);
        }

        // Both target lists start empty; FillTargets fills them in StartLevel.
        PlayerTargets = new List<MapActiveObject>();
        EnemyTargets = new List<MapActiveObject>();
    }

    public void StartLevel()
    {
        for (int i = 0; i < BuildingsList.Count; i++)
        {
            BuildingsList[i].Init();
        }
        for (int i = 0; i < VehiclesList.Count; i++)
        {
            VehiclesList[i].Init();
        }
        for (int i = 0; i < TreeList.Count; i++)
        {
            TreeList[i].Init();
        }


        FillTargets();

        // ExplosionController is initialised before BulletController, which is handed it.
        ExplosionController.Init();
        BulletController.Init(ExplosionController);
        CollectableItemsController.Init(CollectableItems);

        FightUi.Init(this, CameraTransform.transform);

        PlayerMachine.transform.position = StartPosition.position;
        PlayerMachine.transform.eulerAngles = StartPosition.eulerAngles;

        CameraTransform.transform.forward = PlayerMachine.transform.forward;

        if (TankDuelistList.Count > 0)
        {
            DuelRespController respController = GetComponent<DuelRespController>();

            // In duels, each duelist is spawned through the DuelRespController on this same
            // GameObject, with 0 as the second argument.
            for (int i = 0; i < TankDuelistMapActiveList.Count; i++)
            {
                respController.Resp(TankDuelistMapActiveList[i], 0);
            }
        }

        if (_tutorial != null)
        {
            if (_tutorial.Active)
            {
                _tutorial.StartTutorial();
            }
        }
    }

    /// <summary>
    /// Rebuilds both lists from scratch. The player is always the first enemy target. Enemy-faction
    /// objects become player targets and Friend-faction objects become enemy targets; other
    /// factions are left out. Building parts are only checked when at least one Building exists.
    /// </summary>
    public void FillTargets()
    {
        PlayerTargets.Clear();
        EnemyTargets.Clear();

        EnemyTargets.Add(PlayerMachine);

        if (BuildingsList.Count > 0)
        {
            for (int i = 0; i < BuildingsPartsList.Count; i++)
            {
                if (BuildingsPartsList[i].faction == DestroybleObject.Faction.Enemy)
                {
                    PlayerTargets.Add(BuildingsPartsList[i]);
                }

                if (BuildingsPartsList[i].faction == DestroybleObject.Faction.Friend)
                {
                    EnemyTargets.Add(BuildingsPartsList[i]);
                }
            }
        }
        if (VehiclesList.Count > 0)
        {
            for (int i = 0; i < VehiclesList.Count; i++)
            {
                if (VehiclesList[i].faction == DestroybleObject.Faction.Enemy)
                {
                    PlayerTargets.Add(VehiclesList[i]);
                }

                if (VehiclesList[i].faction == DestroybleObject.Faction.Friend)
                {
                    EnemyTargets.Add(VehiclesList[i]);
                }
            }
        }
        if (TankDuelistList.Count > 0)
        {
            for (int i = 0; i < TankDuelistList.Count; i++)
            {
                if (TankDuelistList[i].MapActiveObject.faction == DestroybleObject.Faction.Enemy)
                {
                    PlayerTargets.Add(TankDuelistList[i].MapActiveObject);
                }

                if (TankDuelistList[i].MapActiveObject.faction == DestroybleObject.Faction.Friend)
                {
                    EnemyTargets.Add(TankDuelistList[i].MapActiveObject);
                }
            }
        }
    }

    private void DuelistsInit()
    {
        // Worked example: with Value 2 and fewer than two recorded wins for that duel, complexity
        // is 0.9 - 0.24 - 0.15 = 0.51. Each duelist then gets a difficulty between 0.51 and 0.61.
        var complexity = 0.9f;

        complexity -= MissionData.Missions[StaticData.CurrentMission].Value*0.12f;

        if (SPlayerPrefs.GetInt("Duel_" + (int)MissionData.Missions[StaticData.CurrentMission].Value + "_won", 0) < 2)
        {
            complexity -= 0.15f;
        }

        var dueCounts = (int) MissionData.Missions[StaticData.CurrentMission].Value;
        // Value also sets the duelist count. Missing duelists are cloned from the first one under
        // the same parent, so at least one must exist in the scene.
        while (TankDuelistList.Count < dueCounts)
        {
            TankDuelist newDuelist =
                (Instantiate(TankDuelistList[0], TankDuelistList[0].transform.parent)).GetComponent<TankDuelist>();

            TankDuelistList.Add(newDuelist);
        }

        // Names are drawn without repeats, so the name list needs at least as many entries as
        // there are duelists.
        List<string> names = TankDuelistNames.Instant.Names.ToList();
        
        // The gun pool holds weapon cards whose place is SpecialGun. Guns and armor are drawn
        // without repeats, and card ID 1 or 0 is used once a pool is empty.
        List<int> canons = CardList.Cards.Where(x => x.Type == Card.CardType.Weapon && WeaponList.WeaponPlace(x.WeaponType) == Weapon.WeaponPlace.SpecialGun).Select(x => x.ID).ToList();
        List<int> armors = CardList.ArmorCards.ToList();
        for (int i = 0; i < TankDuelistList.Count; i++)
        {
            var randomName = UnityEngine.Random.Range(0, names.Count);
            TankDuelistList[i].MapActiveObject.Name = names[randomName];
            names.RemoveAt(randomName);
            
            TankDuelistList[i].Difficulty = complexity + UnityEngine.Random.Range(0, 0.1f);

            List<int> cards = new List<int>();
            
            if (canons.Count > 0)
            {
                var randonPart = UnityEngine.Random.Range(0, canons.Count);
                cards.Add(canons[randonPart]);
                canons.RemoveAt(randonPart);
            }
            else
            {
                cards.Add(1);
            }

            if (armors.Count > 0)
            {
                var randonPart = UnityEngine.Random.Range(0, armors.Count);
                cards.Add(armors[randonPart]);
                armors.RemoveAt(randonPart);
            }
            else
            {
                cards.Add(0);
            }

            TankDuelistList[i].EqupedCards = cards;
        }
    }

    private void OnDestroy()
    {
        StaticController.Hide();
    }
}
