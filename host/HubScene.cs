/*
 * Builds the hub scene in one pass whenever EngineHost loads "Solbetia". First it makes the root
 * objects and every window and panel under a single canvas, then it wires the references between
 * them, then it makes the fixed-size child arrays the windows fill later. Ui and Many make UI
 * children, and Item makes empty button records. Several windows are switched off only after their
 * children exist, so each starts hidden with its full hierarchy already in place.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hub "Solbetia": SolbetiaController, the windows and panels it and its panels hold, and the
/// arrays its jobs fill (card tiles and slots, chest slots, quest fields, mission carousel, shop items,
/// duel buttons). Everything else is left to the placeholders.
/// </summary>
public static partial class Scenes
{
    static void RegisterHub()
    {
        EngineHost.RegisterScene("Solbetia", BuildHub);
    }

    /// <summary>A UI object (with a RectTransform) holding one component.</summary>
    static T Ui<T>(string name, Component parent) where T : Component
    {
        var go = new GameObject(name);
        var rect = go.AddComponent<RectTransform>();
        // A null parent leaves the object at the scene root, which is how the canvas is made.
        if (parent != null)
            go.transform.parent = parent.transform;
        // For T = RectTransform the cast succeeds and the rect already added is returned, so no
        // second one is created. For any other T the cast yields null and T is added next to the
        // RectTransform.
        return rect as T ?? go.AddComponent<T>();
    }

    /// <summary>n UI children of parent, each holding T.</summary>
    static T[] Many<T>(string name, int n, Component parent) where T : Component
    {
        // Children are named by adding the index to the name, so Many<CaseSlot>("Slot", 6, …)
        // makes Slot0 through Slot5 in that order. An n of 0 gives an empty array.
        return Enumerable.Range(0, n).Select(i => Ui<T>(name + i, parent)).ToArray();
    }

    static LeftButtonPanel.ButtonItem Item()
    {
        // OtherParts is an empty array rather than null, and no object is attached to the button
        // record.
        return new LeftButtonPanel.ButtonItem { OtherParts = new GameObject[0] };
    }

    static void BuildHub()
    {
        // The controller and other scene-level objects are roots made with Add, without a
        // RectTransform. The UI pieces hang under the canvas made next.
        var hub = Add<SolbetiaController>("SolbetiaController");
        var canvas = Ui<RectTransform>("Canvas", null);
        Add<Camera>("UICamera").gameObject.tag = "MainCamera";
        var tank = Add<TankSkinController>("Tank");
        tank.TankBodyMaterial = new Material();

        var money = Ui<RectTransform>("MoneyIndicator", canvas);
        var silver = Ui<SolbetiaUpperIndicator>("Money", money);
        var gold = Ui<SolbetiaUpperIndicator>("PremiumMoney", money);
        // Each indicator is bound to one PlayerInfo parameter: silver to Money, gold to
        // PremiumMoney. Both are reused below by the quest panel, the quest-complete window and
        // the shop.
        silver.Key = PlayerInfo.Param.Money;
        gold.Key = PlayerInfo.Param.PremiumMoney;

        var left = Ui<LeftButtonPanel>("LeftButtonPanel", canvas);
        var right = Ui<RightButtonPanel>("RightButtonPanel", canvas);
        var cards = Ui<CardEquipWindow>("CardEquipWindow", canvas);
        var missions = Ui<MissionChooseWindow>("MissionChooseWindow", canvas);
        var shop = Ui<ShopWindow>("ShopWindow", canvas);
        var info = Ui<CardInfoWindow>("CardInfoWindow", canvas);
        var exp = Ui<ExperienceWindow>("ExperienceWindow", canvas);
        var levelUp = Ui<LevelUpWindow>("LevelUpWindow", canvas);
        var open = Ui<CaseOpenWindow>("CaseOpenWindow", canvas);
        var boost = Ui<CaseBoostWindow>("CaseBoostWindow", canvas);
        var questDone = Ui<QuestCompleteWindow>("QuestCompleteWindow", canvas);
        var medals = Ui<DuelMedalPanel>("DuelMedalPanel", canvas);
        var locker = Ui<DuelButtonsLocker>("DuelButtonsLocker", canvas);
        var tutorial = Add<SolbetiaTutorial>("SolbetiaTutorial");

        hub.CardEquipWindow = cards;
        hub.LeftButtonPanel = left;
        hub.MissionChooseWindow = missions;
        hub.TankSkin = tank;
        hub.ExperienceWindow = exp;
        hub.SolbetiaTutorial = tutorial;
        hub.MoneyIndicator = money.gameObject;
        hub.DuelMedalsPanel = medals.gameObject;
        hub.DuelButtonsLocker = locker.gameObject;

        left.CardsButton = Item();
        left.SolbetiaButton = Item();
        left.ShopButton = Item();
        // The mission and duel buttons sit under the canvas, not under the left panel, and are
        // ShowHideMove objects rather than ButtonItem records.
        left.MissionButton = Ui<ShowHideMove>("MissionButton", canvas);
        left.DuelButtons = Ui<ShowHideMove>("DuelButtons", canvas);
        left.RightButtonPanelPanel = right;
        left.ShopWindow = shop;
        left.CardsWindow = cards;
        left.CardInfoWindow = info;

        // Cards: a tile for each card of the list, the slots of Constants.WEAPON_SLOTS_LEVEL, the filter tabs.
        cards.MissionChooseWindow = missions;
        cards.CardPull = Ui<MouseEnterCheck>("CardPull", cards);
        cards.SlotsPull = Ui<MouseEnterCheck>("SlotsPull", cards);
        cards.CardsPanel = Ui<ShowHideMove>("CardsPanel", cards);
        cards.SlotsPanel = Ui<ShowHideMove>("SlotsPanel", cards);
        cards.CardsParent = Ui<RectTransform>("Cards", cards.CardsPanel);
        cards.CardSlotsParent = Ui<RectTransform>("Slots", cards.SlotsPanel);
        // Thirty tiles are made up front, each with an Image. The count is fixed here and is not
        // read from the card list.
        foreach (var tile in Many<CardChooseObject>("Card", 30, cards.CardsParent))
            tile.gameObject.AddComponent<Image>();
        // One slot is made per entry of Constants.WEAPON_SLOTS_LEVEL. The returned array is not
        // stored, so the slots can be reached only as children of CardSlotsParent.
        Many<CardChooseField>("Slot", Constants.WEAPON_SLOTS_LEVEL.Length, cards.CardSlotsParent);
        // Six type tabs are made, and only each Button's image is kept in TypeButtons.
        cards.TypeButtons = Many<Button>("Type", 6, cards).Select(b => b.image).ToArray();

        missions.CardEquipWindow = cards;
        missions.MissionCards = Ui<RectTransform>("MissionCards", missions);
        missions.Scroll = Ui<RotateScroll>("Scroll", missions);
        // Pointing the scroll at MissionCards makes the eight fields built below its elements;
        // each field gets its RotateScrollElement in the loop.
        missions.Scroll.ScrollElementsParent = missions.MissionCards;
        missions.Scroll.RefreshOnEnable = false;
        missions.FightButton = Ui<Button>("FightButton", missions);
        missions.FightButton.onClick.AddListener(hub.StartMission);
        foreach (var field in Many<MissionChooseField>("Mission", 8, missions.MissionCards))
        {
            field.gameObject.AddComponent<RotateScrollElement>();
            field.CardsPull = Ui<RectTransform>("Cards", field);
            // Three card objects are made per mission field, so the eight fields hold 24 in all.
            Many<MissionChooseCardObject>("Card", 3, field.CardsPull);
        }
        // The window is hidden only after its children exist, so the whole hierarchy is in place
        // when it is first shown.
        missions.gameObject.SetActive(false);

        // Chests and quests on the right.
        right.QuestButton = Item();
        right.CaseButton = Item();
        right.CasePanel = Ui<CasePanel>("CasePanel", right);
        right.QuestPanel = Ui<QuestPanel>("QuestPanel", right);
        right.CasePanel.CaseOpenWindow = open;
        right.CasePanel.CaseBoostWindow = boost;
        // Six chest slots are made. Slot 0 is Free, slot 1 is Battle, and slots 2 to 5 keep the
        // default SlotType; slot 2 is the one the tutorial points at.
        right.CasePanel.Slots = Many<CaseSlot>("Slot", 6, right.CasePanel);
        right.CasePanel.Slots[0].SlotType = CaseSlot.CaseSlotType.Free;
        right.CasePanel.Slots[1].SlotType = CaseSlot.CaseSlotType.Battle;
        right.QuestPanel.CaseOpenWindow = open;
        right.QuestPanel.QuestCompleteWindow = questDone;
        right.QuestPanel.QuestFields = Many<QuestField>("Quest", 3, right.QuestPanel);
        right.QuestPanel.SilverIndicator = silver;
        right.QuestPanel.GoldIndicator = gold;
        questDone.CaseOpenWindow = open;
        // The quest-complete window takes the indicators' transforms rather than the indicator
        // components.
        questDone.SilverIndicator = silver.transform;
        questDone.GoldIndicator = gold.transform;
        questDone.gameObject.SetActive(false);

        open.Money = Ui<CaseOpenElement>("Money", open);
        open.PremiumMoney = Ui<CaseOpenElement>("PremiumMoney", open);
        open.Cards = Many<CaseOpenElement>("Card", 8, open);
        open.CaseSpine = Ui<Spine.Unity.SkeletonGraphic>("CaseSpine", open);
        open.gameObject.SetActive(false);

        shop.Tabs = Many<Button>("Tab", 3, shop);
        foreach (Button tab in shop.Tabs)
            Ui<Text>("Text", tab);
        shop.ItemsParent = Ui<RectTransform>("Items", shop);
        foreach (var item in Many<ShopItemField>("Item", 7, shop.ItemsParent))
        {
            // the pack or chest face and the card face, each with its own name and picture
            item.Field = Ui<RectTransform>("Field", item).gameObject;
            item.Name = Ui<Text>("Name", item.Field.transform);
            item.Image = Ui<Image>("Image", item.Field.transform);
            item.CardField = Ui<Image>("CardField", item);
            item.CardName = Ui<Text>("CardName", item.CardField);
            item.CardImage = Ui<Image>("CardImage", item.CardField);
        }
        shop.CaseOpenWindow = open;
        shop.PremiumMoneyText = gold;
        shop.LeftButtonPanel = left;
        // Init reads the tabs' texts, so the window starts active (LeftButtonPanel.Init hides it); the refresh
        // timers start hidden, as the cards tab shows them, so FixedUpdate waits for Init and the shown tab.
        shop.CardsTimer = Ui<Text>("CardsTimer", shop);
        shop.CardsTimerSmall = Ui<Text>("CardsTimerSmall", shop);
        shop.CardsTimer.gameObject.SetActive(false);
        shop.CardsTimerSmall.gameObject.SetActive(false);
        info.BonusFields = Many<CardInfoBonusField>("Bonus", 4, info);

        exp.LevelUpWindow = levelUp;
        exp.DuelButtonsLocker = locker;
        exp.Stars = Many<RectTransform>("Star", 5, exp);
        levelUp.BonusFields = Many<LevelUpBonusField>("Bonus", 4, levelUp);
        levelUp.gameObject.SetActive(false);
        // The lock images and their texts are built from this array, so Buttons[i], Lock[i] and
        // LockText[i] all belong to the same duel.
        locker.Buttons = Many<Button>("Duel", 3, left.DuelButtons);
        locker.Lock = locker.Buttons.Select(b => Ui<Image>("Lock", b)).ToArray();
        locker.LockText = locker.Lock.Select(l => Ui<Text>("LockText", l)).ToArray();
        medals.WonCount = Many<Text>("Won", 3, medals);
        // The duel button opens the duel list with its locks and the medal panel; each duel button starts its duel.
        var duel = Ui<Button>("DuelButton", canvas);
        duel.onClick.AddListener(() => { left.DuelButtons.Show(); medals.gameObject.SetActive(true); locker.gameObject.SetActive(true); });
        for (int i = 0; i < locker.Buttons.Length; i++)
        {
            // Copying i into a fresh local gives each listener its own value, so buttons 0, 1 and
            // 2 start duels 1, 2 and 3. If the lambdas captured i itself, all three would see its
            // final value, 3.
            int number = i + 1;
            locker.Buttons[i].onClick.AddListener(() => hub.StartDuel(number));
        }

        tutorial.TutorialName = "SolbetiaTutorial";
        tutorial.MissionButton = left.MissionButton;
        tutorial.DuelButton = duel;
        tutorial.TankDuelButton = left.DuelButtons;
        tutorial.TutorialMessage = Ui<TutorialMessage>("TutorialMessage", canvas);
        tutorial.MessageTutor = Ui<TutorialMessage>("MessageTutor", canvas);
        tutorial.CaseHand = Ui<TutorialMessage>("CaseHand", canvas);
        tutorial.TargetMessage = Ui<TutorialMessage>("TargetMessage", canvas);
        tutorial.TutorialHand = Ui<TutorialHandMessage>("TutorialHand", canvas);
        tutorial.CardEquipWindow = cards;
        tutorial.SolbetiaController = hub;
        tutorial.ExpWindow = exp;
        tutorial.RightButtons = right;
        tutorial.LeftButtons = left;
        // This is the third chest slot, the first one without a Free or Battle type.
        tutorial.FirstCaseSlot = right.CasePanel.Slots[2].transform;

        var camera = Add<SolbetiaCamera>("SolbetiaCamera");
        // CameraPoint hangs under RotatePoint at local (0, 2, -8), so turning RotatePoint swings
        // the camera point around it.
        camera.RotatePoint = new GameObject("RotatePoint").transform;
        camera.RotatePoint.parent = camera.transform;
        camera.CameraTransform = new GameObject("CameraPoint").transform;
        camera.CameraTransform.parent = camera.RotatePoint;
        camera.CameraTransform.localPosition = new Vector3(0, 2, -8);
        camera.LeftButtonPanel = left;
        // One CameraPosition is made per enum value, in Enum.GetValues order, with the i-th at (i,
        // 2, -8); for example, the third type sits at (2, 2, -8).
        camera.CameraPositions = Enum.GetValues(typeof(SolbetiaCamera.CameraPositionType)).Cast<SolbetiaCamera.CameraPositionType>()
            .Select((t, i) => new SolbetiaCamera.CameraPosition { Type = t, Position = new Vector3(i, 2, -8) }).ToArray();

        Add<MainMusic>("MainMusic").playOnAwake = true;
        Ui<SoundItem>("SoundItem", canvas).gameObject.AddComponent<Image>();
        Add<NotificationManager>("NotificationManager");
        Add<Purchaser>("Purchaser");
        var ad = Ui<AdButton>("AdButton", canvas);
        // AdButton gets a Button added here, and its onClick calls AdButton.Click.
        ad.gameObject.AddComponent<Button>().onClick.AddListener(ad.Click);
    }
}
