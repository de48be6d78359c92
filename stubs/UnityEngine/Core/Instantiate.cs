// Stand-in for the Unity engine's Instantiate: clones a GameObject with its children and components, references inside pointed at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Json.Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject src = original as GameObject ?? ((Component)original).go;
            var pairs = new List<(Component, Component)>();
            GameObject root = Copy(src, null, map, pairs);
            if (parent is null) { root.tr.position = src.tr.position; root.tr.rotation = src.tr.rotation; }
            else root.tr.SetParent(parent, false);
            root.name = src.name + "(Clone)";
            foreach ((Component s, Component d) in pairs)
            {
                CopyFields(s, d, map);
                if (s is Behaviour b) ((Behaviour)d)._enabled = b._enabled;
            }
            foreach ((Component s, Component d) in pairs) Life.Register(d);
            return (Object)map[original];
        }

        static GameObject Copy(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name) { layer = src.layer, tag = src.tag, selfActive = src.selfActive };
            if (src.tr is RectTransform) dst.AddComponent<RectTransform>();
            if (!(parent is null)) dst.tr.SetParent(parent, false);
            dst.tr.CopyLocal(src.tr);
            map[src] = dst;
            map[src.tr] = dst.tr;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component d = dst.AddRaw(c.GetType());
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (Transform ch in src.tr.children) Copy(ch.go, dst.tr, map, pairs);
            return dst;
        }

        // Serialized fields only (public or [SerializeField]), as the engine copies them, for the stand-ins too.
        static void CopyFields(object s, object d, Dictionary<object, object> map)
        {
            for (Type t = s.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Life.All))
                {
                    if (!Json.Serialized(f)) continue;
                    object v = CopyValue(f.GetValue(s), map);
                    if (v != Skip) f.SetValue(d, v);
                }
        }

        // Objects inside the original map to the copy; lists, arrays and serializable classes are copied; other references are not serialized.
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null field stays null in the copy; Unity's serializer gives a field of a custom
            // serializable class a new instance instead.
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            // A plain instance reached twice maps to one shared copy; Unity's serializer, without
            // SerializeReference, copies each reference separately.
            if (map.TryGetValue(v, out object done)) return done;
            Type t = v.GetType();
            IList copy;
            if (v is Array a) copy = Array.CreateInstance(t.GetElementType(), a.Length);
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) copy = (IList)Activator.CreateInstance(t);
            else if (!(v is Delegate) && (t.Assembly == typeof(Object).Assembly
                     || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System")))
            {
                object n = Json.Create(t);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            else return Skip;
            map[v] = copy;
            int i = 0;
            foreach (object x in (IList)v)
            {
                object e = CopyValue(x, map);
                if (e == Skip) e = null;
                if (copy is Array) copy[i++] = e; else copy.Add(e);
            }
            return copy;
        }
    }
}
