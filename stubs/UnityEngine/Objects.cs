// Stand-in for the Unity engine (UnityEngine): objects, components and the transform hierarchy; a plain stand-in, not a re-creation.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        string _name = "";
        public virtual string name { get => _name; set => _name = value; }

        // Unity null: a destroyed object equals null and converts to false.
        static bool IsAlive(Object obj) => !ReferenceEquals(obj, null) && !obj._destroyed;
        public static implicit operator bool(Object obj) => IsAlive(obj);
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || !IsAlive(a) && !IsAlive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other)
        {
            var otherObject = other as Object;
            if (!ReferenceEquals(otherObject, null)) return this == otherObject;
            return other == null && _destroyed;
        }

        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)EngineLoop.Clone(original, parent, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)EngineLoop.Clone(original, parent, position, rotation);

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                EngineLoop._pendingDestroys.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Unity honours DontDestroyOnLoad only on root objects and warns otherwise; here a
            // child's scene data is set without a warning, and it has no effect because
            // RootSceneData reads the root's.
            var gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (gameObject)
            {
                gameObject._sceneData = SceneManager.DontDestroyOnLoadScene;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Scene.Data _sceneData;
        internal bool _activeSelf = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            EngineLoop.Attach(this, transform);
            _sceneData = SceneManager._buildingScene ?? SceneManager.DefaultScene;
            EngineLoop._objects.Add(this);
            foreach (var type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// An undefined tag just compares unequal here, while Unity logs an error for it.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        internal Scene.Data RootSceneData
        {
            get
            {
                var root = transform;
                while (!ReferenceEquals(root._parent, null))
                {
                    root = root._parent;
                }
                return root.gameObject._sceneData;
            }
        }

        public Scene scene => new Scene { _data = RootSceneData };

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform._parent is null || transform._parent.gameObject.activeInHierarchy);
        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive instead.")]
        public bool active => _activeSelf;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            EngineLoop.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)EngineLoop.Make(type);
            EngineLoop.Attach(this, component);
            EngineLoop.Sync(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in _components)
            {
                if (component is T && component)
                {
                    return (T)(object)component;
                }
            }
            return default;
        }

        /// <summary>
        /// Inactive objects are searched too; Unity's parameterless GetComponentInParent returns
        /// only components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var current = transform; !ReferenceEquals(current, null); current = current._parent)
            {
                var component = current.gameObject.GetComponent<T>();
                if (component != null) return component;
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var component = GetComponent<T>();
            foreach (var child in transform._children)
            {
                if (component == null)
                {
                    component = child.gameObject.GetComponentInChildren<T>();
                }
            }
            return component;
        }

        /// <summary>
        /// Only the exact name is compared; Unity also accepts a path with '/' separators.
        /// </summary>
        public static GameObject Find(string name) => EngineLoop._objects.Find(g => g && g.activeInHierarchy && g.name == name);
        public void SendMessage(string methodName) => Send(methodName);
        public void SendMessage(string methodName, object value) => Send(methodName, value);

        /// <summary>
        /// A message with no receiver is ignored silently, whereas Unity's default
        /// SendMessageOptions.RequireReceiver logs an error.
        /// </summary>
        void Send(string methodName, params object[] args)
        {
            foreach (var component in _components.ToArray())
            {
                if (component is MonoBehaviour && component)
                {
                    EngineLoop.Call(component, methodName, args);
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken, _activeAndEnabled, _started;
        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        /// <summary>
        /// Only the getter is overridden, so assigning name on a component sets the inherited
        /// field, which this getter never reads, while in Unity it renames the GameObject.
        /// </summary>
        public override string name => _gameObject.name;
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                EngineLoop.Sync(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.Start(this, routine);

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var coroutine in EngineLoop._coroutines)
            {
                if (ReferenceEquals(coroutine._owner, this) && coroutine._routine == routine)
                {
                    coroutine._done = true;
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in EngineLoop._coroutines)
            {
                if (ReferenceEquals(coroutine._owner, this))
                {
                    coroutine._done = true;
                }
            }
        }
    }

    // World position = parent's world position + localPosition (no rotation or scale maths).
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal Transform() { }

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }

        public Transform parent => _parent;

        public void SetParent(Transform parent)
        {
            var worldPosition = position;
            var rootSceneData = _gameObject.RootSceneData;
            _parent?._children.Remove(this);
            _parent = parent;
            if (parent is null)
            {
                _gameObject._sceneData = rootSceneData;
            }
            else
            {
                parent._children.Add(this);
            }
            position = worldPosition;
            EngineLoop.SyncTree(_gameObject);
        }

        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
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
            var instance = (T)EngineLoop.Make(typeof(T));
            EngineLoop.Call(instance, "Awake");
            EngineLoop.Call(instance, "OnEnable");
            return instance;
        }
    }
}
