// Stand-in for the Unity engine's GameObject, Component, Behaviour, MonoBehaviour and CanvasGroup: components, activation, messages, coroutines, invokes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool selfActive = true, asset, keep;
        public int layer;
        /// <summary>
        /// Takes any string, while Unity rejects a tag that is not defined.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            asset = Life.makingAsset > 0;
            tr = (Transform)AddRaw(typeof(Transform));
            if (!asset) Life.objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return tr; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy { get { return selfActive && (tr.parent is null || tr.parent.go.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            if (was != activeInHierarchy) Life.ActiveChanged(this);
        }

        // Makes a component without lifecycle (views, clones, the Transform).
        internal Component AddRaw(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponent(Type t)
        {
            if (t == typeof(Transform)) return tr;
            if (t == typeof(RectTransform))
            {
                if (!(tr is RectTransform)) tr.ReplaceWith((RectTransform)AddRaw(t));
                return tr;
            }
            Component c = AddRaw(t);
            Life.Register(c);
            return c;
        }

        internal Component Get(Type t)
        {
            foreach (Component c in components) if (t.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (Component c in components) if (c is T t) l.Add(t);
            return l.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(l, includeInactive);
            return l.ToArray();
        }

        void Collect<T>(List<T> l, bool inactive)
        {
            if (!inactive && !activeInHierarchy) return;
            foreach (Component c in components) if (c is T t) l.Add(t);
            foreach (Transform ch in tr.children) ch.go.Collect(l, inactive);
        }

        public T GetComponentInParent<T>()
        {
            // Walks the parents whether active or not; Unity's parameterless call returns only
            // components on active objects.
            for (Transform t = tr; !(t is null); t = t.parent)
            {
                T c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        // Calls the method on every script of an active object, enabled or not.
        public void SendMessage(string methodName)
        {
            if (!activeInHierarchy) return;
            bool found = false;
            foreach (Component c in components.ToArray())
            {
                System.Reflection.MethodInfo mi = c is MonoBehaviour m ? Life.Find(m.GetType(), methodName, 0) : null;
                if (mi != null) { found = true; Life.Call((MonoBehaviour)c, mi); }
            }
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.tr; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour m) { if (value) Life.Activate(m); else Life.Deactivate(m); }
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool live, deferred, awoken, started, on;
        internal Life.Msgs msgs;

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }
        public Coroutine StartCoroutine(string methodName) { return Coroutines.Start(this, Life.CallByName(this, methodName) as IEnumerator); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }
        public void Invoke(string methodName, float time) { Life.AddInvoke(this, methodName, time, 0f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Life.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Life.CancelInvoke(this); }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
