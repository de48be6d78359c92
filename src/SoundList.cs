/*
 * A ScriptableObject asset in Resources holds every clip, and Init loads it once into a static
 * dictionary keyed by clip name. SoundManager reads Sounds directly, so Init must have run before
 * any sound plays.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


[CreateAssetMenuAttribute(fileName = "Assets/Resources/SoundList", menuName = "GameConfigs/Base/SoundList", order = 1)]
public class SoundList : ScriptableObject
{
    public AudioClip[] AudioClips;

    public static Dictionary<string, AudioClip> Sounds;

    private static SoundList _instance;

    public static void Init()
    {
        // After the first load, this returns at once, so repeated calls cost nothing.
        if (_instance != null) return;
        _instance = Resources.Load<SoundList>("SoundList");
        Sounds = new Dictionary<string, AudioClip>();
        for (int i = 0; i < _instance.AudioClips.Length; i++)
        {
            // Dictionary.Add throws on a duplicate key, so two clips with the same name stop the
            // load partway.
            Sounds.Add(_instance.AudioClips[i].name, _instance.AudioClips[i]);
        }
    }

    public static List<string> GetSoundNames()
    {
        Init();
        return Sounds.Keys.ToList();
    }

    public static AudioClip GetSound(string name)
    {
        Init();
        // The indexer throws KeyNotFoundException for an unknown name, rather than returning null.
        return Sounds[name];
    }
}
