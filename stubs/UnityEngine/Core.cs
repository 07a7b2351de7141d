// Stand-in for Unity's Object/GameObject/Component/Behaviour/MonoBehaviour/Transform (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        string objName = "";

        public string name
        {
            get { return this is Component c && !ReferenceEquals(c.go, null) ? c.go.objName : objName; }
            set { if (this is Component c && !ReferenceEquals(c.go, null)) c.go.objName = value; else objName = value; }
        }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { bool an = Dead(a), bn = Dead(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj, float t = 0f) { Engine.QueueDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject g = obj as GameObject ?? (obj as Component)?.gameObject;
            // Marks the root of the object's hierarchy as kept, even when called on a child; Unity
            // only accepts root objects and logs a warning for others.
            if (!ReferenceEquals(g, null)) g.transform.root.gameObject.kept = true;
        }

        public static Object Instantiate(Object original) { return Engine.Clone(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return Engine.Clone(original, parent); }
        /// <summary>
        /// worldPositionStays is ignored, so this acts like the overload that takes only a parent.
        /// </summary>
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Engine.Clone(original, parent); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object o = Engine.Clone(original, null);
            GameObject g = o as GameObject ?? (o as Component)?.gameObject;
            // Only the position is applied; rotation is ignored, where Unity sets the clone's
            // rotation too.
            if (g != null) g.transform.position = position;
            return o;
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent); }

        public static T FindObjectOfType<T>() where T : Object { foreach (T t in Engine.FindAll<T>()) return t; return null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return new List<T>(Engine.FindAll<T>()).ToArray(); }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> comps = new List<Component>();
        [NonSerialized] internal bool isTemplate, kept, dying;
        [NonSerialized] internal bool self = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isTemplate = Engine.template > 0;
            // Every object gets a RectTransform as its first component; in Unity only UI objects
            // have one, others have a plain Transform.
            Transform t = new RectTransform();
            t.go = this;
            comps.Add(t);
            if (!isTemplate) Engine.objects.Add(this);
            foreach (Type c in components) AddComponent(c);
        }

        public Transform transform { get { return (Transform)comps[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return self; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentT) if (!t.go.self || t.go.dying) return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (self == value) return;
            self = value;
            Engine.Refresh(this);
        }

        /// <summary>
        /// Plain string comparison: an undefined tag just gives false, where Unity logs an error
        /// for a tag not in its tag list.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb && !isTemplate) { Engine.behaviours.Add(mb); mb.Refresh(); }
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type)
        {
            foreach (Component c in comps) if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> l = new List<T>();
            foreach (Component c in comps) if (!c.destroyed && c is T t) l.Add(t);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return transform.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }

        public void SendMessage(string method) { foreach (Component c in comps.ToArray()) if (c is MonoBehaviour mb) Engine.Send(mb, method); }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject g in Engine.objects.ToArray())
            {
                if (g.destroyed || g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
                Transform t = g.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parentT; ok = t != null && t.go.name == parts[i]; }
                if (ok && (!rooted || t.parentT == null)) return g;
            }
            return null;
        }
        // The newest, as the dialog shown on top.
        public static GameObject FindGameObjectWithTag(string tag) { GameObject[] a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[a.Length - 1] : null; }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> l = new List<GameObject>();
            foreach (GameObject g in Engine.objects) if (!g.destroyed && g.tag == tag && g.activeInHierarchy) l.Add(g);
            return l.ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.tag == t; }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { List<T> l = transform.CollectChildren<T>(includeInactive, true); return l.Count > 0 ? l[0] : default(T); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.CollectChildren<T>(includeInactive, false).ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentT)
                if (t.go.activeInHierarchy) { T c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }
        public void SendMessage(string method) { go.SendMessage(method); }
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get { return on; }
            set { if (on == value) return; on = value; if (this is MonoBehaviour mb) mb.Refresh(); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, live, started, dying;

        // Runs Awake/OnEnable/OnDisable as the object's state now asks (idempotent).
        internal void Refresh()
        {
            if (Engine.suspend > 0 || ReferenceEquals(go, null) || go.isTemplate || destroyed) return;
            bool goActive = !dying && go.activeInHierarchy;
            if (goActive && !awoken)
            {
                awoken = true;
                Engine.Send(this, "Awake");
                goActive = !dying && !destroyed && go.activeInHierarchy;
            }
            bool should = goActive && enabled;
            if (should && !live) { live = true; Engine.Send(this, "OnEnable"); }
            else if (!should && live) { live = false; Engine.Send(this, "OnDisable"); }
            if (!goActive) Engine.StopCoroutines(this, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            return m == null ? null : Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopCoroutine(routine); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine == routine); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.method == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.mb == this); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.mb == this && i.name == methodName); }
        public bool IsInvoking(string methodName) { return Engine.invokes.Exists(i => i.mb == this && i.name == methodName); }
        public bool IsInvoking() { return Engine.invokes.Exists(i => i.mb == this); }

    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> kids = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            // World position only adds up the parents' local positions, ignoring their rotation
            // and scale, which Unity applies; e.g. a child at local (1,0,0) under a parent at
            // (5,0,0) scaled by 2 is at (6,0,0) here and (7,0,0) in Unity.
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }
        /// <summary>
        /// Rotation is the local one; parents' rotations are not combined into it as in Unity.
        /// </summary>
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
        public Vector3 eulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { Vector3 s = localScale; for (Transform t = parentT; t != null; t = t.parentT) s = Vector3.Scale(s, t.localScale); return s; }
        }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }
        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            Vector3 world = position;
            parentT?.kids.Remove(this);
            parentT = p;
            if (p != null) { p.kids.Add(this); go.kept = p.root.go.kept; }
            if (worldPositionStays) position = world;
            Engine.Refresh(go);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform k in t.kids) if (k.go.name == part) { next = k; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            parentT.kids.Remove(this);
            parentT.kids.Insert(Math.Max(0, Math.Min(index, parentT.kids.Count)), this);
        }


        // Depth-first from this transform (this object first), as Unity searches.
        internal List<T> CollectChildren<T>(bool includeInactive, bool firstOnly)
        {
            List<T> l = new List<T>();
            Collect(this, includeInactive, firstOnly, l);
            return l;
        }
        static void Collect<T>(Transform t, bool inactive, bool firstOnly, List<T> l)
        {
            if (!inactive && !t.go.activeInHierarchy) return;
            foreach (Component c in t.go.comps) if (!c.destroyed && c is T x) { l.Add(x); if (firstOnly) return; }
            foreach (Transform k in t.kids) { Collect(k, inactive, firstOnly, l); if (firstOnly && l.Count > 0) return; }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        /// <summary>
        /// With no anchors, the rect always has sizeDelta as its size and is placed around the
        /// pivot, e.g. pivot (0.5, 0.5) and size (100, 100) give (-50, -50, 100, 100); in Unity
        /// sizeDelta is the size only when the anchors coincide.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t0, Type t1 = null, Type t2 = null) { m_Type0 = t0; m_Type1 = t1; m_Type2 = t2; }
    }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8f) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
