/*
 * Hub panel with one card's details: frame, icon, name, description, level, the cards collected
 * toward the next level and the card's bonuses at its level. Showing a bought card marks it
 * seen. A card with enough copies below the top level can be upgraded for Money (paid in gold
 * through MoneyExchangeWindow when Money is short).
 */
using UnityEngine;
using UnityEngine.UI;

public class CardInfoWindow : ShowHideMove
{
    public Image CardField;
    public Image Icon;
    public Text Name;
    public Text Description;
    public Text LevelText;
    public Image BarFill;
    public Text FillCount;
    public CardInfoBonusField[] BonusFields;
    public GameObject UpgradeButton;
    public Text PriceText;

    private static CardInfoWindow _instantiate;

    private Card _card;

    public override void Init()
    {
        base.Init();
        _instantiate = this;
    }

    public static void ShowStatic(Card card)
    {
        if (_instantiate == null)
            return;

        if (StaticData.CardsCollection[card.ID].Bought)
        {
            StaticData.NotShowedCards = card.ID;
            LeftButtonPanel.NewCardGain();
        }
        _instantiate._card = card;
        _instantiate.Refresh();
        _instantiate.Show();
    }

    private void Refresh()
    {
        PlayerCardInfo info = StaticData.CardsCollection[_card.ID];
        CardField.sprite = CardList.CardFields[_card.RareType];
        Icon.sprite = _card.Icon;
        Name.text = Localizator.s(_card.Name);
        Description.text = Localizator.s(_card.Description);
        LevelText.text = info.Level.ToString();
        LevelText.gameObject.SetActive(_card.Type != Card.CardType.Skin);

        if (_card.Type == Card.CardType.Skin || info.Level >= Constants.CARD_MAX_LEVEL)
        {
            BarFill.fillAmount = 1;
            FillCount.text = "MAX";
        }
        else
        {
            int need = Constants.CARD_LEVEL_COUNT[info.Level - 1];
            BarFill.fillAmount = (float)info.Count / need;
            FillCount.text = info.Count + "/" + need;
        }

        bool canUpgrade = CanUpgrade(_card);
        for (int i = 0; i < BonusFields.Length; i++)
        {
            BonusFields[i].gameObject.SetActive(i < _card.Bonuses.Length);
            if (i >= _card.Bonuses.Length)
                continue;
            Bonus bonus = _card.Bonuses[i];
            BonusParamIcon icon = BonusIconsList.GetIcon(bonus.Type);
            BonusFields[i].Icon.sprite = icon.Value;
            BonusFields[i].Name.text = Localizator.s(icon.Name);
            float value = BonusValue(bonus, info.Level);
            BonusFields[i].ValueText.text = (value >= 0 ? "+" : "") + value + "%";
            if (canUpgrade && bonus.Increment != 0)
                BonusFields[i].ValueText.text += "<color=green> " + (bonus.Increment >= 0 ? "+" : "") + bonus.Increment + "</color>";
        }

        UpgradeButton.SetActive(canUpgrade);
        if (canUpgrade)
            PriceText.text = UpgradePrice(_card).Value.ToString("F0");
    }

    /// <summary>
    /// Percent points of a card bonus at a card level, as BonusManager adds them.
    /// </summary>
    public static float BonusValue(Bonus bonus, int cardLevel)
    {
        return bonus.Value + bonus.Increment * (cardLevel - 1);
    }

    public static bool CanUpgrade(Card card)
    {
        PlayerCardInfo info = StaticData.CardsCollection[card.ID];
        return info.Bought && card.Type != Card.CardType.Skin && info.Level < Constants.CARD_MAX_LEVEL
               && info.Count >= Constants.CARD_LEVEL_COUNT[info.Level - 1];
    }

    public static Price UpgradePrice(Card card)
    {
        return new Price { Type = PlayerInfo.Param.Money, Value = Constants.CARD_LEVEL_PRICE[StaticData.CardsCollection[card.ID].Level - 1] };
    }

    /// <summary>
    /// Pays the price in Money, spends the cards and raises the level; false when the card cannot
    /// be upgraded or Money is short.
    /// </summary>
    public static bool Upgrade(Card card)
    {
        Price price = UpgradePrice(card);
        if (!CanUpgrade(card) || !PlayerInfo.Check(price))
            return false;
        PlayerInfo.Add(-price);
        LevelUp(card);
        return true;
    }

    private static void LevelUp(Card card)
    {
        PlayerCardInfo info = StaticData.CardsCollection[card.ID];
        info.Count -= Constants.CARD_LEVEL_COUNT[info.Level - 1];
        info.Level++;
        PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.CardLevel);
        StaticData.Save();
        CardEquipWindow.RefreshCardsStatic();
    }

    public void UpgradeCard()
    {
        if (!CanUpgrade(_card))
            return;
        if (!Upgrade(_card))
        {
            Card card = _card;
            MoneyExchangeWindow.Show(UpgradePrice(card), () =>
            {
                LevelUp(card);
                Refresh();
            });
            return;
        }
        Refresh();
    }

    private void OnDestroy()
    {
        _instantiate = null;
    }
}
