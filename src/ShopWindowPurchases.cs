/*
 * Defines the serialisable shop entries for purchases, cards and chests, and an asset that loads
 * the shop setup from Resources once and exposes it through static lists. Purchases and chests
 * come from the asset, sorted by ID. The five shop cards are rolled, not set up in the asset.
 * LoadCards either reuses the card ids saved in SPlayerPrefs or rolls new ones when
 * SynchronizedTime.DaysPlayed has passed the saved day. GenerateCards picks and saves the ids and
 * passes them to SetCards, which builds priced entries grouped by rarity. Init must run before the
 * static accessors read these lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class ShopWindowPurchases
{
	public string Name;
	public int ID;
	public bool AdVideo;
	public Sprite Icon;
	public string Description;
	public Sprite DescriptionIcon;
	public Price PurchaseReward;
}

[System.Serializable]
public class ShopWindowCard
{
	public string Name;
	public int ID;
	public bool AdVideo;
	public CardName CardName;
	public string Description;
	public Price Price;
}

[System.Serializable]
public class ShopWindowChest
{
	public string Name;
	public int ID;
	public bool AdVideo;
	public ChestName ChestName;
	public string Description;
	public Price Price;
}

[CreateAssetMenu(fileName = "Assets/Resources/ShopWindowPurchases", menuName = "GameConfigs/Base/ShopWindowPurchases", order = 1)]
public class ShopWindowPurchasesList : ScriptableObject
{

    /// <summary>
    /// Set by the first Init and used as the guard that stops Init running twice.
    /// </summary>
    private static ShopWindowPurchasesList _current;
    
    public List<ShopWindowPurchases> purchases;
    public List<ShopWindowChest> chests;
    public Sprite silverSprite;
    public Sprite goldSprite;
    public Sprite expSprite;

    public static Dictionary<PlayerInfo.Param, Sprite> ParamSprites;
    public static List<ShopWindowPurchases> Purchases;
    public static List<ShopWindowCard> Cards;
    public static List<ShopWindowChest> Chests;

    public static int PurchasesCount { get { return Purchases.Count; } }
    public static List<ShopWindowPurchases> PurchasesList { get { return Purchases; } }

    /// <summary>
    /// The DaysPlayed value at the last card roll or load. LoadCards and RefreshCards compare
    /// against it.
    /// </summary>
    private static int _lastDayUpdate;

    public static void Init()
    {
        if (_current != null)
            return;

        _current = Resources.Load<ShopWindowPurchasesList>("ShopWindowPurchases");
        _current.OrderByID();

        LoadCards();

        // A second Init never gets this far, so these Add calls can't hit duplicate keys.
        ParamSprites = new Dictionary<PlayerInfo.Param, Sprite>();
        ParamSprites.Add(PlayerInfo.Param.Money, _current.silverSprite);
        ParamSprites.Add(PlayerInfo.Param.PremiumMoney, _current.goldSprite);
        ParamSprites.Add(PlayerInfo.Param.Experience, _current.expSprite);
    }

    public static void LoadCards()
    {
        if (SPlayerPrefs.HasKey("ShopCards"))
        {
            // If the day is missing it defaults to -1, which forces a new roll whenever DaysPlayed
            // is 0 or more.
            _lastDayUpdate = SPlayerPrefs.GetInt("ShopCardsGenerateDay", -1);

            if (_lastDayUpdate < SynchronizedTime.DaysPlayed)
                GenerateCards();
            else
                SetCards(StaticData.LoadPrefData<int[]>("ShopCards", true));
        }
        else
            GenerateCards();
    }

    /// <summary>
    /// Uses the cached day with no read from prefs, so cards are rolled again only after the day
    /// counter moves past the last roll or load.
    /// </summary>
    public static void RefreshCards()
    {
        if (_lastDayUpdate < SynchronizedTime.DaysPlayed)
            GenerateCards();
    }

    private static void GenerateCards()
    {                
        // Rare-chance multiplier carried from one roll to the next. It starts at 1, goes back to 1
        // after a rare card, and otherwise rises by one. With 3 the chance per slot is 0.065 × 3 =
        // 0.195. From 16 upward, 1 − 0.065 × chanceMod falls below 0, so every slot comes out
        // rare.
        int chanceMod = SPlayerPrefs.GetInt("ShopRareCardChance", 1);
        bool gotRare = false;

        int[] cardsID = new int[5];

        List<int> simpleCards = CardList.Cards.Where(x => x.RareType == Card.CardRare.Simple).Select(x => x.ID).ToList();
        List<int> rareCards = CardList.Cards.Where(x => x.RareType == Card.CardRare.Rare).Select(x => x.ID).ToList();

        // Each card picked is removed from its pool, so no card appears twice. The pools must
        // therefore hold enough cards for all five slots: up to five simple ones and one rare one
        // for each rare roll. A rare pick sets chanceMod back to 1 for the slots still to come.
        for (int i = 0; i < cardsID.Length; i++ )
        {
            // Random.value lies between 0 and 1, so the chance of a rare card is about
            // SHOP_CARD_GENERATE_RARE_CHANCE × chanceMod. With chanceMod 1 that is 0.065.
            if (Random.value > 1 - (Constants.SHOP_CARD_GENERATE_RARE_CHANCE * chanceMod))
            {
                int cardIndex = Random.Range(0, rareCards.Count);
                cardsID[i] = rareCards[cardIndex];
                rareCards.RemoveAt(cardIndex);
                chanceMod = 1;
                gotRare = true;
            }
            else
            {
                int cardIndex = Random.Range(0, simpleCards.Count);
                cardsID[i] = simpleCards[cardIndex];
                simpleCards.RemoveAt(cardIndex);
            }
        }

        SetCards(cardsID);

        // The day, the ids and the next multiplier are saved together so that LoadCards rebuilds
        // this same set until the day changes. The multiplier saved is 1 after a rare card, and
        // otherwise one higher than before.
        _lastDayUpdate = SynchronizedTime.DaysPlayed;
        SPlayerPrefs.SetInt("ShopCardsGenerateDay", _lastDayUpdate);
        StaticData.SavePrefData("ShopCards", cardsID, true);
        SPlayerPrefs.SetInt("ShopRareCardChance", gotRare ? 1 : chanceMod + 1);

        // Clears the NewCardShowed flag in both plain PlayerPrefs and ShopWindow.
        PlayerPrefs.SetInt("NewCardShowed", 0);
        ShopWindow.NewCardShowed = false;
    }

    /// <summary>
    /// Renumbers the remaining cards 0 to n−1 so each ID stays equal to its place in the list, then
    /// saves the smaller set under ShopCards. The saved day stays the same, so the smaller set
    /// lasts until the next roll.
    /// </summary>
    public static void RemoveCard(ShopWindowCard card)
    {
        if (Cards.Contains(card))
        {
            Cards.Remove(card);

            for (int i = 0; i < Cards.Count; i++)
            {
                Cards[i].ID = i;
            }

            // CardName.ID is an index into CardList.Cards, and the value saved is that card's ID,
            // the same as GenerateCards saves.
            StaticData.SavePrefData("ShopCards", Cards.Select(x => CardList.Cards[x.CardName.ID].ID).ToArray(), true);
        }        
    }

    /// <summary>
    /// Fills Cards in four passes by rarity: simple at 1000 Money, then rare at 15, epic at 60 and
    /// legendary at 200 PremiumMoney. Each entry's ID is its place in the list. For example, ids
    /// for [rare A, simple B] give B with ID 0, then A with ID 1. Cards of any other rarity are
    /// dropped. Each value in cardsID is used directly as an index into CardList.Cards.
    /// </summary>
    private static void SetCards(int[] cardsID)
    {
        Cards = new List<ShopWindowCard>();

        for (int i = 0; i < cardsID.Length; i++)
        {
            if (CardList.Cards[cardsID[i]].RareType == Card.CardRare.Simple)
            {
                Cards.Add(new ShopWindowCard()
                {
                    ID = Cards.Count,
                    AdVideo = false,
                    CardName = new CardName()
                    {
                        ID = cardsID[i],
                        Name = CardList.Cards[cardsID[i]].Name
                    },
                    Description = string.Empty,
                    Name = string.Empty,
                    Price = new Price()
                    {
                        Type = PlayerInfo.Param.Money,
                        Value = 1000
                    }
                });
            }
        }

        for (int i = 0; i < cardsID.Length; i++)
        {
            if (CardList.Cards[cardsID[i]].RareType == Card.CardRare.Rare)
            {
                Cards.Add(new ShopWindowCard()
                {
                    ID = Cards.Count,
                    AdVideo = false,
                    CardName = new CardName()
                    {
                        ID = cardsID[i],
                        Name = CardList.Cards[cardsID[i]].Name
                    },
                    Description = string.Empty,
                    Name = string.Empty,
                    Price = new Price()
                    {
                        Type = PlayerInfo.Param.PremiumMoney,
                        Value = 15
                    }
                });
            }
        }

        for (int i = 0; i < cardsID.Length; i++)
        {
            if (CardList.Cards[cardsID[i]].RareType == Card.CardRare.Epic)
            {
                Cards.Add(new ShopWindowCard()
                {
                    ID = Cards.Count,
                    AdVideo = false,
                    CardName = new CardName()
                    {
                        ID = cardsID[i],
                        Name = CardList.Cards[cardsID[i]].Name
                    },
                    Description = string.Empty,
                    Name = string.Empty,
                    Price = new Price()
                    {
                        Type = PlayerInfo.Param.PremiumMoney,
                        Value = 60
                    }
                });
            }
        }

        for (int i = 0; i < cardsID.Length; i++)
        {
            if (CardList.Cards[cardsID[i]].RareType == Card.CardRare.Legendary)
            {
                Cards.Add(new ShopWindowCard()
                {
                    ID = Cards.Count,
                    AdVideo = false,
                    CardName = new CardName()
                    {
                        ID = cardsID[i],
                        Name = CardList.Cards[cardsID[i]].Name
                    },
                    Description = string.Empty,
                    Name = string.Empty,
                    Price = new Price()
                    {
                        Type = PlayerInfo.Param.PremiumMoney,
                        Value = 200
                    }
                });
            }
        }        
    }

    private void OrderByID()
    {
        // OrderBy is a stable sort, so entries with equal IDs keep their order from the asset.
        Purchases = purchases.OrderBy(x => x.ID).ToList();
        Chests = chests.OrderBy(x => x.ID).ToList();
    }

    public static ShopWindowPurchases GetPurchases(int id)
    {
        // Returns the first entry with that ID, or null if there is none.
        return Purchases.FirstOrDefault(x => x.ID == id);
    }

    public static ShopWindowPurchases GetPurchases(string name)
    {
        // Compares names exactly (ordinal, case-sensitive) and returns null when nothing matches.
        return Purchases.FirstOrDefault(x => x.Name == name);
    }
}
