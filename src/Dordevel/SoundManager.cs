/*
 * Provides a persistent sound service: one looping music source plus a pool of one-shot sources
 * under a single manager object, all driven through static calls. Every public call first makes
 * sure the manager exists, creating it on demand if needed. Clips are looked up by name in
 * SoundList.Sounds, so that dictionary must be filled before anything plays. Volumes are kept in
 * static fields and in PlayerPrefs under "soundLevel" and "musicLevel", and are applied to the
 * music source and the pool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

namespace Dordevel
{
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Set by GenerateManager, either to an object already in the scene or to a new one.
        /// </summary>
        static SoundManager instance;
        /// <summary>
        /// Pool of effect sources; a source counts as free while its GameObject is inactive.
        /// </summary>
        public ListIteratorBehaivor<AudioSource> Sources;
        public AudioSource MusicSource;

        /// <summary>
        /// Cached volume levels, loaded from PlayerPrefs in GenerateManager and changed by the
        /// setters.
        /// </summary>
        static float _soundVolume;
        static float _musicVolume;

        void Awake()
        {
            MusicSource = new GameObject("MusicSource").AddComponent<AudioSource>();
            MusicSource.transform.parent = transform;
            MusicSource.playOnAwake = false;
            MusicSource.loop = true;

            Sources = new ListIteratorBehaivor<AudioSource>();
            // Builds the pool before GenerateManager runs, so SetSoundLevel applies the saved
            // volume to all 20 sources.
            for (int i = 0; i < 20; i++)
            {
                var source = new GameObject("AudioSource" + i).AddComponent<AudioSource>();
                source.transform.parent = transform;
                source.playOnAwake = false;
                // Sources start inactive, which is what marks them as free for GetSource.
                source.gameObject.SetActive(false);
                source.rolloffMode = AudioRolloffMode.Linear;
                Sources.list.Add(source);
            }
            GenerateManager();
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Finds or creates the manager, then reloads both saved levels (default 1) and applies
        /// them; this also runs on every Awake.
        /// </summary>
        public static void GenerateManager()
        {
            if (instance == null)
            {
                // Adding a SoundManager below runs its Awake at once, which builds the pool before
                // this method continues.
                instance = FindObjectOfType<SoundManager>();
                if (instance == null)
                    instance = new GameObject
                    {
                        name = "SoundManager"
                    }.AddComponent<SoundManager>();
            }
            _soundVolume = PlayerPrefs.GetFloat("soundLevel", 1);
            _musicVolume = PlayerPrefs.GetFloat("musicLevel", 1);

            SetMusicLevel(_musicVolume);
            SetSoundLevel(_soundVolume);
        }

        /// <summary>
        /// Takes the next source from the pool; if that one is still playing, a new source is added
        /// to the pool and returned instead, so the pool grows under load.
        /// </summary>
        static AudioSource GetSource()
        {
            if (instance == null)
                GenerateManager();

            if (instance != null)
            {
                AudioSource source = instance.Sources.next;
                if (source.isActiveAndEnabled)
                {
                    // The new source is named after the current pool count, e.g. "AudioSource20"
                    // for the first extra source after the initial 20.
                    var newSource = new GameObject("AudioSource" + instance.Sources.count).AddComponent<AudioSource>();
                    newSource.transform.parent = instance.transform;
                    newSource.playOnAwake = false;

                    // Reads the saved level, not _soundVolume, so the extra source matches
                    // whatever SetSoundLevel last stored.
                    newSource.volume = PlayerPrefs.GetFloat("soundLevel", 1);

                    instance.Sources.list.Add(newSource);
                    source = newSource;
                }
                return source;
            }
            return null;
        }

        public static void StopMusic()
        {
            if (instance == null)
                GenerateManager();
            if (instance == null)
                return;

            instance.MusicSource.Stop();
        }

        public static void PlayMusic(string name)
        {
            if (instance == null)
                GenerateManager();
            if (instance == null)
                return;
            // Throws if the name is not a key in SoundList.Sounds.
            instance.MusicSource.clip = SoundList.Sounds[name];
            instance.MusicSource.Play();
        }

        /// <summary>
        /// Plays a 2D sound (spatialBlend 0) and returns its source so the caller can stop or
        /// change it.
        /// </summary>
        public static AudioSource Play(string name, bool loop = false)
        {
            AudioSource source = GetSource();
            if (source == null)
                return null;
            source.spatialBlend = 0;
            source.loop = loop;
            source.clip = SoundList.Sounds[name];
            if (!loop)
                DOVirtual.DelayedCall(source.clip.length, () => { source.gameObject.SetActive(false); });
            source.gameObject.SetActive(true);
            source.Play();
            return source;
        }

        /// <summary>
        /// Same as the 2D overload, but places the source at position and makes it fully 3D
        /// (spatialBlend 1).
        /// </summary>
        public static AudioSource Play(string name, Vector3 position, bool loop = false)
        {
            AudioSource source = GetSource();
            if (source == null)
                return null;
            source.transform.position = position;
            source.spatialBlend = 1;
            source.loop = loop;
            source.clip = SoundList.Sounds[name];
            if (!loop)
                DOVirtual.DelayedCall(source.clip.length, () => { source.gameObject.SetActive(false); });
            source.gameObject.SetActive(true);
            source.Play();
            return source;
        }

        /// <summary>
        /// Does nothing, not even saving, until the manager and its music source exist.
        /// </summary>
        public static void SetMusicLevel(float value)
        {
            if (instance != null && instance.MusicSource != null)
            {
                _musicVolume = value;
                PlayerPrefs.SetFloat("musicLevel", value);
                instance.MusicSource.volume = value;
            }
        }

        /// <summary>
        /// Stores the level, saves it and applies it to every pooled source, including ones
        /// GetSource added; the music source is not touched here.
        /// </summary>
        public static void SetSoundLevel(float value)
        {
            if (instance != null && instance.Sources != null)
            {
                _soundVolume = value;
                PlayerPrefs.SetFloat("soundLevel", value);
                for (int i = 0; i < instance.Sources.count; i++)
                {
                    instance.Sources.list[i].volume = value;
                }
            }
        }

        public static float GetMusicLevel()
        {
            return _musicVolume;
        }

        public static float GetSoundLevel()
        {
            return _soundVolume;
        }
        /// <summary>
        /// Picks one name at random; Random.Range with ints excludes the upper bound, so for 3
        /// names the index is 0, 1 or 2.
        /// </summary>
        public static AudioSource Play(SoundName[] soundNames, Vector3 position, bool loop = false)
        {
            if (soundNames == null || soundNames.Length < 1)
                return null;
            else
            {
                if (soundNames.Length == 1)
                    return Play(soundNames[0].Name, position, loop);
                else
                    return Play(soundNames[Random.Range(0, soundNames.Length)].Name, position, loop);
            }
        }

        public static AudioSource Play(SoundName soundName, Vector3 position, bool loop = false)
        {
            return Play(soundName.Name, position, loop);
        }

        /// <summary>
        /// 2D version of the random pick; null or empty arrays return null without playing
        /// anything.
        /// </summary>
        public static AudioSource Play(SoundName[] soundNames, bool loop = false)
        {
            if (soundNames == null || soundNames.Length < 1)
                return null;
            else
            {
                if (soundNames.Length == 1)
                    return Play(soundNames[0].Name, loop);
                else
                    return Play(soundNames[Random.Range(0, soundNames.Length)].Name, loop);
            }
        }

        public static AudioSource Play(SoundName soundName, bool loop = false)
        {
            return Play(soundName.Name, loop);
        }

        public static void PlayMusic(SoundName name)
        {
            PlayMusic(name.Name);
        }
    }
}
