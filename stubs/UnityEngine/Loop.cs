// Stand-in for the Unity engine (UnityEngine): the player loop (life cycle, coroutines, Instantiate, deferred Destroy) that the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new();
        internal float until;
        internal bool real, done;
        internal int frame;
    }

    public sealed class WaitForSeconds { internal readonly float s; public WaitForSeconds(float seconds) { s = seconds; } }
    public sealed class WaitForSecondsRealtime { internal readonly float s; public WaitForSecondsRealtime(float time) { s = time; } }

    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<MonoBehaviour> behaviours = new();
        internal static readonly List<Coroutine> co = new();
        internal static readonly List<Object> pending = new();
        static int frame;
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // One frame: time advances, Start then Update, coroutines resume, deferred Destroy runs, pressed keys are released.
        public static void Frame(float deltaTime)
        {
            frame++;
            Time.Advance(deltaTime);
            var bs = behaviours.ToArray();
            foreach (var b in bs) if (b && b.on && !b.started) { b.started = true; Call(b, "Start"); }
            foreach (var b in bs) if (b && b.on && b.started) Call(b, "Update");
            foreach (var c in co.ToArray())
                if (!c.done && c.frame < frame && (c.real ? Time.unscaledTime : Time.time) + 1e-5f >= c.until) Step(c);
            co.RemoveAll(c => c.done);
            while (pending.Count > 0) { var p = pending.ToArray(); pending.Clear(); foreach (var o in p) DestroyNow(o); }
            objects.RemoveAll(g => g.dead);
            behaviours.RemoveAll(b => b.dead);
            Input.Release();
        }

        // The system's pause/resume message to every live component.
        public static void ApplicationPause(bool paused) { foreach (var b in behaviours.ToArray()) if (b) Call(b, "OnApplicationPause", paused); }

        // Calls a message method (any visibility, searched up the type hierarchy); exceptions are logged.
        internal static void Call(object target, string name, params object[] args)
        {
            var t = target.GetType();
            if (!cache.TryGetValue((t, name, args.Length), out var m))
            {
                for (var x = t; m == null && x != null; x = x.BaseType) m = Array.Find(x.GetMethods(All), i => i.Name == name && i.GetParameters().Length <= args.Length);
                cache[(t, name, args.Length)] = m;
            }
            if (m == null) return;
            try
            {
                var r = m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
                if (r is IEnumerator e && target is MonoBehaviour b) b.StartCoroutine(e);
            }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException i ? i.InnerException : e); }
        }

        static bool Holding => SceneManager.building != null;

        // Awake once when first active in hierarchy; OnEnable/OnDisable when active-and-enabled changes.
        internal static void Sync(Component c)
        {
            if (Holding || !(c is MonoBehaviour b) || !b) return;
            var act = b.gameObject.activeInHierarchy;
            if (act && !b.awoken) { b.awoken = true; Call(b, "Awake"); if (!b) return; act = b.gameObject.activeInHierarchy; }
            var on = act && b.en;
            if (on != b.on) { b.on = on; Call(b, on ? "OnEnable" : "OnDisable"); }
            if (!act) b.StopAllCoroutines();
        }

        internal static void SyncTree(GameObject g)
        {
            if (Holding) return;
            var l = new List<Component>();
            Collect(g, l);
            foreach (var c in l) Sync(c);
        }

        static void Collect(GameObject g, List<Component> l) { l.AddRange(g.comps); foreach (var k in g.transform.kids) Collect(k.gameObject, l); }

        // After a scene build: Awake for every held component of active objects, then OnEnable, in creation order.
        internal static void Wake()
        {
            foreach (var b in behaviours.ToArray()) if (b && !b.awoken && b.gameObject.activeInHierarchy) { b.awoken = true; Call(b, "Awake"); }
            foreach (var b in behaviours.ToArray()) Sync(b);
        }

        internal static void Attach(GameObject g, Component c)
        {
            c.go = g;
            g.comps.Add(c);
            if (c is MonoBehaviour b) behaviours.Add(b);
        }

        // The constructor of fewest parameters, given default values, then the serializer's part.
        internal static object Make(Type t)
        {
            ConstructorInfo k = null;
            foreach (var c in t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (k == null || c.GetParameters().Length < k.GetParameters().Length) k = c;
            var o = k.Invoke(Array.ConvertAll(k.GetParameters(), p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null));
            Fill(o, 0);
            return o;
        }

        // Null serialized fields (public or [SerializeField]) of type string, array, List<T> or [Serializable] class get an empty value.
        static void Fill(object o, int depth)
        {
            for (var t = o.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(All))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(o) != null) continue;
                    var ft = f.FieldType;
                    object v = null;
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                    else if (depth < 7 && ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false) && ft.Assembly != typeof(object).Assembly
                        && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)) Fill(v = Activator.CreateInstance(ft, true), depth + 1);
                    if (v != null) f.SetValue(o, v);
                }
        }

        internal static Coroutine Start(MonoBehaviour b, IEnumerator r)
        {
            if (!b.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = b, root = r };
            c.stack.Push(r);
            co.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested.
        static void Step(Coroutine c)
        {
            c.frame = frame;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; break; }
                if (c.done) break;
                if (!more) { c.stack.Pop(); c.done = c.stack.Count == 0; continue; }
                var y = top.Current;
                c.until = 0; c.real = false;
                if (y is IEnumerator e2) { c.stack.Push(e2); continue; }
                if (y is WaitForSeconds w) c.until = Time.time + w.s;
                else if (y is WaitForSecondsRealtime r) { c.real = true; c.until = Time.unscaledTime + r.s; }
                return;
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (!o || o is Transform) return;
            var cs = new List<Component>();
            if (o is GameObject g) Collect(g, cs); else if (o is Component one) cs.Add(one);
            foreach (var c in cs) if (c is MonoBehaviour b && b.on) { b.on = false; Call(b, "OnDisable"); }
            foreach (var c in cs) if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
            foreach (var c in cs)
            {
                c.dead = true;
                if (o is GameObject) c.go.dead = true;
                if (c is MonoBehaviour b) b.StopAllCoroutines();
            }
            if (o is GameObject x) x.transform._parent?.kids.Remove(x.transform);
            else if (o is Component y) y.go.comps.Remove(y);
            o.dead = true;
        }

        // Copies the GameObject tree; references inside it point at the copies; lists are new; UnityEvents are new and empty.
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = Copy(src, map);
            copy.name = src.name + "(Clone)";
            if (parent is not null) { copy.transform._parent = parent; parent.kids.Add(copy.transform); }
            if (position.HasValue) { copy.transform.position = position.Value; copy.transform.localRotation = rotation; }
            foreach (var kv in map)
                if (kv.Key is Component && !(kv.Key is Transform))
                    for (var t = kv.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                        foreach (var f in t.GetFields(All)) f.SetValue(kv.Value, Remap(f.GetValue(kv.Key), map));
            SyncTree(copy);
            return map[original];
        }

        static GameObject Copy(GameObject s, Dictionary<Object, Object> map)
        {
            var st = s.transform;
            var g = new GameObject(s.name, st is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { tag = s.tag, act = s.act };
            var t = g.transform;
            map[s] = g; map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (t is RectTransform rt) rt.sizeDelta = ((RectTransform)st).sizeDelta;
            foreach (var c in s.comps)
            {
                if (c is Transform || !c) continue;
                var n = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).en = b.en;
                Attach(g, n);
                map[c] = n;
            }
            foreach (var k in st.kids) { var kt = Copy(k.gameObject, map).transform; kt._parent = t; t.kids.Add(kt); }
            return g;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is UnityEvent) return new UnityEvent();
            if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) n.Add(Remap(x, map));
                return n;
            }
            if (v is Array a)
            {
                var n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
                return n;
            }
            return v;
        }
    }
}
