/*
 * Wraps a clip name in a serializable class, so it can be set in the inspector, and converts to
 * and from string implicitly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SoundName
{
    public string Name;

    public static implicit operator SoundName(string value)
    {
        var result = new SoundName();
        result.Name = value;
        return result;
    }

    /// <summary>
    /// Throws NullReferenceException when the SoundName itself is null.
    /// </summary>
    public static implicit operator string(SoundName value)
    {
        return value.Name;
    }
}
