// Stand-in for the Unity engine's Resources and serialized data: data assets and views read from JSON, serialized-field placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return Json.Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Json.Load(path, typeof(T)) as T; }
        /// <summary>
        /// Nothing is unloaded: the returned operation is already done, while Unity frees
        /// unreferenced assets in the background.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
    }

    internal static class Json
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> blanks = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly Assembly Stubs = typeof(Object).Assembly;

        internal static void Clear() { loaded.Clear(); blanks.Clear(); }

        internal static Object Load(string path, Type t)
        {
            if (!loaded.TryGetValue(path, out Object o) || o == null)
            {
                string file = Path.Combine(EngineHost.ResourcesRoot, path + ".json");
                if (!File.Exists(file)) return null;
                JObject j = JObject.Parse(File.ReadAllText(file));
                if (typeof(ScriptableObject).IsAssignableFrom(t))
                {
                    o = (Object)Create(t);
                    Fill(o, j, null);
                }
                else o = View(j);
                if (j["name"] == null) o.name = Path.GetFileName(path);
                loaded[path] = o;
            }
            if (o is GameObject g && typeof(Component).IsAssignableFrom(t)) return g.Get(t);
            return t.IsInstanceOfType(o) ? o : null;
        }

        internal static object Create(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // A component type by class name: the game's (global namespace) first, then the engine's, or a full name.
        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type found)) return found;
            for (int pass = 0; pass < 2 && found == null; pass++)
            {
                if (pass == 1) try { Assembly.Load(new AssemblyName("Game")); } catch (Exception) { }
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (a.IsDynamic) continue;
                    Type[] all;
                    try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                    foreach (Type t in all)
                        if (t != null && (t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom(t)
                            && (found == null || t.Namespace == null)) found = t;
                }
            }
            if (found != null) types[name] = found;
            return found;
        }

        internal static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        // Fills a target's fields (or settable properties) from a JSON object; root resolves "/path" references.
        internal static void Fill(object target, JObject json, GameObject root)
        {
            Type type = target.GetType();
            foreach (JProperty p in json.Properties())
            {
                FieldInfo f = null;
                for (Type t = type; t != null && f == null; t = t.BaseType) f = t.GetField(p.Name, Life.All);
                PropertyInfo pi = f == null ? type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public) : null;
                if (f != null) f.SetValue(target, Value(p.Value, f.FieldType, root));
                else if (pi != null && pi.CanWrite) pi.SetValue(target, Value(p.Value, pi.PropertyType, root));
                else Debug.LogWarning("JSON: " + type.Name + " has no field " + p.Name);
            }
        }

        static object Value(JToken v, Type t, GameObject root)
        {
            if (v.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsEnum) return v.Type == JTokenType.String ? Enum.Parse(t, (string)v, true) : Enum.ToObject(t, (long)v);
            if (t == typeof(string) || t.IsPrimitive || t == typeof(decimal)) return v.ToObject(t);
            bool list = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
            if (t.IsArray || list)
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (JToken x in (JArray)v) items.Add(Value(x, et, root));
                IList r = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++) if (t.IsArray) r[i] = items[i]; else r.Add(items[i]);
                return r;
            }
            if (typeof(Object).IsAssignableFrom(t)) return Ref(v, t, root);
            object o = Create(t);
            if (t == typeof(Color)) t.GetField("a").SetValue(o, 1f);
            if (v is JArray arr)
            {
                string names = t == typeof(Color) ? "rgba" : "xyzw";
                for (int i = 0; i < arr.Count && i < 4; i++) t.GetField(names[i].ToString()).SetValue(o, (float)arr[i]);
            }
            else if (v is JObject jo) Fill(o, jo, root);
            else return v.ToObject(t);
            return o;
        }

        static Object Ref(JToken v, Type t, GameObject root)
        {
            if (v is JObject inline && typeof(ScriptableObject).IsAssignableFrom(t))
            {
                var so = (Object)Create(t);
                Fill(so, inline, root);
                return so;
            }
            string s = (string)v;
            bool res = s.StartsWith("res:");
            if (res) s = s.Substring(4);
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                GameObject go = res ? Load(s, typeof(GameObject)) as GameObject : s.StartsWith("/") && !(root is null) ? ByPath(root, s) : null;
                if (go is null) { Debug.LogError("JSON: unresolved reference " + v); return null; }
                return t == typeof(GameObject) ? go : go.Get(t);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return Load(s, t);
            // Any other asset type, such as a material or clip, gets an empty instance named after
            // the string, with none of the asset's content, where Unity would load the real asset.
            // One such instance is shared per type and name, and an abstract type gives null.
            string key = t.FullName + ":" + s;
            if (!blanks.TryGetValue(key, out Object blank) && !t.IsAbstract)
            {
                blanks[key] = blank = (Object)Create(t);
                blank.name = s;
            }
            return blank;
        }

        static GameObject ByPath(GameObject root, string path)
        {
            GameObject go = root;
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                GameObject next = null;
                foreach (Transform c in go.tr.children) if (c.go.name == part) { next = c.go; break; }
                if (next is null) return null;
                go = next;
            }
            return go;
        }

        // A view: a prefab asset outside the scene, without lifecycle.
        static GameObject View(JObject j)
        {
            Life.makingAsset++;
            try
            {
                var fills = new List<(Component, JObject)>();
                GameObject root = Node(j, null, fills);
                foreach ((Component c, JObject f) in fills) Fill(c, f, root);
                foreach (MonoBehaviour m in root.GetComponentsInChildren<MonoBehaviour>(true)) Placeholders(m);
                return root;
            }
            finally { Life.makingAsset--; }
        }

        static GameObject Node(JObject j, Transform parent, List<(Component, JObject)> fills)
        {
            var go = new GameObject((string)j["name"] ?? "GameObject");
            go.selfActive = (bool?)j["active"] ?? true;
            go.layer = (int?)j["layer"] ?? 0;
            go.tag = (string)j["tag"] ?? "Untagged";
            var comps = j["components"] as JArray ?? new JArray();
            foreach (JToken c in comps) if ((string)c["type"] == "RectTransform") go.AddComponent<RectTransform>();
            if (!(parent is null)) go.tr.SetParent(parent, false);
            if (j["position"] != null) go.tr.localPosition = (Vector3)Value(j["position"], typeof(Vector3), null);
            if (j["euler"] != null) go.tr.localEulerAngles = (Vector3)Value(j["euler"], typeof(Vector3), null);
            if (j["scale"] != null) go.tr.localScale = (Vector3)Value(j["scale"], typeof(Vector3), null);
            foreach (JToken c in comps)
            {
                Type t = FindType((string)c["type"]);
                if (t == null) { Debug.LogError("View " + go.name + ": no component type " + c["type"]); continue; }
                Component comp = go.AddComponent(t);
                if ((bool?)c["enabled"] == false)
                {
                    if (comp is Behaviour b) b._enabled = false;
                    else if (comp is Collider k) k.enabled = false;
                }
                if (c["fields"] is JObject f) fills.Add((comp, f));
            }
            foreach (JToken ch in j["children"] as JArray ?? new JArray()) Node((JObject)ch, go.tr, fills);
            return go;
        }

        // Serialized fields of the game's scripts that hold an engine object and are still null get a blank child of that name;
        // a null field of a [Serializable] class of the game gets an instance, as the engine's serializer makes one, filled the same way.
        internal static void Placeholders(MonoBehaviour m)
        {
            if (m.destroyed || m.GetType().Assembly == Stubs) return;
            for (Type t = m.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) Placeholders(m, t, m.transform, "", 0);
        }

        static void Placeholders(object o, Type t, Transform parent, string prefix, int depth)
        {
            foreach (FieldInfo f in t.GetFields(Life.All | BindingFlags.DeclaredOnly))
            {
                Type ft = f.FieldType;
                if (!Serialized(f)) continue;
                // Nesting stops at three levels, below Unity's serialization depth limit of 10.
                if (depth < 3 && ft.IsClass && ft.Assembly != Stubs && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft)
                    && ft != typeof(string) && !ft.IsArray && !ft.IsGenericType && ft.GetConstructor(Type.EmptyTypes) != null)
                {
                    object inner = f.GetValue(o);
                    if (inner == null) f.SetValue(o, inner = Activator.CreateInstance(ft));
                    Placeholders(inner, ft, parent, prefix + f.Name + ".", depth + 1);
                    continue;
                }
                bool engine = typeof(Component).IsAssignableFrom(ft) && ft.Assembly == Stubs && (ft.Namespace ?? "").StartsWith("UnityEngine")
                    && !ft.IsAbstract && ft != typeof(MonoBehaviour) && ft != typeof(Behaviour) && ft != typeof(Component);
                if (!(engine || ft == typeof(GameObject)) || f.GetValue(o) as Object != null) continue;
                // Unity would leave such a field null, so a null test that the game makes on it
                // finds an object here.
                var child = new GameObject(prefix + f.Name);
                if (ft == typeof(RectTransform) || parent is RectTransform || ft.Namespace == "UnityEngine.UI") child.AddComponent<RectTransform>();
                child.tr.SetParent(parent, false);
                f.SetValue(o, ft == typeof(GameObject) ? child : (object)child.AddComponent(ft));
            }
        }
    }
}
