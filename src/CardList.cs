/*
 * Loads the card list resource once and exposes the cards sorted by ID, plus one frame sprite per
 * rarity. Other code indexes Cards by position, so a card's position matches its ID only when IDs
 * run from 0 without gaps.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/CardList", menuName = "GameConfigs/Base/CardList", order = 1)]
public class CardList : ScriptableObject {
    public static List<Card> Cards { get; private set; }

    private static CardList _current;
    public List<Card> items;

    public Sprite SimpleCardField;
    public Sprite RareCardField;
    public Sprite EpicCardField;
    public Sprite LegendaryCardField;

    public static Dictionary<Card.CardRare, Sprite> CardFields;

    public static void Init() {
        if (_current != null) {
            return;
        }

        _current = Resources.Load<CardList>("CardList");
        // Sorting makes list position follow ID order, whatever order the asset stores the cards
        // in.
        Cards = _current.items.OrderBy(x => x.ID).ToList();

        CardFields = new Dictionary<Card.CardRare, Sprite>();
        CardFields.Add(Card.CardRare.Simple, _current.SimpleCardField);
        CardFields.Add(Card.CardRare.Rare, _current.RareCardField);
        CardFields.Add(Card.CardRare.Epic, _current.EpicCardField);
        CardFields.Add(Card.CardRare.Legendary, _current.LegendaryCardField);
    }

    /// <summary>
    /// Получить список названий карт
    /// </summary>
    public static List<string> GetCardNames() {
        // Calls Init itself, so it works before anything else has loaded the list.
        Init();
        return Cards.Select(card => card.Name).ToList();
    }

    /// <summary>
    /// Получить карту по её названию
    /// </summary>
    public static Card GetCardId(string name) {
        Init();
        // Returns null when no name matches, and the first card when names repeat.
        return Cards.FirstOrDefault(x => x.Name == name);
    }
    
    public static List<int> ArmorCards = new List<int>
    {
        28,
        17,
        15
    };
}
