// Part of the plain stand-in of the Unity engine for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Inv> invokes = new List<Inv>();
        static readonly List<(Object o, float due)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static bool inFrame;
        internal sealed class Inv { public MonoBehaviour mb; public string name; public float due, rate; public bool dead; }

        public static IReadOnlyList<GameObject> Objects => all.FindAll(g => g.InScene).AsReadOnly();
        public static bool QuitRequested { get; internal set; }
        public static GameObject NewPrefab(string name) => new GameObject(name, true);

        public static void Frame(float deltaTime)
        {
            inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                Input.BeginFrame();
                var snap = behaviours.ToArray();
                foreach (var b in snap)
                    if (!b.started && Runs(b))
                    {
                        b.started = true;
                        if (Call(b, "Start") is IEnumerator e) b.StartCoroutine(e);
                    }
                // No FixedUpdate or physics step runs in this loop, unlike Unity's.
                foreach (var b in snap) if (b.started && Runs(b)) Call(b, "Update");
                RunInvokes();
                RunCoroutines(false);
                foreach (var b in snap) if (b.started && Runs(b)) Call(b, "LateUpdate");
                // OnGUI is called once per frame here, while Unity calls it once for every GUI
                // event, so often several times per frame.
                foreach (var b in snap) if (b.started && Runs(b)) Call(b, "OnGUI");
                RunCoroutines(true);
                Application.WriteScreenshots();
                ApplyDestroys();
                Input.EndFrame();
            }
            finally { inFrame = false; }
        }

        public static void Reset()
        {
            // The scene unloads: its components get OnDestroy first, as Unity's do.
            foreach (var g in all.ToArray())
                if (g.InScene)
                    foreach (var c in g.comps.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
            foreach (var g in all.ToArray())
                if (g.InScene)
                {
                    g.destroyed = true; g.live = false;
                    foreach (var c in g.comps) c.destroyed = true;
                    all.Remove(g);
                }
            foreach (var g in all) if (g.transform.par is object && g.transform.par.destroyed) g.transform.par = null;
            behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            inFrame = false; QuitRequested = false;
            Time.Reset(); Input.Reset(); PlayerPrefs.DeleteAll(); Debug.Reset(); GUI.Reset(); RenderSettings.Reset(); Application.Reset();
            Random.seed = 0;
        }

        public static void Quit()
        {
            QuitRequested = true;
            foreach (var g in all.ToArray())
                if (g.InScene)
                    foreach (var c in g.comps.ToArray())
                        if (c is MonoBehaviour mb && !mb.destroyed) Call(mb, "OnApplicationQuit");
        }

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.en && b.awoken && b.go != null && b.go.live;

        internal static MethodInfo FindMethod(Type t, string name, bool oneArg)
        {
            if (methods.TryGetValue((t, name, oneArg), out var m)) return m;
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var k = t; k != null && k != typeof(MonoBehaviour) && m == null; k = k.BaseType)
                foreach (var c in k.GetMethods(f))
                    if (c.Name == name && !c.ContainsGenericParameters && c.GetParameters().Length == (oneArg ? 1 : 0)) { m = c; break; }
            return methods[(t, name, oneArg)] = m;
        }
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e, target as Object); return null; }
        }
        internal static object Call(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name, false);
            return m == null ? null : Invoke(mb, m, null);
        }

        internal static bool Send(GameObject g, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in g.comps.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                var m = FindMethod(mb.GetType(), name, true);
                if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                { any = true; Invoke(mb, m, new[] { value }); continue; }
                m = FindMethod(mb.GetType(), name, false);
                if (m != null) { any = true; Invoke(mb, m, null); }
            }
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
            return any;
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                Call(mb, "Awake");
            }
            if (mb.en && !mb.onEnabled && !mb.destroyed && mb.go.live) { mb.onEnabled = true; Call(mb, "OnEnable"); }
        }
        static void Disable(Component c)
        {
            if (c is MonoBehaviour mb && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
        }
        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.awoken || mb.destroyed || mb.go == null || !mb.go.live) return;
            if (mb.en) Wake(mb); else Disable(mb);
        }
        internal static void Sync(GameObject g)
        {
            bool now = !g.destroyed && g.InScene && g.activeInHierarchy;
            if (now != g.live)
            {
                g.live = now;
                foreach (var c in g.comps.ToArray()) { if (now) Wake(c); else Disable(c); }
            }
            foreach (var k in g.transform.kids.ToArray()) Sync(k.go);
        }

        internal static List<Object> FindAll(Type type, bool first)
        {
            var r = new List<Object>();
            foreach (var g in all)
            {
                if (!g.InScene || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) r.Add(g);
                else foreach (var c in g.comps) if (type.IsInstanceOfType(c)) r.Add(c);
                if (first && r.Count > 0) break;
            }
            return r;
        }

        internal static void Destroy(Object o, float t)
        {
            if (!Object.Alive(o)) return;
            destroys.Add((o, Time.time + Math.Max(0f, t)));
        }
        static void ApplyDestroys()
        {
            while (true)
            {
                var due = new List<Object>();
                destroys.RemoveAll(d => { if (d.due <= Time.time) { due.Add(d.o); return true; } return false; });
                if (due.Count == 0) break;
                foreach (var o in due) DestroyNow(o);
            }
        }
        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is GameObject g)
            {
                var list = new List<GameObject>();
                void Collect(GameObject x) { list.Add(x); foreach (var k in x.transform.kids) Collect(k.go); }
                Collect(g);
                foreach (var x in list) foreach (var c in x.comps.ToArray()) Disable(c);
                foreach (var x in list)
                    foreach (var c in x.comps.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                g.transform.par?.kids.Remove(g.transform);
                g.transform.par = null;
                foreach (var x in list)
                {
                    x.destroyed = true; x.live = false;
                    foreach (var c in x.comps) c.destroyed = true;
                    all.Remove(x);
                }
                behaviours.RemoveAll(b => b.destroyed);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                Disable(c);
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                c.destroyed = true;
                c.go?.comps.Remove(c);
                if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
            }
            else o.destroyed = true;
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.dead) continue;
                if (!Object.Alive(i.mb)) { i.dead = true; continue; }
                if (!i.mb.go.live || Time.time < i.due) continue;
                if (i.rate > 0f) i.due += i.rate; else i.dead = true;
                var m = FindMethod(i.mb.GetType(), i.name, false);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called.");
                else Invoke(i.mb, m, null);
            }
            invokes.RemoveAll(i => i.dead);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!Object.Alive(c.owner) || !c.owner.go.live) { c.done = true; continue; }
                if (c.endOfFrame != endOfFrame || Time.frameCount < c.frame || Time.time < c.time) continue;
                if (c.wait is Coroutine w && !w.done) continue;
                if (c.wait is WWW www && !www.isDone) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
        internal static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e, c.owner); more = false; }
            if (!more || c.done) { c.done = true; return; }
            var cur = c.routine.Current;
            c.frame = Time.frameCount + 1; c.time = 0f; c.wait = null; c.endOfFrame = false;
            if (cur is WaitForSeconds ws) c.time = Time.time + ws.seconds;
            else if (cur is WaitForEndOfFrame) { c.endOfFrame = true; c.frame = Time.frameCount; }
            else if (cur is Coroutine || cur is WWW) c.wait = cur;
            else if (cur is IEnumerator ie) c.wait = c.owner.StartCoroutine(ie);
        }

        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject g) return CloneGO(g, pos, rot, null);
            if (original is Component comp)
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                CloneGO(comp.gameObject, pos, rot, map);
                return (Object)map[comp];
            }
            var o = original.CloneAsset();
            o.name = original.name + "(Clone)";
            return o;
        }

        static GameObject CloneGO(GameObject src, Vector3? pos, Quaternion? rot, Dictionary<object, object> map)
        {
            map ??= new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CopyTree(src, null, map, pairs);
            root.name = src.name + "(Clone)";
            var t = root.transform;
            t.lp = pos ?? src.transform.position;
            t.lr = rot ?? src.transform.rotation;
            foreach (var (a, b) in pairs) CopyFields(a, b, map);
            foreach (var (_, b) in pairs) b.AfterClone();
            root.asset = false;
            root.live = false;
            Sync(root);
            return root;
        }
        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name, true) { tag = src.tag, layer = src.layer, isStatic = src.isStatic };
            g.activeSelfF = src.activeSelfF;
            map[src] = g; map[src.transform] = g.transform;
            var st = src.transform; var t = g.transform;
            t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
            if (parent != null) { g.asset = false; t.par = parent; parent.kids.Add(t); }
            foreach (var c in src.comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var k in st.kids) CopyTree(k.go, t, map, pairs);
            return g;
        }
        static bool EngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
        /// <summary>
        /// Every instance field is copied, private and non-serialized ones included, unlike Unity's
        /// Instantiate, which copies only serialized fields and leaves the rest at their initial
        /// values.
        /// </summary>
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && !EngineBase(t) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
            if (src is Behaviour b) ((Behaviour)dst).en = b.en;
        }
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var m)) return m;
            var t = v.GetType();
            if (v is Object || t.IsValueType || v is string || v is Delegate || v is Type || v is MemberInfo) return v;
            if (v is Array a)
            {
                var e = t.GetElementType();
                if (a.Rank != 1 || e.IsPrimitive || e.IsEnum || (e.IsValueType && !e.IsGenericType)) return map[v] = a.Clone();
                var na = Array.CreateInstance(e, a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                map[v] = l;
                foreach (var x in (IList)v) l.Add(CopyValue(x, map));
                return l;
            }
            // Dictionaries are copied here, although Unity does not serialize them, so a Unity
            // clone would not get their contents.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var d = (IDictionary)Activator.CreateInstance(t);
                map[v] = d;
                foreach (DictionaryEntry x in (IDictionary)v) d[CopyValue(x.Key, map)] = CopyValue(x.Value, map);
                return d;
            }
            var asm = t.Assembly.GetName().Name;
            if (t.IsDefined(typeof(SerializableAttribute), false) && !asm.StartsWith("System") && asm != "mscorlib" && asm != "netstandard")
            {
                var n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            // Any other object is shared by reference between original and copy; in Unity a clone
            // would not receive it through serialization.
            return v;
        }
    }
}
