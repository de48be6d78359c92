/*
 * Runs a three-tab shop for cards, chests and currency packs. It fills a pool of ShopItemField
 * children from ShopWindowPurchasesList and sends item clicks to Buy or ClickField. Init must run
 * before Show: it gathers the item fields, caches the tab texts, records the current day count and
 * stores this instance in a static field that the static PackBuyed reads. Show picks a tab,
 * repaints the tabs and items, and saves the tab to PlayerPrefs so the parameterless Show reopens
 * it. FixedUpdate keeps the card timer counting and refreshes the cards when the synchronized day
 * changes. Buy charges the player, plays a rewarded video, offers a currency exchange or starts a
 * store purchase, then saves static data.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using Dordevel;
using Dordevel.Purchasing;

public class ShopWindow : ShowHideMove
{
    /// <summary>
    /// The values double as tab indices: RefreshTabs compares each tab index with
    /// (int)_currentType, so the Tabs array must be ordered Cards = 0, Chests = 1, Money = 2.
    /// </summary>
    public enum ShopType
    {
        Cards,
        Chests,
        Money
    }
    public UnityEngine.UI.Button[] Tabs;
    public UnityEngine.Sprite ActiveTab, InActiveTab;
    public UnityEngine.Transform ItemsParent;
    public CaseOpenWindow CaseOpenWindow;
    public UnityEngine.UI.Text CardsTimer, CardsTimerSmall;
    public Transform CardCollectionButton;
    /// <summary>
    /// Item fields in the child order of ItemsParent. Field i shows entry i of the active tab's
    /// list, and that same index comes back through Buy and ClickField.
    /// </summary>
    private List<ShopItemField> _items;
    UnityEngine.UI.Text[] _tabsText;
    public SolbetiaUpperIndicator PremiumMoneyText;
    ShopType _currentType;
    public GameObject NewCardsIcon;

    /// <summary>
    /// Whether the player has opened the card tab. It is persisted as PlayerPrefs "NewCardShowed"
    /// (1 means seen) and drives both new-card icons.
    /// </summary>
    public static bool NewCardShowed = false;

    /// <summary>
    /// Set in Init and cleared in OnDestroy, so the static PackBuyed can reach the live window's
    /// premium counter only while it exists.
    /// </summary>
    private static ShopWindow _instantiate;
    /// <summary>
    /// Day count at the last card refresh. FixedUpdate compares it with SynchronizedTime.DaysPlayed
    /// to notice a day change.
    /// </summary>
    private int _dayUpdate;
    public LeftButtonPanel LeftButtonPanel;
    private Color _activeColor = Color.black;
    private Color _inActiveColor = new Color(0, 0, 0, 0.7f);

    #region MonoBehaviour

    public override void Init()
    {
        ShopWindowPurchasesList.RefreshCards();

        // A missing key reads as 0, so on a first run the cards count as unseen and the new-card
        // icon is lit.
        NewCardShowed = PlayerPrefs.GetInt("NewCardShowed", 0) == 1;

        LeftButtonPanel.ShowNewShopCardIcon(!NewCardShowed);

        _instantiate = this;

        base.Init();
        // Texts are cached at the same indices as Tabs, so RefreshTabs can recolor a tab and its
        // label with one index.
        _tabsText = new Text[Tabs.Length];
        for (var i = 0; i < Tabs.Length; i++)
            _tabsText[i] = Tabs[i].GetComponentInChildren<Text>();

        _items = new List<ShopItemField>();
        // Children without a ShopItemField are skipped, so an index in _items can differ from the
        // child index when non-item children sit between them.
        for (var i = 0; i < ItemsParent.childCount; i++)
        {
            ShopItemField field = ItemsParent.GetChild(i).GetComponent<ShopItemField>();
            if (field != null)
            {
                field.Init(this);
                _items.Add(field);
            }
        }
        _dayUpdate = SynchronizedTime.DaysPlayed;
    }

    /// <summary>
    /// Only a visible timer is updated. RefreshCards makes at most one of the two visible, so in
    /// practice one block runs per tick.
    /// </summary>
    void FixedUpdate()
    {

        if (CardsTimer.gameObject.activeInHierarchy)
        {
            TimeSpan span = SynchronizedTime.TimeToDayUpdate;


            // On a day change, RefreshCards rebuilds the list and rewrites the timer text itself.
            // The return skips the now stale span for this tick.
            if (_dayUpdate != SynchronizedTime.DaysPlayed)
            {
                RefreshCards();
                _dayUpdate = SynchronizedTime.DaysPlayed;
                return;
            }
            // Shows a localized prefix, a line break, then zero-padded hours, minutes and seconds.
            // For example, 1 h 5 min 9 s gives "01:05:09".
            CardsTimer.text = string.Format("{0}\n{1}:{2}:{3}", Localizator.s("CardsAvaibleIn"), span.Hours.ToString("00"), span.Minutes.ToString("00"), span.Seconds.ToString("00"));
        }

        if (CardsTimerSmall.gameObject.activeInHierarchy)
        {
            TimeSpan span = SynchronizedTime.TimeToDayUpdate;


            if (_dayUpdate != SynchronizedTime.DaysPlayed)
            {
                RefreshCards();
                _dayUpdate = SynchronizedTime.DaysPlayed;
                return;
            }
            // The same text for the small label, with a space in place of the line break.
            CardsTimerSmall.text = string.Format("{0} {1}:{2}:{3}", Localizator.s("CardsAvaibleIn"), span.Hours.ToString("00"), span.Minutes.ToString("00"), span.Seconds.ToString("00"));
        }
    }

    public override void Show()
    {
        // Reopens the last saved tab, falling back to Chests when nothing has been saved.
        Show((ShopType)PlayerPrefs.GetInt("ShowWindowType", (int)ShopType.Chests));
    }

    /// <summary>
    /// Integer overload for UI events. It has no range check: a value outside 0..2 matches no
    /// switch case, leaves the items as they were and draws every tab inactive.
    /// </summary>
    public void Show(int typeNum)
    {
        Show((ShopType)typeNum);
    }

    public void Show(ShopType type)
    {
        _currentType = type;
        RefreshTabs();
        switch (_currentType)
        {
            case ShopType.Cards:
                RefreshCards();
                break;
            case ShopType.Chests:
                RefreshChests();
                break;
            case ShopType.Money:
                RefreshMoney();
                break;
        }
        // This runs after the switch, so opening the Cards tab, which sets NewCardShowed, hides
        // the icon here.
        NewCardsIcon.SetActive(!NewCardShowed);
        base.Show();
        SoundManager.Play("click");

        // Saved after showing, so the parameterless Show reopens this tab next time.
        PlayerPrefs.SetInt("ShowWindowType", (int)type);
    }

    private void RefreshTabs()
    {
        for (var i = 0; i < Tabs.Length; i++)
        {
            Tabs[i].image.sprite = i == (int)_currentType ? ActiveTab : InActiveTab;
            _tabsText[i].color = i == (int)_currentType ? _activeColor : _inActiveColor;
        }
    }

    /// <summary>
    /// Hides both card timers, since they belong only to the card tab. Fields beyond the chest
    /// count, or whose entry is null, are hidden. For example, 6 fields and 4 chests hide fields 4
    /// and 5.
    /// </summary>
    private void RefreshChests()
    {
        CardsTimer.gameObject.SetActive(false);
        CardsTimerSmall.gameObject.SetActive(false);
        for (var i = 0; i < _items.Count; i++)
        {
            if (i >= ShopWindowPurchasesList.Chests.Count)
            {
                _items[i].gameObject.SetActive(false);
                continue;
            }
            ShopWindowChest chest = ShopWindowPurchasesList.Chests[i];
            if (chest == null)
            {
                _items[i].gameObject.SetActive(false);
                continue;
            }
            // Name and icon come from ChestList via chest.ChestName.ID. The price is formatted
            // with "F0", so 150.0 shows as "150", and its currency sprite is looked up by price
            // type.
            _items[i].Show(chest.ID, Localizator.s(ChestList.Chests[chest.ChestName.ID].Name), ChestList.Chests[chest.ChestName.ID].Icon, chest.Description, null, chest.Price.Value.ToString("F0"), ShopWindowPurchasesList.ParamSprites[chest.Price.Type]);
            _items[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Calling this marks the cards as seen and persists that, which clears both new-card icons. It
    /// then fills the fields from the freshly refreshed card list.
    /// </summary>
    private void RefreshCards()
    {
        ShopWindowPurchasesList.RefreshCards();
        PlayerPrefs.SetInt("NewCardShowed", 1);
        NewCardShowed = true;
        LeftButtonPanel.ShowNewShopCardIcon(!NewCardShowed);
        NewCardsIcon.SetActive(false);
        for (int i = 0; i < _items.Count; i++)
        {
            if (i >= ShopWindowPurchasesList.Cards.Count)
            {
                _items[i].gameObject.SetActive(false);
                continue;
            }
            ShopWindowCard card = ShopWindowPurchasesList.Cards[i];
            if (card == null)
            {
                _items[i].gameObject.SetActive(false);
                continue;
            }
            // The extra arguments mark this as a card item and pass the rarity field looked up by
            // the card's RareType in CardList.CardFields.
            _items[i].Show(card.ID, Localizator.s(CardList.Cards[card.CardName.ID].Name), CardList.Cards[card.CardName.ID].Icon, card.Description, null, card.Price.Value.ToString("F0"), ShopWindowPurchasesList.ParamSprites[card.Price.Type], true, CardList.CardFields[CardList.Cards[card.CardName.ID].RareType]);
            _items[i].gameObject.SetActive(true);
        }
        // With no cards left, the large centered timer is shown alone. Otherwise the small timer
        // is shown beside the card items.
        if (ShopWindowPurchasesList.Cards.Count == 0)
        {
            TimeSpan span = SynchronizedTime.TimeToDayUpdate;
            CardsTimer.text = string.Format("{0}\n{1}:{2}:{3}", Localizator.s("CardsAvaibleIn"), span.Hours.ToString("00"), span.Minutes.ToString("00"), span.Seconds.ToString("00"));
            CardsTimer.gameObject.SetActive(true);
            CardsTimerSmall.gameObject.SetActive(false);
        }
        else
        {
            TimeSpan span = SynchronizedTime.TimeToDayUpdate;
            CardsTimerSmall.text = string.Format("{0} {1}:{2}:{3}", Localizator.s("CardsAvaibleIn"), span.Hours.ToString("00"), span.Minutes.ToString("00"), span.Seconds.ToString("00"));
            CardsTimerSmall.gameObject.SetActive(true);
            CardsTimer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Currency packs take their displayed price from the store list, and the reward amount is
    /// shown in the description slot.
    /// </summary>
    private void RefreshMoney()
    {
        CardsTimer.gameObject.SetActive(false); CardsTimerSmall.gameObject.SetActive(false);
        for (var i = 0; i < _items.Count; i++)
        {
            if (i >= ShopWindowPurchasesList.Purchases.Count)
            {
                _items[i].gameObject.SetActive(false);
                continue;
            }

            ShopWindowPurchases purchase = ShopWindowPurchasesList.Purchases[i];
            if (purchase == null)
            {
                _items[i].gameObject.SetActive(false);
                continue;
            }

            // First throws if no entry's title equals purchase.Name, so every pack name needs a
            // matching store entry.
            var purchaseInfo = Purchases.list.First(x => x.title == purchase.Name);
            var priceStr = purchaseInfo.priceStr;
            // Video packs may keep an empty price. A paid pack without a store price shows the
            // placeholder "ERROR".
            if (!purchaseInfo.forVideo && string.IsNullOrEmpty(priceStr))
                priceStr = "ERROR";

            _items[i].Show(purchase.ID, Localizator.s(purchase.Name), purchase.Icon, purchase.PurchaseReward.Value.ToString("F0"), purchase.DescriptionIcon, priceStr, null);
            _items[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// num is the field index, and it indexes the list of the current tab. Video items either
    /// return early, start the ad, or show a not-ready popup. Other items go through the price
    /// check or the store.
    /// </summary>
    public void Buy(int num)
    {
        switch (_currentType)
        {
            case ShopType.Chests:
                ShopWindowChest tmpChest = ShopWindowPurchasesList.Chests[num];
                if (tmpChest.AdVideo)
                {
                    // Returning here skips the click sound and StaticData.Save, so pressing again
                    // while an ad is playing does nothing.
                    if (DordevelLocator.getPlugin().IsRewardedVideoShowing)
                        return;
                    else if (DordevelLocator.getPlugin().IsRewardedVideoLoaded)
                    {
                        // The reward action is handed to AdsRewardCrutch along with the ad result
                        // val. An exception inside is logged rather than thrown back into the ad
                        // plugin's callback.
                        DordevelLocator.getPlugin().ShowRewardedVideoAd((val) =>
                        {
                            try
                            {
                                AdsRewardCrutch.CreateAdsRewardCrutch(() =>
                                {
                                    ChestBuyed(tmpChest);
                                }).SetAdsRewardShowed(val);
                            }
                            catch (Exception exp)
                            {
                                UnityEngine.Debug.LogError(exp);
                            }
                        });
                        SoundManager.Play("click");
                        // break skips the price check but still reaches StaticData.Save after the
                        // switch.
                        break;
                    }
                    else
                    {
                        PopupWindow.Show(Localizator.s("video_ad"), Localizator.s("video_ad_not_ready"));
                        SoundManager.Play("click");
                        break;
                    }
                }

                // Checks that the player can afford the price, then deducts it with the negated
                // price before granting the chest.
                if (PlayerInfo.Check(tmpChest.Price))
                {
                    PlayerInfo.Add(-tmpChest.Price);
                    ChestBuyed(tmpChest);
                    RefreshChests();
                }
                else
                {
                    // A premium-currency shortfall offers to jump to the Money tab. Other
                    // currencies go through MoneyExchangeWindow, whose onBuy grants the chest and
                    // whose onNotEnoughGold falls back to the same popup.
                    if (tmpChest.Price.Type == PlayerInfo.Param.PremiumMoney)
                    {
                        PopupWindow.Show(Localizator.s("no_gold_message"), Localizator.s("no_gold_message_buy"), Localizator.s("yes").ToUpper(), Localizator.s("no").ToUpper(), 2,
                            () =>
                            {
                                Show(ShopType.Money);
                                PopupWindow.HideStatic();
                            });
                    }
                    else
                        MoneyExchangeWindow.Show(tmpChest.Price, onBuy: () =>
                        {
                            ChestBuyed(tmpChest);
                            RefreshChests();
                        }, onNotEnoughGold: () =>
                        {
                            PopupWindow.Show(Localizator.s("no_gold_message"), Localizator.s("no_gold_message_buy"), Localizator.s("yes").ToUpper(), Localizator.s("no").ToUpper(), 2,
                                () =>
                                {
                                    Show(ShopType.Money);
                                    PopupWindow.HideStatic();
                                });
                        });
                }

                SoundManager.Play("click");
                break;
            case ShopType.Cards:
                // Follows the chest flow, except that every grant path also calls RefreshCards,
                // because CardBuyed removes the bought card from the shop list.
                ShopWindowCard tmpCard = ShopWindowPurchasesList.Cards[num];
                if (tmpCard.AdVideo)
                {
                    if (DordevelLocator.getPlugin().IsRewardedVideoShowing)
                        return;
                    else if (DordevelLocator.getPlugin().IsRewardedVideoLoaded)
                    {
                        DordevelLocator.getPlugin().ShowRewardedVideoAd((val) =>
                        {
                            try
                            {
                                AdsRewardCrutch.CreateAdsRewardCrutch(() =>
                                {
                                    CardBuyed(tmpCard);
                                    RefreshCards();
                                }).SetAdsRewardShowed(val);
                            }
                            catch (Exception exp)
                            {
                                UnityEngine.Debug.LogError(exp);
                            }
                        });
                        SoundManager.Play("click");
                        break;
                    }
                    else
                    {
                        PopupWindow.Show(Localizator.s("video_ad"), Localizator.s("video_ad_not_ready"));
                        SoundManager.Play("click");
                        break;
                    }
                }

                if (PlayerInfo.Check(tmpCard.Price))
                {
                    PlayerInfo.Add(-tmpCard.Price);
                    CardBuyed(tmpCard);
                    RefreshCards();
                }
                else
                {
                    if (tmpCard.Price.Type == PlayerInfo.Param.PremiumMoney)
                    {
                        PopupWindow.Show(Localizator.s("no_gold_message"), Localizator.s("no_gold_message_buy"), Localizator.s("yes").ToUpper(), Localizator.s("no").ToUpper(), 2,
                            () =>
                            {
                                Show(ShopType.Money);
                                PopupWindow.HideStatic();
                            });
                    }
                    else
                        MoneyExchangeWindow.Show(tmpCard.Price, onBuy: () =>
                        {
                            CardBuyed(tmpCard);
                            RefreshCards();
                        }, onNotEnoughGold: () =>
                        {
                            PopupWindow.Show(Localizator.s("no_gold_message"), Localizator.s("no_gold_message_buy"), Localizator.s("yes").ToUpper(), Localizator.s("no").ToUpper(), 2,
                                () =>
                                {
                                    Show(ShopType.Money);
                                    PopupWindow.HideStatic();
                                });
                        });
                }

                SoundManager.Play("click");
                break;
            case ShopType.Money:
                // Video packs grant through PackBuyed. Paid packs are passed to
                // Purchaser.instance.BuyProductID by name, and the reward is not granted inside
                // this method.
                ShopWindowPurchases tmpPurchase = ShopWindowPurchasesList.Purchases[num];
                if (tmpPurchase.AdVideo)
                {
                    if (DordevelLocator.getPlugin().IsRewardedVideoShowing)
                        return;
                    else if (DordevelLocator.getPlugin().IsRewardedVideoLoaded)
                    {
                        DordevelLocator.getPlugin().ShowRewardedVideoAd((val) =>
                        {
                            try
                            {
                                AdsRewardCrutch.CreateAdsRewardCrutch(() => PackBuyed(tmpPurchase.Name)).SetAdsRewardShowed(val);
                            }
                            catch (Exception exp)
                            {
                                UnityEngine.Debug.LogError(exp);
                            }
                        });
                        SoundManager.Play("click");
                        break;
                    }
                    else
                    {
                        PopupWindow.Show(Localizator.s("video_ad"), Localizator.s("video_ad_not_ready"));
                        SoundManager.Play("click");
                        break;
                    }
                }

                Purchaser.instance.BuyProductID(tmpPurchase.Name);
                SoundManager.Play("click");
                break;
        }

        StaticData.Save();
    }

    /// <summary>
    /// The CardBought stat is counted only the first time a card is owned, while Count rises on
    /// every purchase, so duplicates stack.
    /// </summary>
    private void CardBuyed(ShopWindowCard card)
    {
        if (!StaticData.CardsCollection[card.CardName.ID].Bought)
            PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.CardBought);

        StaticData.CardsCollection[card.CardName.ID].Bought = true;
        StaticData.CardsCollection[card.CardName.ID].Count += 1;
        LeftButtonPanel.NewCardGain();

        // Uses card.ID as an index into _items, so a card's ID must equal the position of the
        // field that shows it.
        CardMoveToAnimation.MoveToStatic(CardList.Cards[card.CardName.ID], _items[card.ID].transform.position, CardCollectionButton.position);
        // Removed after the animation has read the card data. Callers then run RefreshCards to
        // repack the remaining cards into the fields.
        ShopWindowPurchasesList.RemoveCard(card);

        Amplitude.Instance.logEvent("Shop", new Dictionary<string, object>() { { "Card Buyed", card.CardName.Name } });
    }

    private void ChestBuyed(ShopWindowChest chest)
    {
        // Only opens the chest and logs the purchase. Any charge has already been taken by the
        // caller.
        CaseOpenWindow.Show(ChestList.Chests[chest.ChestName.ID]);
        RefreshChests();

        Amplitude.Instance.logEvent("Shop", new Dictionary<string, object>() { { "Chest Buyed", chest.ChestName.Name } });
    }

    /// <summary>
    /// Static, so it can grant a pack without the window. When RootChecker.IsRootedDevice() returns
    /// true, nothing is granted or logged.
    /// </summary>
    public static void PackBuyed(string packName)
    {
        if (RootChecker.IsRootedDevice())
            return;

        ShopWindowPurchases tmpPurchase = ShopWindowPurchasesList.GetPurchases(packName);
        // The old amount is read before Add so the gain window can count up from it. The int cast
        // truncates, so 99.7 becomes 99.
        int oldMoney = (int)PlayerInfo.Get(tmpPurchase.PurchaseReward.Type);
        PlayerInfo.Add(tmpPurchase.PurchaseReward.Type, tmpPurchase.PurchaseReward.Value);

        Amplitude.Instance.logEvent("Shop", new Dictionary<string, object>() { { "Money Buyed", packName } });

        // With no live window, the gain window is shown without the extra premium counter.
        if (_instantiate != null)
            MoneyGainWindow.ShowStatic(tmpPurchase.PurchaseReward.Type, (int)tmpPurchase.PurchaseReward.Value, title: string.Empty, additionCounter: _instantiate.PremiumMoneyText, additionCounterStartValue: oldMoney);
        else
            MoneyGainWindow.ShowStatic(tmpPurchase.PurchaseReward.Type, (int)tmpPurchase.PurchaseReward.Value, title: string.Empty);
    }

    public static void PackFail()
    {
        PopupWindow.Show(Localizator.s("donate_fail"), Localizator.s("donate_fail_message"));
    }

    public override void Hide()
    {
        base.Hide();
    }

    private void OnDestroy()
    {
        _instantiate = null;
    }

    /// <summary>
    /// Only the Cards tab reacts to a click. num indexes ShopWindowPurchasesList.Cards to open that
    /// card's info window.
    /// </summary>
    public void ClickField(int num)
    {
        switch (_currentType)
        {
            case ShopType.Cards:
                CardInfoWindow.ShowStatic(CardList.Cards[ShopWindowPurchasesList.Cards[num].CardName.ID]);
                break;
        }
    }
    #endregion
}
