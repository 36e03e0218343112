// Part of the plain stand-in of the Unity engine for this project.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal int id = ++lastId;
        internal bool destroyed;
        internal string objName = "";

        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => id;
        internal static bool Alive(Object o) => !(o is null) && !o.destroyed;
        internal virtual Object CloneAsset() { var o = (Object)MemberwiseClone(); o.id = ++lastId; o.destroyed = false; return o; }
        internal void NewId() { id = ++lastId; }

        public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// The allowDestroyingAssets flag is ignored here. Unity refuses to destroy an asset unless
        /// it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);
        public static void DestroyObject(Object obj, float t = 0f) => Destroy(obj, t);
        /// <summary>
        /// This stub does nothing, unlike Unity, which keeps the object alive when a new scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
        public static Object FindObjectOfType(Type type) { var a = Engine.FindAll(type, true); return a.Count > 0 ? a[0] : null; }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object[] FindObjectsOfType(Type type) => Engine.FindAll(type, false).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll(typeof(T), false).ConvertAll(o => (T)o).ToArray();

        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o == null ? !Alive(this) : o is Object ob && this == ob;
        public override int GetHashCode() => id;
        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum Space { World = 0, Self = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool asset, live, activeSelfF = true;
        readonly Transform tr;
        string tg = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool asset)
        {
            objName = name; this.asset = asset;
            tr = new Transform { go = this };
            comps.Add(tr);
            Engine.all.Add(this);
            live = !asset;
        }

        public Transform transform => tr; public GameObject gameObject => this;
        public string tag { get => tg; set => tg = value ?? "Untagged"; }
        public int layer { get; set; } public bool isStatic { get; set; }
        /// <summary>
        /// This stub compares tags without checking that the tag is defined, unlike Unity, which
        /// reports an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string t) => tg == t;
        internal bool InScene { get { var t = tr; while (t.par != null) t = t.par; return !t.go.asset; } }
        public bool activeSelf => activeSelfF;
        public bool activeInHierarchy => activeSelfF && (tr.par == null || tr.par.go.activeInHierarchy);
        public void SetActive(bool value) { if (activeSelfF == value) return; activeSelfF = value; Engine.Sync(this); }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public Component GetComponent(string type) { foreach (var c in comps) if (c.GetType().Name == type || c.GetType().FullName == type) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in comps) if (c is T t) l.Add(t); return l.ToArray(); }
        public Component[] GetComponents(Type type) => comps.FindAll(type.IsInstanceOfType).ToArray();
        public T GetComponentInChildren<T>() { var a = GetComponentsInChildren<T>(false); return a.Length > 0 ? a[0] : default; }
        public Component GetComponentInChildren(Type type) { var a = GetComponentsInChildren(type, false); return a.Length > 0 ? a[0] : null; }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Collect(l, includeInactive); return l.ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var l = new List<Component>(); Collect(l, includeInactive); return l.FindAll(type.IsInstanceOfType).ToArray();
        }
        void Collect<T>(List<T> l, bool inactive)
        {
            if (!inactive && !activeInHierarchy) return;
            foreach (var c in comps) if (c is T t) l.Add(t);
            foreach (var k in tr.kids) k.go.Collect(l, inactive);
        }
        public T GetComponentInParent<T>() { for (var t = tr; t != null; t = t.par) if (t.go.activeInHierarchy) { var c = t.go.GetComponent<T>(); if (c != null) return c; } return default; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent asking for invalid component type" + (type == null ? "" : " " + type.Name));
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (rt != null && !rt.IsAbstract && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (live) Engine.Wake(c);
            return c;
        }
        internal void Attach(Component c) { c.go = this; comps.Add(c); }

        public void SendMessage(string methodName) => Engine.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => Engine.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.Send(this, methodName, value, true, options);
        public void SendMessage(string methodName, SendMessageOptions options) => Engine.Send(this, methodName, null, false, options);
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (var g in GetComponentsInChildren<Transform>(false)) any |= Engine.Send(g.go, methodName, parameter, true, SendMessageOptions.DontRequireReceiver);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                var p = name.TrimStart('/'); int i = p.IndexOf('/');
                string first = i < 0 ? p : p.Substring(0, i), rest = i < 0 ? null : p.Substring(i + 1);
                foreach (var g in Engine.all)
                    if (g.tr.par == null && g.InScene && g.activeSelfF && g.objName == first)
                    {
                        var t = rest == null ? g.tr : g.tr.Find(rest);
                        if (t != null && t.go.activeInHierarchy) return t.go;
                    }
                return null;
            }
            foreach (var g in Engine.all) if (g.objName == name && g.InScene && g.activeInHierarchy) return g;
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) { foreach (var g in Engine.all) if (g.tg == tag && g.InScene && g.activeInHierarchy) return g; return null; }
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.all.FindAll(g => g.tg == tag && g.InScene && g.activeInHierarchy).ToArray();

        public GUIText guiText => GetComponent<GUIText>(); public GUITexture guiTexture => GetComponent<GUITexture>(); public Renderer renderer => GetComponent<Renderer>();
        public Light light => GetComponent<Light>(); public Camera camera => GetComponent<Camera>();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go; public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : objName; set { if (go != null) go.name = value; else objName = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public Component GetComponent(string type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public Component[] GetComponents(Type type) => go.GetComponents(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void BroadcastMessage(string methodName) => go.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => go.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => go.BroadcastMessage(methodName, parameter, options);
        internal virtual void AfterClone() { }
        public GUIText guiText => GetComponent<GUIText>(); public GUITexture guiTexture => GetComponent<GUITexture>(); public Renderer renderer => GetComponent<Renderer>();
        public Light light => GetComponent<Light>(); public Camera camera => GetComponent<Camera>();
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        public bool enabled
        {
            get => en;
            set { if (en == value) return; en = value; if (this is MonoBehaviour mb) Engine.EnabledChanged(mb); }
        }
        public bool isActiveAndEnabled => en && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;
        public bool useGUILayout { get; set; } = true;
        public static void print(object message) => Debug.Log(message);

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Inv { mb = this, name = methodName, due = Time.time + time });
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Inv { mb = this, name = methodName, due = Time.time + time, rate = repeatRate });
        public void CancelInvoke() { foreach (var i in Engine.invokes) if (i.mb == (object)this) i.dead = true; }
        public void CancelInvoke(string methodName) { foreach (var i in Engine.invokes) if (i.mb == (object)this && i.name == methodName) i.dead = true; }
        public bool IsInvoking() => Engine.invokes.Exists(i => i.mb == (object)this && !i.dead);
        public bool IsInvoking(string methodName) => Engine.invokes.Exists(i => i.mb == (object)this && !i.dead && i.name == methodName);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            Engine.Step(c);
            return c;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value != null);
            if (m == null || !(Engine.Invoke(this, m, value != null ? new[] { value } : null) is IEnumerator e))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var c = StartCoroutine(e); c.method = methodName; return c;
        }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);
        public void StopCoroutine(string methodName) { foreach (var c in Engine.coroutines) if (c.owner == (object)this && c.method == methodName) c.done = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.coroutines) if (c.owner == (object)this && c.routine == routine) c.done = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { foreach (var c in Engine.coroutines) if (c.owner == (object)this) c.done = true; }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal bool done, endOfFrame;
        internal int frame;
        internal float time;
        internal object wait;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
}
