/*
 * Refers to a card by name and ID; a string converts to one with only Name set and ID left at 0.
 */
using System;

[Serializable]
public class CardName {
    public string Name;
    public int ID;

    public static implicit operator CardName(string value) {
        CardName name = new CardName();
        name.Name = value;
        return name;
    }
    public static implicit operator string(CardName value) {
        return value.Name;
    }
    public static implicit operator int(CardName value) {
        return value.ID;
    }
}
