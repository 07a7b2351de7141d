// Stand-in for Unity's Resources: assets read from the data folder's Resources/, views (prefabs) built from JSON files.
//
// Views (prefabs) are JSON files, one object a node:
//   { "name": "X", "tag": "Dialog", "active": true,
//     "components": { "TypeName": { "field": value, ... }, ... },
//     "children": [ node, ... ] }
// TypeName is a class's simple name in any loaded assembly (UnityEngine, UI, TMPro, the game's scripts). Field values:
// numbers, strings, bools, enum names; for a GameObject, Transform or Component field (or an array or List of them)
// a path from the view's root ("" = the root, "Dialog/Message"); for a Sprite, AudioClip, Texture2D or Font a name
// (the Resources asset of that path, else a blank placeholder of that name); for a UnityEvent field (onClick,
// onValueChanged) "PATH.Component.Method" or "PATH.Component.Method(arg)" or an array of them, where arg is a literal
// or, for a GameObject or Component parameter, a path; a one-parameter method without arg receives the event's value.
// Components are added, then all fields set, and only then do Awake and OnEnable run. The root takes the file's name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] audioExt = { ".wav", ".mp3", ".ogg" };
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };

        internal static void Reset() { cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            string dir = Path.Combine(Engine.resourcesRoot, Path.GetDirectoryName(path) ?? "");
            string stem = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            List<string> files = new List<string>(Directory.GetFiles(dir, stem + ".*"));
            if (File.Exists(Path.Combine(dir, stem))) files.Add(Path.Combine(dir, stem));
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
            {
                if (Path.GetFileNameWithoutExtension(f) != stem && Path.GetFileName(f) != stem) continue;
                Object o = LoadFile(f, type);
                if (o != null) return o;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> l = new List<T>();
            string dir = Path.Combine(Engine.resourcesRoot, path);
            if (!Directory.Exists(dir)) return l.ToArray();
            string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files) if (LoadFile(f, typeof(T)) is T t) l.Add(t);
            return l.ToArray();
        }

        /// <summary>
        /// Returns an operation that is already finished and releases nothing, unlike Unity, which
        /// unloads assets that are no longer referenced in the background.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

        // One asset per file (and per requested kind), shared by every Load, as Unity shares assets.
        static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string rel = Path.GetRelativePath(Engine.resourcesRoot, file).Replace('\\', '/');
            // A file counts as audio by its extension or by lying under a Sounds folder anywhere
            // in its relative path. Unity decides an asset's type on import, not by folder.
            bool audio = Array.IndexOf(audioExt, ext) >= 0 || ("/" + rel).Contains("/Sounds/");
            bool image = Array.IndexOf(imageExt, ext) >= 0;
            Type kind = audio ? typeof(AudioClip)
                : image ? (typeof(Sprite).IsAssignableFrom(type) ? typeof(Sprite) : typeof(Texture2D))
                : ext == ".json" && !typeof(TextAsset).IsAssignableFrom(type) ? typeof(GameObject)
                : typeof(TextAsset);
            if (!type.IsAssignableFrom(kind)) return null;
            string key = rel + "|" + kind.Name;
            if (cache.TryGetValue(key, out Object cached)) return cached;
            string name = Path.GetFileNameWithoutExtension(file);
            Object o;
            if (kind == typeof(GameObject)) o = ViewLoader.Build(File.ReadAllText(file), rel);
            else if (kind == typeof(AudioClip)) o = new AudioClip();
            else if (kind == typeof(TextAsset)) o = new TextAsset { bytes = File.ReadAllBytes(file) };
            else
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                tex.name = name;
                // The sprite spans the whole texture with a centred pivot, whatever the image.
                // Unity takes the sprite's rect and pivot from its import settings.
                o = kind == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
            }
            if (o == null) return null;
            o.name = name;
            cache[key] = o;
            return o;
        }

        // Named placeholder for a view field: the Resources asset of that path if there is one, else a blank asset.
        internal static Object Placeholder(string path, Type type)
        {
            Object o = Load(path, type);
            if (o != null) return o;
            string name = Path.GetFileName(path);
            if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            else if (typeof(Texture).IsAssignableFrom(type)) o = new Texture2D(4, 4);
            else if (type == typeof(AudioClip)) o = new AudioClip();
            else if (type == typeof(TextAsset)) o = new TextAsset { bytes = new byte[0] };
            else o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }

    // Builds a view (prefab template) from the JSON format at the top of this file.
    internal static class ViewLoader
    {
        static Dictionary<string, Type> types = new Dictionary<string, Type>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type t)) return t;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] ts;
                try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
                foreach (Type x in ts)
                    if (x != null && x.Name == name && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract) { types[name] = x; return x; }
            }
            return null;
        }

        internal static GameObject Build(string json, string file)
        {
            List<(Component, JsonElement)> pending = new List<(Component, JsonElement)>();
            Engine.template++;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                {
                    GameObject root = Node(doc.RootElement, null, pending, file);
                    foreach ((Component c, JsonElement fields) in pending)
                        foreach (JsonProperty p in fields.EnumerateObject())
                        {
                            try { SetMember(c, p.Name, p.Value, root, file); }
                            catch (Exception e) { Debug.LogError(file + ": " + c.GetType().Name + "." + p.Name + ": " + e.Message); }
                        }
                    return root;
                }
            }
            finally { Engine.template--; }
        }

        static GameObject Node(JsonElement n, Transform parent, List<(Component, JsonElement)> pending, string file)
        {
            GameObject g = new GameObject(n.TryGetProperty("name", out JsonElement nm) ? nm.GetString() : "GameObject");
            if (n.TryGetProperty("tag", out JsonElement tag)) g.tag = tag.GetString();
            if (n.TryGetProperty("active", out JsonElement act)) g.self = act.GetBoolean();
            if (parent != null) { g.transform.parentT = parent; parent.kids.Add(g.transform); }
            if (n.TryGetProperty("components", out JsonElement comps))
                foreach (JsonProperty p in comps.EnumerateObject())
                {
                    Type t = FindType(p.Name);
                    if (t == null) { Debug.LogError(file + ": unknown component type " + p.Name); continue; }
                    pending.Add((g.AddComponent(t), p.Value));
                }
            if (n.TryGetProperty("children", out JsonElement kids))
                foreach (JsonElement k in kids.EnumerateArray()) Node(k, g.transform, pending, file);
            return g;
        }

        static void SetMember(object target, string name, JsonElement v, GameObject root, string file)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType)) { Wire(f.GetValue(target) as UnityEventBase, v, root, file); return; }
                    f.SetValue(target, Convert(v, f.FieldType, root, file));
                    return;
                }
                PropertyInfo p = t.GetProperty(name, All | BindingFlags.DeclaredOnly);
                if (p != null)
                {
                    if (typeof(UnityEventBase).IsAssignableFrom(p.PropertyType)) { Wire(p.GetValue(target) as UnityEventBase, v, root, file); return; }
                    if (p.CanWrite) { p.SetValue(target, Convert(v, p.PropertyType, root, file)); return; }
                }
            }
            Debug.LogError(file + ": " + target.GetType().Name + " has no field " + name);
        }

        static object Convert(JsonElement v, Type t, GameObject root, string file)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt32());
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color))
            {
                List<float> f = new List<float>();
                foreach (JsonElement e in v.EnumerateArray()) f.Add(e.GetSingle());
                while (f.Count < 4) f.Add(t == typeof(Color) && f.Count == 3 ? 1f : 0f);
                if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
                if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
                return new Color(f[0], f[1], f[2], f[3]);
            }
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (JsonElement e in v.EnumerateArray()) l.Add(Convert(e, et, root, file));
                if (!t.IsArray) return l;
                Array a = Array.CreateInstance(et, l.Count);
                l.CopyTo(a, 0);
                return a;
            }
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) return AtPath(v.GetString(), t, root, file);
            if (typeof(Object).IsAssignableFrom(t)) return Resources.Placeholder(v.GetString(), t);
            if (v.ValueKind == JsonValueKind.Object)
            {
                object o = Activator.CreateInstance(t, true);
                foreach (JsonProperty p in v.EnumerateObject()) SetMember(o, p.Name, p.Value, root, file);
                return o;
            }
            throw new FormatException(file + ": cannot read " + v.GetRawText() + " as " + t.Name);
        }

        static object AtPath(string path, Type t, GameObject root, string file)
        {
            Transform at = path == "" ? root.transform : root.transform.Find(path);
            if (at == null) { Debug.LogError(file + ": no object at path '" + path + "'"); return null; }
            if (t == typeof(GameObject)) return at.go;
            Component c = at.go.GetComponent(t);
            if (c == null) Debug.LogError(file + ": no " + t.Name + " at path '" + path + "'");
            return c;
        }

        // "PATH.Component.Method" or "PATH.Component.Method(arg)", or an array of them.
        static void Wire(UnityEventBase ev, JsonElement v, GameObject root, string file)
        {
            if (ev == null) { Debug.LogError(file + ": event field is null"); return; }
            if (v.ValueKind == JsonValueKind.Array) { foreach (JsonElement e in v.EnumerateArray()) Wire(ev, e, root, file); return; }
            string s = v.GetString();
            string arg = null;
            int open = s.IndexOf('(');
            if (open >= 0) { arg = s.Substring(open + 1, s.LastIndexOf(')') - open - 1); s = s.Substring(0, open); }
            int methodDot = s.LastIndexOf('.'), componentDot = s.LastIndexOf('.', methodDot - 1);
            string path = s.Substring(0, componentDot), comp = s.Substring(componentDot + 1, methodDot - componentDot - 1), method = s.Substring(methodDot + 1);
            Transform at = path == "" ? root.transform : root.transform.Find(path);
            Component target = at == null ? null : at.go.GetComponent(comp);
            if (target == null) { Debug.LogError(file + ": no " + comp + " at path '" + path + "' for " + v.GetString()); return; }
            MethodInfo best = null;
            int want = arg == null ? -1 : 1;
            for (Type t = target.GetType(); t != null && best == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(All | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == method && (want == 1 ? n == 1 : n <= 1) && (best == null || n < best.GetParameters().Length)) best = m;
                }
            if (best == null) { Debug.LogError(file + ": no method " + comp + "." + method); return; }
            object[] args = null;
            if (arg != null)
            {
                Type pt = best.GetParameters()[0].ParameterType;
                string a = arg.Trim();
                args = new[] { pt == typeof(string) ? a.Trim('"', '\'') : pt == typeof(GameObject) || typeof(Component).IsAssignableFrom(pt) ? AtPath(a, pt, root, file) : pt.IsEnum ? Enum.Parse(pt, a, true) : System.Convert.ChangeType(a, pt, System.Globalization.CultureInfo.InvariantCulture) };
            }
            else if (best.GetParameters().Length == 0) args = new object[0];
            ev.AddPersistentListener(target, best, args);
        }
    }
}
