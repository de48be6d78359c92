/*
 * Serializable save record for one card: whether it is bought, a count, and a level that starts at
 * 1.
 */
using System;

[Serializable]
public class PlayerCardInfo
{
    public bool Bought;
    public int Count;
    public int Level = 1;
}
