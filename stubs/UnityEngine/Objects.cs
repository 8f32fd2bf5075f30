// Stand-in for the Unity engine (UnityEngine): objects, components and the transform hierarchy; a plain stand-in, not a re-creation.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool dead;
        string _name = "";
        public virtual string name { get => _name; set => _name = value; }

        // Unity null: a destroyed object equals null and converts to false.
        static bool Alive(Object o) => o is not null && !o.dead;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || !Alive(a) && !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && dead;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)EngineLoop.Clone(original, parent, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)EngineLoop.Clone(original, parent, position, rotation);
        public static Object Instantiate(Object original, Transform parent) => EngineLoop.Clone(original, parent, null, default);
        public static void Destroy(Object obj) { if (obj) EngineLoop.pending.Add(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g) g.slot = SceneManager.ddol;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new();
        internal Scene.Data slot;
        internal bool act = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            EngineLoop.Attach(this, transform);
            slot = SceneManager.building ?? SceneManager.Default;
            EngineLoop.objects.Add(this);
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) => tag == t;
        internal Scene.Data RootSlot { get { var t = transform; while (t._parent is not null) t = t._parent; return t.gameObject.slot; } }
        public Scene scene => new Scene { s = RootSlot };

        public bool activeSelf => act;
        public bool activeInHierarchy => act && (transform._parent is null || transform._parent.gameObject.activeInHierarchy);
        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive instead.")]
        public bool active { get => act; set => SetActive(value); }
        public void SetActive(bool value) { if (act == value) return; act = value; EngineLoop.SyncTree(this); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)EngineLoop.Make(type);
            EngineLoop.Attach(this, c);
            EngineLoop.Sync(c);
            return c;
        }
        public T GetComponent<T>() { foreach (var c in comps) if (c is T t && c) return t; return default; }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t._parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var c = GetComponent<T>();
            foreach (var k in transform.kids) if (c == null) c = k.gameObject.GetComponentInChildren<T>();
            return c;
        }

        public static GameObject Find(string name) => EngineLoop.objects.Find(g => g && g.activeInHierarchy && g.name == name);
        public void SendMessage(string methodName) => Send(methodName);
        public void SendMessage(string methodName, object value) => Send(methodName, value);
        void Send(string m, params object[] args) { foreach (var c in comps.ToArray()) if (c is MonoBehaviour b && b) EngineLoop.Call(b, m, args); }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, on, started;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        public bool enabled { get => en; set { if (en == value) return; en = value; EngineLoop.Sync(this); } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.Start(this, routine);
        public void StopCoroutine(IEnumerator routine) { foreach (var c in EngineLoop.co) if (ReferenceEquals(c.owner, this) && c.root == routine) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in EngineLoop.co) if (ReferenceEquals(c.owner, this)) c.done = true; }
    }

    // World position = parent's world position + localPosition (no rotation or scale maths).
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> kids = new();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal Transform() { }

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }
        public Transform parent { get => _parent; set => SetParent(value); }
        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var w = position;
            var s = go.RootSlot;
            _parent?.kids.Remove(this);
            _parent = parent;
            if (parent is null) go.slot = s; else parent.kids.Add(this);
            if (worldPositionStays) position = w;
            EngineLoop.SyncTree(go);
        }
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        internal RectTransform() { }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var o = (T)EngineLoop.Make(typeof(T));
            EngineLoop.Call(o, "Awake");
            EngineLoop.Call(o, "OnEnable");
            return o;
        }
    }
}
