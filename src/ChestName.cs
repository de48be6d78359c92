/*
 * Refers to a chest by name and ID; converting from a string sets Name and leaves ID at 0.
 */
using System;

[Serializable]
public class ChestName {
    public string Name;
    public int ID;

    public static implicit operator ChestName(string value) {
        ChestName name = new ChestName();
        name.Name = value;
        return name;
    }
    public static implicit operator string(ChestName value) {
        return value.Name;
    }
    public static implicit operator int(ChestName value) {
        return value.ID;
    }
}
