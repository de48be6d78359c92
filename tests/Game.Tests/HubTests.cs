/*
 * Covers the hub's opening state, the currency bar, card equipping by drag, card upgrades, the
 * card, chest and money shop, and store purchases. EnterHub is also the entry point for the other
 * hub test classes. It boots with the tutorial pref at 7, which the tutorial test reaches just
 * before the first mission, and waits for the hub scene. Press and Drag drive UI handlers by
 * object name through Program.Run, one frame per event, so a drag is replayed as a sequence of
 * pointer events. Live searches every component of a type on every hosted object.
 */
using System;
using System.Linq;
using Dordevel.Purchasing;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The hub's jobs: opening, currency bar, cards, card upgrade, the shop and the store.</summary>
public class HubTests
{
    /// <summary>A player back from the training ground, in the hub.</summary>
    public static void EnterHub(params (string key, int value)[] prefs)
    {
        // The tutorial pref is appended after any prefs the caller passes.
        TestGame.Boot(prefs.Append(("SolbetiaTutorial", 7)).ToArray());
        EngineHost.RunSeconds(1.5f);
        TestGame.Find<FirstLevelLoad>().Play();
        TestGame.WaitForScene("Solbetia");
    }

    static T Live<T>(Func<T, bool> match) where T : Component
    {
        // Takes every component of type T on each object, not just the first. First throws when
        // nothing matches.
        return EngineHost.Objects.SelectMany(o => o.GetComponents<T>()).First(match);
    }

    /// <summary>Taps and touches through the host's command, a frame each: "Object.Handler [x y]".</summary>
    internal static void Press(params string[] presses)
    {
        foreach (string press in presses)
        {
            // Each press gets its own writer. Output that does not start with "pressed" fails the
            // test at that press.
            var output = new System.IO.StringWriter();
            Program.Run("press " + press, output);
            Assert.StartsWith("pressed", output.ToString());
        }
    }

    /// <summary>A card dragged by touch from where it lies into the slots area, over a slot (or none), and let go.</summary>
    internal static void Drag(int cardId, CardChooseField slot, bool overSlots = true)
    {
        // Only an active card object with that card ID is dragged.
        string card = Live<CardChooseObject>(c => c.Active && c.Card.ID == cardId).name;
        // The pointer events are sent in order: down, begin drag, enter the slots area, enter the
        // slot, end drag at 100 100, exit the slot, exit the area. The enters come before
        // OnEndDrag, so the pointer is over the targets when the card is released.
        Press(card + ".OnPointerDown 0 0", card + ".OnBeginDrag 0 0");
        if (overSlots)
            Press("SlotsPull.OnPointerEnter");
        if (slot != null)
            Press(slot.name + ".OnPointerEnter");
        Press(card + ".OnEndDrag 100 100");
        if (slot != null)
            Press(slot.name + ".OnPointerExit");
        if (overSlots)
            Press("SlotsPull.OnPointerExit");
    }

    static CardChooseField[] Slots()
    {
        // Reads the slots under CardSlotsParent, as CardChooseField components, in child order.
        return TestGame.Find<CardEquipWindow>().CardSlotsParent.GetListOf<CardChooseField>(false).ToArray();
    }

    [Fact]
    public void HubOpensWithMenuMusicTheBarAndTheQuests()
    {
        EnterHub();
        // On opening, the music plays, the bar shows 250 Money, the quest fields are all shown,
        // and the graphics-failure pref is still 0.
        Assert.True(Live<AudioSource>(a => a.gameObject.name == "MusicSource").isPlaying);
        Assert.Equal("250", TestGame.Find<SolbetiaUpperIndicator>().Text.text);
        Assert.True(TestGame.Find<LeftButtonPanel>().isActive);
        Assert.False(TestGame.Find<CardEquipWindow>().isActive);
        Assert.All(TestGame.Find<QuestPanel>().QuestFields, f => Assert.True(f.gameObject.activeSelf));
        Assert.Equal(0, PlayerPrefs.GetInt("FirstLaunchGraphic_fail"));
        Assert.Equal("More games", TestGame.Find<AdButton>().Message.text);

        // the interstitial: not within a minute of the last one, then once
        DateTime last = SolbetiaController.LastAdShow;
        // LastAdShow from start-up is within a minute, so ShowAd changes nothing. Once it is two
        // minutes old, ShowAd records a new time.
        SolbetiaController.ShowAd();
        Assert.Equal(last, SolbetiaController.LastAdShow);
        SolbetiaController.LastAdShow = last.AddMinutes(-2);
        SolbetiaController.ShowAd();
        Assert.True(SolbetiaController.LastAdShow > last.AddMinutes(-1));
    }

