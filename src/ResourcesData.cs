/*
 * Holds static lookup dictionaries for audio clips, sprites and player-parameter sprites. Init
 * creates them empty exactly once, calling LoadAudio and then LoadSprites.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ResourcesData
{
	public static Dictionary<string, AudioClip> Audio;

    public static Dictionary<string, Sprite> Sprites;

    public static Dictionary<PlayerInfo.Param, Sprite> PlayerInfoParam;

	private static bool _loaded;
	
	public static void Init()
    {
		if (_loaded)
			return;

        LoadAudio();
        LoadSprites();
		
		_loaded = true;
    }

    public static void LoadAudio()
	{
		Audio = new Dictionary<string, AudioClip>();

	}

    public static void LoadSprites()
    {
        Sprites = new Dictionary<string, Sprite>();
        PlayerInfoParam = new Dictionary<PlayerInfo.Param, Sprite>();

		// This replaces the Audio dictionary that LoadAudio has just made, so audio must be added
		// only after LoadSprites has run.
		Audio = new Dictionary<string, AudioClip>();

    }
}
