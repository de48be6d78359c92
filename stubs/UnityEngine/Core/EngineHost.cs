// The engine's part that host/ and the tests drive: scene builders, the frame loop, quit/pause and reset (the engine's player loop and scene loading stand in here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float FrameTime = 0.02f;
        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static string active = "", queued;
        static bool inFrame;
        static double fixedAcc;
        const double FixedStep = 0.02f;

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        // Loads at once outside a frame; inside one, at its end (as SceneManager.LoadScene does).
        public static void LoadScene(string name)
        {
            if (inFrame) queued = name; else DoLoad(name);
        }

        public static string ActiveScene { get { return active; } }

        public static void Build(Action build) { Life.Build(build); }

        /// <summary>A key (the phone's back key is Escape) released during one frame.</summary>
        public static void ReleaseKey(KeyCode key)
        {
            Input.released = key;
            try { Step(); } finally { Input.released = null; }
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void RunSeconds(float seconds)
        {
            Step((int)Math.Ceiling(seconds / FrameTime - 1e-4));
        }

        public static IEnumerable<GameObject> Objects
        {
            get { foreach (GameObject go in Life.objects.ToArray()) if (!go.destroyed) yield return go; }
        }

        public static void Quit()
        {
            Life.Send(Objects, m => m.Quit);
            PrefsStore.SaveAll();
        }

        public static void Pause(bool paused) { Life.Send(Objects, m => m.Pause, paused); }

        public static void Reset()
        {
            Life.Clear();
            Coroutines.all.Clear();
            DG.Tweening.TweenRunner.Clear();
            Physics.Clear();
            Json.Clear();
            PrefsStore.ReloadAll();
            Time.Reset();
            loads.Clear();
            queued = null;
            active = "";
            fixedAcc = 0;
            inFrame = false;
        }

        public static void SetField(object target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f == null) continue;
                if (value is IConvertible && !f.FieldType.IsInstanceOfType(value) && !f.FieldType.IsEnum)
                    value = Convert.ChangeType(value, f.FieldType);
                f.SetValue(target, value);
                return;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        internal static void QueueLoad(string name) { queued = name; }

        internal static AsyncOperation LoadAsync(string name)
        {
            var op = new AsyncOperation { scene = name };
            loads.Add(op);
            return op;
        }

        internal static void DoLoad(string name)
        {
            foreach (GameObject go in Life.objects.ToArray())
                if (!go.destroyed && go.tr.parent is null && !go.keep) Life.DestroyNow(go);
            active = name;
            if (scenes.TryGetValue(name, out Action build)) Life.Build(build);
            else Debug.LogError("Scene '" + name + "' couldn't be loaded because it is not registered");
        }

        static void Loads()
        {
            if (queued != null) { string q = queued; queued = null; DoLoad(q); }
            foreach (AsyncOperation op in loads.ToArray())
            {
                if (++op.frames == 1) { op.progress = 0.9f; continue; }
                loads.Remove(op);
                DoLoad(op.scene);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        static void Frame()
        {
            inFrame = true;
            try
            {
                float dt = FrameTime * Time.timeScale;
                Time.frame++;
                Time.unscaledDeltaTime = FrameTime;
                Time.unscaledD += FrameTime;
                Time.timeD += dt;
                Loads();
                Life.StartAll();
                for (fixedAcc += dt; fixedAcc >= FixedStep - 1e-9; fixedAcc -= FixedStep)
                {
                    Time.deltaTime = Time.fixedDeltaTime;
                    Life.Each(m => m.FixedUpdate);
                    Physics.Step(Time.fixedDeltaTime);
                    Coroutines.Run(Coroutines.Phase.Fixed);
                }
                Time.deltaTime = dt;
                Life.StartAll();
                Life.Each(m => m.Update);
                Life.RunInvokes();
                Coroutines.Run(Coroutines.Phase.Update);
                DG.Tweening.TweenRunner.Tick(dt, FrameTime);
                Life.Each(m => m.LateUpdate);
                Coroutines.Run(Coroutines.Phase.End);
                Life.FlushDestroys();
                Life.behaviours.RemoveAll(m => m.destroyed);
                if (queued != null) { string q = queued; queued = null; DoLoad(q); }
            }
            finally { inFrame = false; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { EngineHost.QueueLoad(sceneName); }
        /// <summary>
        /// Completes at the start of the second frame after the call, with progress 0.9 in between;
        /// there is no allowSceneActivation to hold it back, as Unity offers.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineHost.LoadAsync(sceneName); }
        public static Scene GetActiveScene() { return new Scene(EngineHost.ActiveScene); }
    }
}
