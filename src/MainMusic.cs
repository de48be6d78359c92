/*
 * Keeps one persistent, looping music player across scenes and offers static play, stop and mute
 * controls. The first instance survives scene loads and binds static delegates to its AudioSource.
 * Later instances hand their clip and volume to it, apply their own playOnAwake setting, then
 * destroy themselves. Volume is on or off: on restores the stored starting volume, off sets zero,
 * and the setting is mirrored in StaticData.Music.
 */
using UnityEngine;

public class MainMusic : MonoBehaviour
{
    AudioSource source;

    public bool playOnAwake;

    /// <summary>
    /// Bound to the surviving instance's source; the static methods throw until the first instance
    /// has awoken.
    /// </summary>
    static System.Action _play;
    static System.Action _stop;
    static System.Action<bool> _setVolume;

    static MainMusic me;

    /// <summary>
    /// Volume to restore when music is on. It is taken from the first source and replaced when a
    /// later scene brings a different clip.
    /// </summary>
    static float _startVol;
    void Awake()
    {
        source = GetComponent<AudioSource>();
        if (me != null)
        {
            // Only a different clip replaces the current one. The same clip is left playing,
            // because Play is only called when nothing is playing.
            if (source != null && me.source.clip != source.clip)
            {
                me.source.clip = source.clip;
                _startVol = source.volume;
            }

            if (playOnAwake && StaticData.Music)
            {
                if (!me.source.isPlaying)
                    Play();
                me.source.volume = _startVol;
            }
            else
                Stop();

            // The duplicate is removed; its settings now live on the surviving instance.
            Destroy(gameObject);
            return;
        }
        if (source == null)
        {
            // With no AudioSource present, a new default one is added, and its volume becomes the
            // restore volume.
            source = gameObject.AddComponent<AudioSource>();
        }
        _startVol = source.volume;
        DontDestroyOnLoad(this);
        source.loop = true;
        me = this;
        InitDelegates();

        if (playOnAwake && StaticData.Music)
            Play();
        else
            Stop();
    }
    public static void Play()
    {
        _play();
    }
    public static void Stop()
    {
        _stop();
    }
    public static void RefreshVolume()
    {
        _setVolume(StaticData.Music);
    }
    public static bool Volume
    {
        get
        {
            return StaticData.Music;
        }
        set
        {
            StaticData.Music = value;
            _setVolume(value);
        }
    }
    private void InitDelegates()
    {
        _play = () => { source.Play(); };
        _stop = () => { source.Stop(); };
        _setVolume = (vol) =>
        {
            if (vol)
                source.volume = _startVol;
            else
                source.volume = 0;
        };
    }
}