    [Fact]
    public void CurrencyBarFollowsThePlayerAndShowsInfo()
    {
        EnterHub();
        var gold = Live<SolbetiaUpperIndicator>(i => i.Key == PlayerInfo.Param.PremiumMoney);
        // 80 starting gold plus 20 gives "100" after the bar's update time.
        PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, 20);
        EngineHost.RunSeconds(1.5f);
        Assert.Equal("100", gold.Text.text);

        gold.ShowInfo();
        EngineHost.RunSeconds(0.5f);
        var info = TestGame.Find<InfoWindow>();
        Assert.True(info.isActive && info.gameObject.activeInHierarchy);
        Assert.Equal("GoldMoney", info.Name.text);
        Assert.True(info.GoldMoney.activeSelf);
        // Half a second lets the info window fade fully in, to alpha 1.
        Assert.Equal(1f, info.GetComponent<CanvasGroup>().alpha);
        info.Hide();
        EngineHost.RunSeconds(0.5f);
        Assert.False(info.gameObject.activeSelf);

        // the bar of a hub that was left follows no more
        EngineHost.LoadScene("Solbetia");
        // The old indicator keeps "100" after the reload although 5 more gold was added.
        PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, 5);
        EngineHost.RunSeconds(1.5f);
        Assert.Equal("100", gold.Text.text);
    }

    [Fact]
    public void CardsAreEquippedByDragging()
    {
        EnterHub();
        // Marks cards 2, 7, 8 and 12 as bought so they can be dragged.
        foreach (int id in new[] { 2, 7, 8, 12 })
            StaticData.CardsCollection[id].Bought = true;
        TestGame.Find<LeftButtonPanel>().ShowCardsWindow();
        EngineHost.RunSeconds(1);
        CardChooseField[] slots = Slots();
        // Six slots: two empty, one opened by an ad, three locked. Slot 3 unlocks at level 5.
        Assert.Equal(new[] { CardChooseField.FieldState.Empty, CardChooseField.FieldState.Empty, CardChooseField.FieldState.Adunlock,
            CardChooseField.FieldState.Lock, CardChooseField.FieldState.Lock, CardChooseField.FieldState.Lock }, slots.Select(s => s.State));
        Assert.Equal("5", slots[3].LockLevel.text);
        Assert.Equal(1, slots[0].CardObject.Card.ID);

        // Card 2 goes into empty slot 1 beside card 1.
        Drag(2, slots[1]);
        Assert.Equal(new[] { 1, 2 }, StaticData.EquipedCards);
        // a second main gun dropped on the first takes its place
        Drag(7, slots[0]);
        // Card 7 replaces card 1 in slot 0, giving { 2, 7 }.
        Assert.Equal(new[] { 2, 7 }, StaticData.EquipedCards);
        // no free slot: the skin goes back
        Drag(8, null);
        // With no free slot, card 8 has no CardSlot after the drop.
        Assert.Null(Live<CardChooseObject>(c => c.Card != null && c.Card.ID == 8).CardSlot);

        // the ad-locked slot opens after the video, and takes the skin
        Press(slots[2].name + ".OnPointerClick");
        // Clicking the ad-locked slot runs the video and makes the slot Empty.
        Assert.Equal(CardChooseField.FieldState.Empty, slots[2].State);
        // Dropped over the slots area without a slot, card 8 goes into the newly free slot.
        Drag(8, null);
        Assert.Contains(8, StaticData.EquipedCards);
        // a skin dropped on the skin takes its place
        Drag(12, slots[2]);
        Assert.Equal(new[] { 2, 7, 12 }, StaticData.EquipedCards);

        // filter tab: only main guns and what is equipped stay shown
        TestGame.Find<CardEquipWindow>().Show(1);
        // Show(1) hides unequipped cards that are not main guns, such as 8, and keeps 7 shown.
        Assert.False(Live<CardChooseObject>(c => c.Card != null && c.Card.ID == 8).gameObject.activeSelf);
        Assert.True(Live<CardChooseObject>(c => c.Card != null && c.Card.ID == 7).gameObject.activeSelf);
    }

    [Fact]
    public void CardLeavingASlotItPassedOverGoesBackToItsOwn()
    {
        EnterHub();
        TestGame.Find<LeftButtonPanel>().ShowCardsWindow();
        EngineHost.RunSeconds(1);
        CardChooseField[] slots = Slots();
        string card = Live<CardChooseObject>(c => c.Active && c.Card.ID == 1).name;
        // Passing over slot 1 and leaving it before the drop puts card 1 back in slot 0.
        Press(card + ".OnPointerDown 0 0", card + ".OnBeginDrag 0 0", slots[1].name + ".OnPointerEnter", slots[1].name + ".OnPointerExit", card + ".OnEndDrag 100 100");
        Assert.Same(slots[0], Live<CardChooseObject>(c => c.Active && c.Card.ID == 1).CardSlot);

        // a drag that ends where it began leaves the window where it is
        Vector3 window = TestGame.Find<CardEquipWindow>().transform.position;
        // The drag moves from 100 100 through 100 103 to 102 102. The window's position must not
        // change.
        Press(card + ".OnPointerDown 100 100", card + ".OnBeginDrag 100 100", card + ".OnDrag 100 103", card + ".OnEndDrag 102 102");
        Assert.Equal(window, TestGame.Find<CardEquipWindow>().transform.position);
    }

    [Fact]
    public void CardEquipWindowWantsAMainAndAMachineGunAndWarnsAfterFiveTries()
    {
        EnterHub();
        TestGame.Find<LeftButtonPanel>().ShowCardsWindow();
        EngineHost.RunSeconds(1);
        // Each try drops card 1 over the card list, outside the slots. Card 1 stays equipped every
        // time.
        for (int i = 0; i < 5; i++)
        {
            Press("CardPull.OnPointerEnter");
            Drag(1, null, overSlots: false);
            Press("CardPull.OnPointerExit");
            Assert.Contains(1, StaticData.EquipedCards);
        }
        EngineHost.RunSeconds(0.5f);
        // After the fifth refused try, half a second later, the warning popup shows.
        Assert.Equal("CardEquipFail_title", TestGame.Find<PopupWindow>().HeadText.text);
    }

    [Fact]
    public void CardIsUpgradedForMoneyWhenEnoughCopies()
    {
        EnterHub();
        Card cannon = CardList.Cards[1];
        // Four copies are enough for a level-1 upgrade priced at 50 Money.
        StaticData.CardsCollection[1].Count = 4;
        CardInfoWindow.ShowStatic(cannon);
        EngineHost.RunSeconds(1);
        var info = TestGame.Find<CardInfoWindow>();
        Assert.True(info.isActive);
        Assert.True(info.UpgradeButton.activeSelf);
        Assert.Equal("50", info.PriceText.text);

        // The upgrade uses three copies (4 to 1), raises the level to 2 and takes 250 - 50 = 200
        // Money. The button then hides.
        info.UpgradeCard();
        Assert.Equal(2, StaticData.CardsCollection[1].Level);
        Assert.Equal(1, StaticData.CardsCollection[1].Count);
        Assert.Equal(200, PlayerInfo.Get(PlayerInfo.Param.Money));
        Assert.False(info.UpgradeButton.activeSelf);
        StaticData.CardsCollection[9].Bought = true;
        StaticData.CardsCollection[9].Count = 4;
        CardInfoWindow.ShowStatic(CardList.Cards[9]);
        // Card 9's first bonus text shows the value and the change the next level would bring.
        Assert.Equal("-5%<color=green> -1</color>", info.BonusFields[0].ValueText.text);
    }

    [Fact]
    public void UpgradeNeedsCopiesMoneyAndAWeaponBelowTheTop()
    {
        EnterHub();
        Card cannon = CardList.Cards[1];
        // Two copies are too few.
        StaticData.CardsCollection[1].Count = 2;
        Assert.False(CardInfoWindow.Upgrade(cannon));
        StaticData.CardsCollection[1].Count = 5;
        StaticData.CardsCollection[1].Level = 2;
        // At level 2 the price is 200, so 199 Money fails and the level stays 2.
        Assert.Equal(200, CardInfoWindow.UpgradePrice(cannon).Value);
        PlayerInfo.Set(PlayerInfo.Param.Money, 199);
        Assert.False(CardInfoWindow.Upgrade(cannon));
        Assert.Equal(2, StaticData.CardsCollection[1].Level);

        // short of Money, the upgrade window offers gold for it
        CardInfoWindow.ShowStatic(cannon);
        // The same shortfall through the window opens the money exchange window instead.
        TestGame.Find<CardInfoWindow>().UpgradeCard();
        EngineHost.RunSeconds(0.5f);
        Assert.True(TestGame.Find<MoneyExchangeWindow>().isActive);

        StaticData.CardsCollection[1].Level = Constants.CARD_MAX_LEVEL;
        StaticData.CardsCollection[1].Count = 1000;
        // At the maximum level no upgrade is allowed, whatever the copy count. Card 8 cannot be
        // upgraded either, even with 10 copies.
        Assert.False(CardInfoWindow.CanUpgrade(cannon));
        StaticData.CardsCollection[8].Bought = true;
        StaticData.CardsCollection[8].Count = 10;
        Assert.False(CardInfoWindow.CanUpgrade(CardList.Cards[8]));
    }

    [Fact]
    public void ShopSellsCardsForTheirPrice()
    {
        EnterHub();
        var shop = TestGame.Find<ShopWindow>();
        TestGame.Find<LeftButtonPanel>().ShowShop();
        shop.Show(0);
        EngineHost.RunSeconds(1);
        // The card tab holds five offers.
        int offers = ShopWindowPurchasesList.Cards.Count;
        Assert.Equal(5, offers);
        int n = 2;
        ShopWindowCard offer = ShopWindowPurchasesList.Cards[n];
        // The balance is set to 1000 in the offer's own currency, so the purchase cannot fail for
        // money.
        PlayerInfo.Set(offer.Price.Type, 1000);
        int id = offer.CardName.ID, count = StaticData.CardsCollection[id].Count;
        // Clicking an offer opens the card info window for that card.
        shop.ClickField(n);
        Assert.Equal(CardList.Cards[id].Name, TestGame.Find<CardInfoWindow>().Name.text);

        shop.Buy(n);
        // Buying takes the price, marks the card bought, adds one copy and removes the offer from
        // the list.
        Assert.Equal(1000 - offer.Price.Value, PlayerInfo.Get(offer.Price.Type));
        Assert.True(StaticData.CardsCollection[id].Bought);
        Assert.Equal(count + 1, StaticData.CardsCollection[id].Count);
        Assert.Equal(offers - 1, ShopWindowPurchasesList.Cards.Count);
        EngineHost.RunSeconds(1);
        Assert.DoesNotContain(ShopWindowPurchasesList.Cards, c => c == offer);

        // a card for a video: the shop shows only the offers left
        ShopWindowPurchasesList.Cards[0].AdVideo = true;
        // A video offer is bought without payment and also removed. The child at the new count is
        // then inactive.
        shop.Buy(0);
        Assert.Equal(offers - 2, ShopWindowPurchasesList.Cards.Count);
        Assert.False(shop.ItemsParent.GetChild(offers - 2).gameObject.activeSelf);
    }

    [Fact]
    public void ShopWithoutTheMoneyOffersGoldThenTheMoneyTab()
    {
        EnterHub();
        var shop = TestGame.Find<ShopWindow>();
        TestGame.Find<LeftButtonPanel>().ShowShop();
        shop.Show(0);
        // a simple card's price and a rare one's
        ShopWindowPurchasesList.Cards[0].Price = new Price { Type = PlayerInfo.Param.Money, Value = 1000 };
        ShopWindowPurchasesList.Cards[1].Price = new Price { Type = PlayerInfo.Param.PremiumMoney, Value = 15 };
        PlayerInfo.Set(PlayerInfo.Param.PremiumMoney, 0);
        // 1000 Money is more than the 250 held, so the exchange window opens and Money stays 250.
        shop.Buy(0);
        EngineHost.RunSeconds(0.5f);
        Assert.True(TestGame.Find<MoneyExchangeWindow>().isActive);
        Assert.Equal(250, PlayerInfo.Get(PlayerInfo.Param.Money));
        MoneyExchangeWindow.HideStatic();

        // 15 gold with 0 held shows the no-gold popup. The offer list keeps its five entries.
        shop.Buy(1);
        EngineHost.RunSeconds(0.5f);
        var popup = TestGame.Find<PopupWindow>();
        Assert.Equal("no_gold_message", popup.HeadText.text);
        Assert.Equal(5, ShopWindowPurchasesList.Cards.Count);
        Assert.Equal("clicked ConfirmButton", Program.Click("ConfirmButton"));
        Assert.Equal((int)ShopWindow.ShopType.Money, PlayerPrefs.GetInt("ShowWindowType"));
    }

    [Fact]
    public void ShopChestIsPaidOrWatchedAndOpened()
    {
        EnterHub();
        var shop = TestGame.Find<ShopWindow>();
        TestGame.Find<LeftButtonPanel>().ShowShop();
        shop.Show(1);
        // Picks the first chest paid in gold without a video, and the first video chest.
        int paid = ShopWindowPurchasesList.Chests.FindIndex(c => !c.AdVideo && c.Price.Type == PlayerInfo.Param.PremiumMoney);
        int video = ShopWindowPurchasesList.Chests.FindIndex(c => c.AdVideo);
        ShopWindowChest chest = ShopWindowPurchasesList.Chests[paid];
        shop.Buy(paid);
        // The price is taken from the starting 80 gold before the chest opens.
        Assert.Equal(80 - chest.Price.Value, PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));
        var open = TestGame.Find<CaseOpenWindow>();
        Assert.True(open.gameObject.activeSelf);
        // The open window names the chest from ChestList by the offer's ID.
        Assert.Equal(ChestList.Chests[chest.ChestName.ID].Name, open.CaseName.text);
        EngineHost.RunSeconds(12);
        // After twelve seconds the balance is above 80 minus the price, so the chest's loot
        // included gold.
        Assert.True(PlayerInfo.Get(PlayerInfo.Param.PremiumMoney) > 80 - chest.Price.Value);
        Assert.True(open.CloseButton.gameObject.activeSelf);
        open.TakeCards();
        EngineHost.RunSeconds(1);
        Assert.False(open.gameObject.activeSelf);

        float money = PlayerInfo.Get(PlayerInfo.Param.Money);
        // The video chest opens without payment and adds Money.
        shop.Buy(video);
        EngineHost.RunSeconds(12);
        Assert.True(PlayerInfo.Get(PlayerInfo.Param.Money) > money);
    }

    [Fact]
    public void MoneyPackFailsUnpaidAndIsCreditedWhenPaidOrWatched()
    {
        EnterHub();
        // Before a store price is known, the pack shows "-".
        Assert.Equal("-", Purchases.list[0].priceStr);
        var shop = TestGame.Find<ShopWindow>();
        TestGame.Find<LeftButtonPanel>().ShowShop();
        shop.Show(2);
        // Buying pack 1 fails with donate_fail and leaves gold at 80.
        shop.Buy(1);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal("donate_fail", TestGame.Find<PopupWindow>().HeadText.text);
        Assert.Equal(80, PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));

        // A purchase delivered straight to the store listener credits gold_500: 80 + 500 = 580.
        // The gain window then opens.
        UnityPurchasing.Listener.ProcessPurchase(new PurchaseEventArgs(UnityPurchasing.Controller.products.WithID("gold_500")));
        Assert.Equal(580, PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));
        EngineHost.RunSeconds(0.5f);
        Assert.True(TestGame.Find<MoneyGainWindow>().isActive);

        // The video pack adds 5 gold: 580 + 5 = 585.
        shop.Buy(ShopWindowPurchasesList.Purchases.FindIndex(p => p.AdVideo));
        Assert.Equal(585, PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));
    }
}
