// Stand-in for the Unity engine's coroutines, yield instructions, Time, AsyncOperation and WWW.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        internal int frames;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    // A real HTTP GET on a background task; GAME_HOSTS ("host=127.0.0.1:port,...") redirects host names.
    public class WWW : YieldInstruction
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        volatile bool done;
        string _text = "", _error;

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage r = await http.GetAsync(Redirect(url));
                    _text = await r.Content.ReadAsStringAsync();
                    if (!r.IsSuccessStatusCode) _error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e) { _error = e.Message; }
                done = true;
            });
        }

        public bool isDone { get { return done; } }
        public string text { get { return _text; } }
        public string error { get { return _error; } }

        static string Redirect(string url)
        {
            string hosts = Environment.GetEnvironmentVariable("GAME_HOSTS");
            var u = new UriBuilder(url);
            foreach (string pair in (hosts ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=');
                if (kv.Length != 2 || !string.Equals(kv[0].Trim(), u.Host, StringComparison.OrdinalIgnoreCase)) continue;
                string[] hp = kv[1].Trim().Split(':');
                u.Host = hp[0];
                if (hp.Length > 1) u.Port = int.Parse(hp[1]);
                return u.Uri.ToString();
            }
            return url;
        }
    }

    public static class Time
    {
        internal static double timeD, unscaledD;
        internal static int frame;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 and read-only here, while Unity lets scripts set it.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
        /// <summary>
        /// The whole frame's step is added before the fixed steps run, so FixedUpdate reads the
        /// frame's time here; Unity reports the fixed step's time inside FixedUpdate.
        /// </summary>
        public static float time { get { return (float)timeD; } }
        public static float unscaledTime { get { return (float)unscaledD; } }
        /// <summary>
        /// Counts only simulated frames, the same as unscaledTime, unlike Unity's wall-clock time
        /// since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)unscaledD; } }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            timeD = unscaledD = 0;
            frame = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
        }
    }

    internal static class Coroutines
    {
        internal enum Phase { Update, Fixed, End }
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour m, IEnumerator e)
        {
            if (e == null) return null;
            if (!m.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + m.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = m };
            c.stack.Push(e);
            all.Add(c);
            Resume(c);
            return c;
        }

        internal static void StopAll(MonoBehaviour m)
        {
            foreach (Coroutine c in all) if (ReferenceEquals(c.owner, m)) c.done = true;
        }

        // Runs the coroutine to its next yield; a nested IEnumerator runs inside it at once.
        static void Resume(Coroutine c)
        {
            c.frame = Time.frame;
            c.wait = null;
            try
            {
                while (!c.done)
                {
                    IEnumerator top = c.stack.Peek();
                    if (!top.MoveNext())
                    {
                        c.stack.Pop();
                        if (c.stack.Count == 0) c.done = true;
                        continue;
                    }
                    object y = top.Current;
                    if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
                    c.wait = y;
                    if (y is WaitForSeconds w) c.until = Time.timeD + w.seconds;
                    else if (y is WaitForSecondsRealtime r) c.until = Time.unscaledD + r.seconds;
                    return;
                }
            }
            catch (Exception e) { c.done = true; Debug.LogError(e); }
        }

        static Phase PhaseOf(object wait)
        {
            return wait is WaitForFixedUpdate ? Phase.Fixed : wait is WaitForEndOfFrame ? Phase.End : Phase.Update;
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.timeD + 1e-5 >= c.until;
                case WaitForSecondsRealtime _: return Time.unscaledD + 1e-5 >= c.until;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case WWW www: return www.isDone;
                default: return true; // null, a number, anything else: the next frame
            }
        }

        internal static void Run(Phase p)
        {
            foreach (Coroutine c in all.ToArray())
            {
                if (c.done || c.owner.destroyed) { c.done = true; continue; }
                if (PhaseOf(c.wait) != p || (p == Phase.Update && c.frame == Time.frame) || !Ready(c)) continue;
                Resume(c);
            }
            all.RemoveAll(c => c.done);
        }
    }
}
