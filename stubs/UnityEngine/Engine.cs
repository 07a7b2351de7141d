// Stand-in for Unity's player loop (frames, lifecycle messages, coroutines, Invoke, Destroy, Instantiate, scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

#pragma warning disable SYSLIB0050 // NonSerialized/Serializable flags are read like Unity's serializer reads them

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal string method;
        internal object wait;
        internal int yieldFrame;
        internal float until;
        internal bool done;
        internal List<Coroutine> waiters = new List<Coroutine>();
    }

    public static class Engine
    {
        internal class InvokeEntry { public MonoBehaviour mb; public string name; public float due, rate; }
        internal class DestroyEntry { public Object obj; public float due; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<InvokeEntry> invokes = new List<InvokeEntry>();
        static List<DestroyEntry> destroys = new List<DestroyEntry>();
        static List<Action> posted = new List<Action>();
        internal static int template, suspend;
        internal static int pendingScene = -1;
        internal static string resourcesRoot = "Resources";

        public static event Action OnBoot;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested;
        public static Action<string> LogSink = Console.WriteLine;

        public static IEnumerable<GameObject> Objects
        {
            get { foreach (GameObject g in objects.ToArray()) if (!g.destroyed) yield return g; }
        }

        // True while a restart boots: the app starts again on the same device, so OnBoot handlers keep what a device or
        // service keeps.
        public static bool Restarting { get; private set; }

        // Fresh engine: everything dropped, clock at 0, Resources read from dataPath + "/Resources". A restart keeps the
        // device: PlayerPrefs, saved files, platform and connection.
        public static void Boot(string dataPath, bool restart = false)
        {
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.comps) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); posted.Clear();
            template = 0; suspend = 0; pendingScene = -1;
            resourcesRoot = Path.Combine(dataPath ?? ".", "Resources");
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            if (!restart)
            {
                PlayerPrefs.DeleteAll();
                Application.Reset();
            }
            // Every boot gives the random generator the same fixed seed, so runs repeat exactly.
            // Unity seeds it with a varying value at startup.
            Random.InitState(12345);
            OpenedUrls.Clear();
            QuitRequested = false;
            Restarting = restart;
            OnBoot?.Invoke();
        }

        public static void Post(Action action) { lock (posted) posted.Add(action); }

        public static void ApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused); }
        public static void ApplicationQuit() { Broadcast("OnApplicationQuit"); QuitRequested = true; }

        static void Broadcast(string msg, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.awoken && mb.go.activeInHierarchy) Send(mb, msg, args);
        }

        // One frame, in Unity's order.
        public static void Step(float dt = 1f / 30)
        {
            Time.Advance(dt);
            Input.BeginFrame();
            if (pendingScene >= 0) LoadPendingScene();
            List<Action> run;
            lock (posted) { run = new List<Action>(posted); posted.Clear(); }
            foreach (Action a in run) Guard(a);
            MonoBehaviour[] all = behaviours.ToArray();
            foreach (MonoBehaviour mb in all)
                if (mb.live && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    object r = Send(mb, "Start");
                    if (r is IEnumerator e && !mb.destroyed) StartCoroutine(mb, e, "Start");
                }
            all = behaviours.ToArray();
            // FixedUpdate runs exactly once per Step, just before Update, whatever dt is. Unity
            // runs it on its own fixed timestep, so one frame there can have no FixedUpdate calls
            // or several.
            foreach (MonoBehaviour mb in all) if (mb.live && mb.started && !mb.destroyed) Send(mb, "FixedUpdate");
            foreach (MonoBehaviour mb in all) if (mb.live && mb.started && !mb.destroyed) Send(mb, "Update");
            RunCoroutines(false);
            RunInvokes();
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.live && mb.started && !mb.destroyed) Send(mb, "LateUpdate");
            RunCoroutines(true);
            foreach (DestroyEntry d in destroys.ToArray())
                if (d.due <= Time.time) { destroys.Remove(d); DestroyNow(d.obj); }
            if (pendingScene >= 0) LoadPendingScene();
            behaviours.RemoveAll(b => b.destroyed);
            objects.RemoveAll(g => g.destroyed);
        }

        static void LoadPendingScene()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.transform.parentT == null && !g.kept) DestroyNow(g);
            destroys.RemoveAll(d => d.obj.destroyed);
            SceneManager.SetActive(index);
        }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---- messages ----
        static Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (methodCache.TryGetValue((t, name), out MethodInfo m)) return m;
            for (Type k = t; k != null && m == null; k = k.BaseType)
                foreach (MethodInfo x in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (x.Name == name && !x.IsGenericMethodDefinition && (m == null || x.GetParameters().Length < m.GetParameters().Length)) m = x;
            methodCache[(t, name)] = m;
            return m;
        }

        internal static object Send(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            object[] a = m.GetParameters().Length == 0 ? null : args;
            if (a != null && a.Length != m.GetParameters().Length) return null;
            try { return m.Invoke(mb, a); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // Re-runs Awake/OnEnable/OnDisable for a hierarchy after an activation change (parents first).
        internal static void Refresh(GameObject g)
        {
            if (suspend > 0 || g.isTemplate) return;
            foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour mb) mb.Refresh();
            foreach (Transform k in g.transform.kids.ToArray()) Refresh(k.go);
        }

        internal static IEnumerable<T> FindAll<T>() where T : Object
        {
            foreach (GameObject g in objects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (g is T gt) yield return gt;
                foreach (Component c in g.comps.ToArray()) if (!c.destroyed && c is T t) yield return t;
            }
        }

        // ---- coroutines and invokes ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (mb.destroyed || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { routine = routine, owner = mb, method = method };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            if (c.done) return;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (c.done) return;
            if (!more) { Finish(c); return; }
            object y = c.routine.Current;
            c.yieldFrame = Time.frameCount;
            if (y is IEnumerator nested && !(y is CustomYieldInstruction)) y = StartCoroutine(c.owner, nested, null);
            c.wait = y;
            if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
            else if (y is WaitForSecondsRealtime wr) c.until = Time.realtimeSinceStartup + wr.seconds;
            else if (y is Coroutine child) { if (child.done) c.wait = null; else child.waiters.Add(c); }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            foreach (Coroutine w in c.waiters.ToArray()) if (!w.done && w.wait == c) { w.wait = null; Advance(w); }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                object w = c.wait;
                bool ready;
                if (w is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame || c.yieldFrame >= Time.frameCount) ready = false;
                else if (w is WaitForSeconds) ready = Time.time >= c.until;
                else if (w is WaitForSecondsRealtime) ready = Time.realtimeSinceStartup >= c.until;
                else if (w is Coroutine) ready = false;
                else if (w is CustomYieldInstruction cy) ready = !cy.keepWaiting;
                else if (w is AsyncOperation ao) ready = ao.isDone;
                else ready = true;
                if (ready) Advance(c);
            }
        }

        internal static void StopCoroutine(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.owner == (object)mb && (match == null || match(c))) StopCoroutine(c);
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            if (FindMethod(mb.GetType(), name) == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return; }
            invokes.Add(new InvokeEntry { mb = mb, name = name, due = Time.time + time, rate = rate });
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || Time.time < i.due) continue;
                if (i.mb.destroyed) { invokes.Remove(i); continue; }
                if (i.rate > 0) i.due += i.rate; else invokes.Remove(i);
                Send(i.mb, i.name);
            }
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            destroys.Add(new DestroyEntry { obj = obj, due = Time.time + t });
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject g)
            {
                List<GameObject> tree = new List<GameObject>();
                Gather(g, tree);
                foreach (GameObject x in tree) x.dying = true;
                foreach (GameObject x in tree) foreach (Component c in x.comps.ToArray()) if (c is MonoBehaviour mb) mb.Refresh();
                foreach (GameObject x in tree) foreach (Component c in x.comps.ToArray()) if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
                g.transform.parentT?.kids.Remove(g.transform);
                g.transform.parentT = null;
                foreach (GameObject x in tree)
                {
                    x.destroyed = true;
                    foreach (Component c in x.comps) { c.destroyed = true; if (c is MonoBehaviour mb) Forget(mb); }
                }
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.dying = true;
                    mb.Refresh();
                    if (mb.awoken) Send(mb, "OnDestroy");
                    Forget(mb);
                }
                c.destroyed = true;
                c.go.comps.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(MonoBehaviour mb)
        {
            StopCoroutines(mb, null);
            invokes.RemoveAll(i => i.mb == (object)mb);
        }

        static void Gather(GameObject g, List<GameObject> l)
        {
            l.Add(g);
            foreach (Transform k in g.transform.kids) Gather(k.go, l);
        }

        // ---- instantiate: deep copy of a hierarchy, references inside it re-pointed to the copy ----
        internal static Object Clone(Object original, Transform parent)
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                // An Object that is neither a GameObject nor a Component is copied shallowly here,
                // so arrays, lists and nested class instances stay shared with the original.
                // Unity's Instantiate copies such an object's serialized data into new instances.
                Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            int savedTemplate = template;
            template = 0;
            suspend++;
            GameObject root;
            try
            {
                root = CopyTree(src, null, map, pairs);
                foreach ((Component a, Component b) in pairs) CopyFields(a, b, map, 0);
                root.name = src.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
            }
            finally { suspend--; template = savedTemplate; }
            Refresh(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g.self = src.self;
            map[src] = g;
            foreach (Component c in src.comps)
            {
                if (c.destroyed) continue;
                Component n = c is Transform ? g.transform : g.AddComponent(c.GetType());
                map[c] = n;
                pairs.Add((c, n));
            }
            if (parent != null) { g.transform.parentT = parent; parent.kids.Add(g.transform); }
            foreach (Transform k in src.transform.kids) CopyTree(k.go, g.transform, map, pairs);
            return g;
        }

        static bool IsSerialized(FieldInfo f, bool stub)
        {
            if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            return stub || f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f, stub) && TryCopy(f.GetValue(src), map, depth, out object v)) f.SetValue(dst, v);
            }
        }

        static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            // Any value type is copied as it is, including structs without [Serializable]. Unity's
            // serializer skips such structs, so in Unity those fields keep whatever the new
            // component starts with.
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object o) { if (map.TryGetValue(o, out Object m)) result = m; return true; }
            if (v is UnityEventBase e) { result = e.CloneFor(map); return true; }
            if (v is Array a)
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) if (TryCopy(a.GetValue(i), map, depth, out object x)) n.SetValue(x, i);
                result = n;
                return true;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) n.Add(TryCopy(item, map, depth, out object x) ? x : null);
                result = n;
                return true;
            }
            // Nested [Serializable] objects are copied only while depth is below 7. Past that,
            // TryCopy returns false and the copy keeps the value its own construction gave the
            // field, while Unity's serializer allows nesting down to depth 10.
            if ((t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && depth < 7)
            {
                object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                ctor?.Invoke(n, null);
                CopyFields(v, n, map, depth + 1);
                result = n;
                return true;
            }
            return false;
        }
    }
}
