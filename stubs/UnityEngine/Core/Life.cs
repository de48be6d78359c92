// Stand-in for the Unity engine's script lifecycle: messages found by reflection, activation, destruction and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Life
    {
        internal sealed class Msgs
        {
            internal MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy,
                Quit, Pause, TriggerEnter, TriggerExit;
        }

        sealed class Inv { internal MonoBehaviour m; internal string name; internal double due; internal float rate; internal int frame; internal bool gone; }

        internal const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Inv> invokes = new List<Inv>();
        static readonly Dictionary<Type, Msgs> cache = new Dictionary<Type, Msgs>();
        internal static int building, makingAsset;

        // The most derived method of that name and arity, of any access, below MonoBehaviour.
        internal static MethodInfo Find(Type t, string name, int args)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(All))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length == args) return mi;
            return null;
        }

        static Msgs For(Type t)
        {
            if (!cache.TryGetValue(t, out Msgs m))
                cache[t] = m = new Msgs
                {
                    Awake = Find(t, "Awake", 0), OnEnable = Find(t, "OnEnable", 0), Start = Find(t, "Start", 0),
                    Update = Find(t, "Update", 0), FixedUpdate = Find(t, "FixedUpdate", 0), LateUpdate = Find(t, "LateUpdate", 0),
                    OnDisable = Find(t, "OnDisable", 0), OnDestroy = Find(t, "OnDestroy", 0),
                    Quit = Find(t, "OnApplicationQuit", 0), Pause = Find(t, "OnApplicationPause", 1),
                    TriggerEnter = Find(t, "OnTriggerEnter", 1), TriggerExit = Find(t, "OnTriggerExit", 1),
                };
            return m;
        }

        // Runs a message; like the engine, an exception is logged and the frame goes on.
        internal static object Call(MonoBehaviour m, MethodInfo mi, params object[] args)
        {
            if (mi == null) return null;
            try { return mi.Invoke(m, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogError(e); return null; }
        }

        internal static object CallByName(MonoBehaviour m, string name)
        {
            MethodInfo mi = Find(m.GetType(), name, 0);
            if (mi == null) Debug.LogError("Method " + m.GetType().Name + "." + name + " not found");
            return Call(m, mi);
        }

        internal static void Register(Component c)
        {
            if (c.go.asset || c.destroyed || !(c is MonoBehaviour m)) return;
            m.live = true;
            m.msgs = For(m.GetType());
            behaviours.Add(m);
            if (building > 0) { m.deferred = true; pending.Add(m); }
            else Activate(m);
        }

        internal static void Activate(MonoBehaviour m)
        {
            if (!m.live || m.deferred || m.destroyed || !m.go.activeInHierarchy) return;
            if (!m.awoken) { m.awoken = true; Call(m, m.msgs.Awake); }
            if (m._enabled && !m.on && !m.destroyed && m.go.activeInHierarchy) { m.on = true; Call(m, m.msgs.OnEnable); }
        }

        internal static void Deactivate(MonoBehaviour m)
        {
            if (m.on) { m.on = false; Call(m, m.msgs.OnDisable); }
        }

        static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform c in go.tr.children.ToArray()) Subtree(c.go, into);
        }

        static IEnumerable<MonoBehaviour> Scripts(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour m && m.live) yield return m;
        }

        internal static void ActiveChanged(GameObject root)
        {
            var all = new List<GameObject>();
            Subtree(root, all);
            foreach (GameObject go in all)
                foreach (MonoBehaviour m in Scripts(go))
                    if (go.activeInHierarchy) Activate(m);
                    else { Deactivate(m); Coroutines.StopAll(m); }
        }

        // Build mode: components made inside wait; then placeholders, then Awake/OnEnable for all.
        internal static void Build(Action build)
        {
            building++;
            try { build(); }
            finally
            {
                try { if (building == 1) for (int i = 0; i < pending.Count; i++) Json.Placeholders(pending[i]); }
                finally { building--; }
                if (building == 0)
                {
                    MonoBehaviour[] list = pending.ToArray();
                    pending.Clear();
                    foreach (MonoBehaviour m in list) m.deferred = false;
                    foreach (MonoBehaviour m in list) Activate(m);
                }
            }
        }

        internal static void QueueDestroy(Object o)
        {
            if (o != null && !toDestroy.Contains(o)) toDestroy.Add(o);
        }

        internal static void FlushDestroys()
        {
            while (toDestroy.Count > 0)
            {
                Object[] l = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in l) DestroyNow(o);
            }
        }

        static void Ending(MonoBehaviour m)
        {
            Coroutines.StopAll(m);
            CancelInvoke(m);
            if (m.awoken) Call(m, m.msgs.OnDestroy);
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go)
            {
                if (go.asset) return;
                var all = new List<GameObject>();
                Subtree(go, all);
                foreach (GameObject g in all) foreach (MonoBehaviour m in Scripts(g)) Deactivate(m);
                foreach (GameObject g in all) foreach (MonoBehaviour m in Scripts(g)) Ending(m);
                go.tr._parent?.children.Remove(go.tr);
                go.tr._parent = null;
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                    objects.Remove(g);
                }
            }
            else if (o is Component c)
            {
                // A Transform is silently kept; Unity logs an error when asked to destroy one.
                if (c is Transform || c.go.asset) return;
                if (c is MonoBehaviour m && m.live) { Deactivate(m); Ending(m); }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        internal static void AddInvoke(MonoBehaviour m, string name, float time, float rate)
        {
            invokes.Add(new Inv { m = m, name = name, due = Time.timeD + time, rate = rate, frame = Time.frame });
        }

        internal static void CancelInvoke(MonoBehaviour m)
        {
            foreach (Inv i in invokes) if (i.m == (object)m) i.gone = true;
        }

        internal static void RunInvokes()
        {
            foreach (Inv i in invokes.ToArray())
            {
                if (i.gone || i.m.destroyed) { i.gone = true; continue; }
                if (i.frame == Time.frame || Time.timeD + 1e-5 < i.due) continue;
                if (i.rate > 0f) i.due += i.rate; else i.gone = true;
                CallByName(i.m, i.name);
            }
            invokes.RemoveAll(i => i.gone);
        }

        // Runs one message on every started, enabled script (Update, FixedUpdate, LateUpdate).
        internal static void Each(Func<Msgs, MethodInfo> which)
        {
            foreach (MonoBehaviour m in behaviours.ToArray())
            {
                MethodInfo mi = which(m.msgs);
                if (mi != null && m.on && m.started && !m.destroyed) Call(m, mi);
            }
        }

        internal static void StartAll()
        {
            foreach (MonoBehaviour m in behaviours.ToArray())
            {
                if (!m.on || m.started || m.destroyed) continue;
                m.started = true;
                if (Call(m, m.msgs.Start) is IEnumerator e) m.StartCoroutine(e);
            }
        }

        // Sends a message with arguments to every awake script (application and trigger messages).
        internal static void Send(IEnumerable<GameObject> gos, Func<Msgs, MethodInfo> which, params object[] args)
        {
            foreach (GameObject go in gos)
                foreach (MonoBehaviour m in Scripts(go))
                    if (m.awoken && !m.destroyed) Call(m, which(m.msgs), args);
        }

        internal static void Clear()
        {
            foreach (GameObject go in objects.ToArray()) if (go.tr.parent is null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            pending.Clear();
            toDestroy.Clear();
            invokes.Clear();
            building = makingAsset = 0;
        }
    }
}
