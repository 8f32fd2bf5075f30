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
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal readonly Stack<IEnumerator> _routineStack = new Stack<IEnumerator>();
        internal float _resumeTime;
        internal bool _realtime, _done;
        internal int _lastStepFrame;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float _seconds;

        public WaitForSecondsRealtime(float time)
        {
            _seconds = time;
        }
    }

    public static class EngineLoop
    {
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal static readonly List<Object> _pendingDestroys = new List<Object>();
        static int _frameCount;
        static readonly Dictionary<(Type, string, int), MethodInfo> _methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // One frame: time advances, Start then Update, coroutines resume, deferred Destroy runs, pressed keys are released.
        public static void Frame(float deltaTime)
        {
            _frameCount++;
            Time.Advance(deltaTime);
            var behaviours = _behaviours.ToArray();
            foreach (var behaviour in behaviours)
            {
                if (behaviour && behaviour._activeAndEnabled && !behaviour._started)
                {
                    behaviour._started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (var behaviour in behaviours)
            {
                if (behaviour && behaviour._activeAndEnabled && behaviour._started)
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (var coroutine in _coroutines.ToArray())
            {
                if (!coroutine._done && coroutine._lastStepFrame < _frameCount
                    && (coroutine._realtime ? Time.unscaledTime : Time.time) + 1e-5f >= coroutine._resumeTime)
                {
                    Step(coroutine);
                }
            }
            _coroutines.RemoveAll(c => c._done);
            while (_pendingDestroys.Count > 0)
            {
                var pending = _pendingDestroys.ToArray();
                _pendingDestroys.Clear();
                foreach (var obj in pending)
                {
                    DestroyNow(obj);
                }
            }
            _objects.RemoveAll(g => g._destroyed);
            _behaviours.RemoveAll(b => b._destroyed);
            Input.Release();
        }

        // The system's pause/resume message to every live component.
        public static void ApplicationPause(bool paused)
        {
            foreach (var behaviour in _behaviours.ToArray())
            {
                if (behaviour)
                {
                    Call(behaviour, "OnApplicationPause", paused);
                }
            }
        }

        // Calls a message method (any visibility, searched up the type hierarchy); exceptions are logged.
        internal static void Call(object target, string name, params object[] args)
        {
            var key = (target.GetType(), name, args.Length);
            if (!_methodCache.TryGetValue(key, out MethodInfo method))
            {
                for (var type = target.GetType(); method == null && type != null; type = type.BaseType)
                {
                    method = Array.Find(type.GetMethods(All), m => m.Name == name && m.GetParameters().Length <= args.Length);
                }
                _methodCache[key] = method;
            }
            if (method == null) return;
            try
            {
                var result = method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator && target is MonoBehaviour)
                {
                    ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
                }
            }
            catch (Exception exception)
            {
                var invocationException = exception as TargetInvocationException;
                Debug.LogException(invocationException != null ? invocationException.InnerException : exception);
            }
        }

        static bool Holding => SceneManager._buildingScene != null;

        // Awake once when first active in hierarchy; OnEnable/OnDisable when active-and-enabled changes.
        internal static void Sync(Component component)
        {
            if (Holding || !(component is MonoBehaviour) || !component) return;
            var behaviour = (MonoBehaviour)component;
            var active = behaviour.gameObject.activeInHierarchy;
            if (active && !behaviour._awoken)
            {
                behaviour._awoken = true;
                Call(behaviour, "Awake");
                if (!behaviour) return;
                active = behaviour.gameObject.activeInHierarchy;
            }
            var activeAndEnabled = active && behaviour._enabled;
            if (activeAndEnabled != behaviour._activeAndEnabled)
            {
                behaviour._activeAndEnabled = activeAndEnabled;
                Call(behaviour, activeAndEnabled ? "OnEnable" : "OnDisable");
            }
            if (!active)
            {
                behaviour.StopAllCoroutines();
            }
        }

        internal static void SyncTree(GameObject root)
        {
            if (Holding) return;
            var components = new List<Component>();
            Collect(root, components);
            foreach (var component in components)
            {
                Sync(component);
            }
        }

        static void Collect(GameObject gameObject, List<Component> components)
        {
            components.AddRange(gameObject._components);
            foreach (var child in gameObject.transform._children)
            {
                Collect(child.gameObject, components);
            }
        }

        // After a scene build: Awake for every held component of active objects, then OnEnable, in creation order.
        internal static void Wake()
        {
            foreach (var behaviour in _behaviours.ToArray())
            {
                if (behaviour && !behaviour._awoken && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour._awoken = true;
                    Call(behaviour, "Awake");
                }
            }
            foreach (var behaviour in _behaviours.ToArray())
            {
                Sync(behaviour);
            }
        }

        internal static void Attach(GameObject gameObject, Component component)
        {
            component._gameObject = gameObject;
            gameObject._components.Add(component);
            if (component is MonoBehaviour)
            {
                _behaviours.Add((MonoBehaviour)component);
            }
        }

        // The constructor of fewest parameters, given default values, then the serializer's part.
        internal static object Make(Type type)
        {
            ConstructorInfo constructor = null;
            foreach (var candidate in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (constructor == null || candidate.GetParameters().Length < constructor.GetParameters().Length)
                {
                    constructor = candidate;
                }
            }
            var arguments = Array.ConvertAll(constructor.GetParameters(), p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null);
            var instance = constructor.Invoke(arguments);
            Fill(instance, 0);
            return instance;
        }

        // Null serialized fields (public or [SerializeField]) of type string, array, List<T> or [Serializable] class get an empty value.
        static void Fill(object target, int depth)
        {
            for (var type = target.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(All))
                {
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || field.IsInitOnly
                        || field.IsDefined(typeof(NonSerializedAttribute), false) || field.GetValue(target) != null)
                    {
                        continue;
                    }
                    var fieldType = field.FieldType;
                    object value = null;
                    if (fieldType == typeof(string))
                    {
                        value = "";
                    }
                    else if (fieldType.IsArray)
                    {
                        value = Array.CreateInstance(fieldType.GetElementType(), 0);
                    }
                    else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        value = Activator.CreateInstance(fieldType);
                    }
                    else if (depth < 7 && fieldType.IsClass && !fieldType.IsAbstract && fieldType.IsDefined(typeof(SerializableAttribute), false)
                        && fieldType.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(fieldType) && !typeof(Delegate).IsAssignableFrom(fieldType))
                    {
                        value = Activator.CreateInstance(fieldType, true);
                        Fill(value, depth + 1);
                    }
                    if (value != null)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { _owner = owner, _routine = routine };
            coroutine._routineStack.Push(routine);
            _coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested.
        static void Step(Coroutine coroutine)
        {
            coroutine._lastStepFrame = _frameCount;
            while (!coroutine._done)
            {
                var routine = coroutine._routineStack.Peek();
                bool hasNext;
                try
                {
                    hasNext = routine.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    coroutine._done = true;
                    break;
                }
                if (coroutine._done) break;
                if (!hasNext)
                {
                    coroutine._routineStack.Pop();
                    coroutine._done = coroutine._routineStack.Count == 0;
                    continue;
                }
                var yielded = routine.Current;
                coroutine._resumeTime = 0;
                coroutine._realtime = false;
                // A yielded Coroutine, null or any other value such as WaitForEndOfFrame only
                // waits until the next Frame here, whereas Unity waits for a yielded Coroutine to
                // finish before resuming.
                if (yielded is IEnumerator)
                {
                    coroutine._routineStack.Push((IEnumerator)yielded);
                    continue;
                }
                if (yielded is WaitForSeconds)
                {
                    coroutine._resumeTime = Time.time + ((WaitForSeconds)yielded)._seconds;
                }
                else if (yielded is WaitForSecondsRealtime)
                {
                    coroutine._realtime = true;
                    coroutine._resumeTime = Time.unscaledTime + ((WaitForSecondsRealtime)yielded)._seconds;
                }
                return;
            }
        }

        internal static void DestroyNow(Object obj)
        {
            // A Transform is skipped without any message here, while Unity refuses to destroy a
            // Transform and logs an error.
            if (!obj || obj is Transform) return;
            var components = new List<Component>();
            if (obj is GameObject)
            {
                Collect((GameObject)obj, components);
            }
            else if (obj is Component)
            {
                components.Add((Component)obj);
            }
            foreach (var component in components)
            {
                if (component is MonoBehaviour && component._activeAndEnabled)
                {
                    component._activeAndEnabled = false;
                    Call(component, "OnDisable");
                }
            }
            foreach (var component in components)
            {
                if (component is MonoBehaviour && component._awoken)
                {
                    Call(component, "OnDestroy");
                }
            }
            foreach (var component in components)
            {
                component._destroyed = true;
                if (obj is GameObject)
                {
                    component._gameObject._destroyed = true;
                }
                if (component is MonoBehaviour)
                {
                    ((MonoBehaviour)component).StopAllCoroutines();
                }
            }
            if (obj is GameObject)
            {
                var transform = ((GameObject)obj).transform;
                transform._parent?._children.Remove(transform);
            }
            else if (obj is Component)
            {
                var component = (Component)obj;
                component._gameObject._components.Remove(component);
            }
            obj._destroyed = true;
        }

        // Copies the GameObject tree; references inside it point at the copies; lists are new; UnityEvents are new and empty.
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? ((Component)original).gameObject;
            var copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = Copy(source, copies);
            copy.name = source.name + "(Clone)";
            if (!ReferenceEquals(parent, null))
            {
                copy.transform._parent = parent;
                parent._children.Add(copy.transform);
            }
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                // The rotation is stored as localRotation even under a parent, whereas Unity's
                // Instantiate treats the given rotation as a world rotation.
                copy.transform.localRotation = rotation;
            }
            foreach (var pair in copies)
            {
                if (!(pair.Key is Component) || pair.Key is Transform) continue;
                // Every field of the component's own types, of any visibility and serialized or
                // not, is copied from the source onto an object whose constructor never ran; Unity
                // runs field initializers and copies only serialized fields, so non-serialized
                // state in a clone differs.
                for (var type = pair.Key.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(All))
                    {
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), copies));
                    }
                }
            }
            SyncTree(copy);
            return copies[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> copies)
        {
            var sourceTransform = source.transform;
            var componentTypes = sourceTransform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes;
            var copy = new GameObject(source.name, componentTypes) { tag = source.tag, _activeSelf = source._activeSelf };
            var copyTransform = copy.transform;
            copies[source] = copy;
            copies[sourceTransform] = copyTransform;
            copyTransform.localPosition = sourceTransform.localPosition;
            copyTransform.localRotation = sourceTransform.localRotation;
            copyTransform.localScale = sourceTransform.localScale;
            if (copyTransform is RectTransform)
            {
                ((RectTransform)copyTransform).sizeDelta = ((RectTransform)sourceTransform).sizeDelta;
            }
            foreach (var component in source._components)
            {
                if (component is Transform || !component) continue;
                var componentCopy = (Component)RuntimeHelpers.GetUninitializedObject(component.GetType());
                if (component is Behaviour)
                {
                    ((Behaviour)componentCopy)._enabled = ((Behaviour)component)._enabled;
                }
                Attach(copy, componentCopy);
                copies[component] = componentCopy;
            }
            foreach (var child in sourceTransform._children)
            {
                var childCopy = Copy(child.gameObject, copies).transform;
                childCopy._parent = copyTransform;
                copyTransform._children.Add(childCopy);
            }
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object)
            {
                var obj = (Object)value;
                return copies.TryGetValue(obj, out Object copy) ? copy : obj;
            }
            // Unity copies a UnityEvent's persistent listeners into the clone; here the copy gets
            // a new event with none.
            if (value is UnityEvent) return new UnityEvent();
            var list = value as IList;
            if (list != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var listCopy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    listCopy.Add(Remap(item, copies));
                }
                return listCopy;
            }
            var array = value as Array;
            if (array != null)
            {
                var arrayCopy = (Array)array.Clone();
                for (int i = 0; i < arrayCopy.Length; i++)
                {
                    arrayCopy.SetValue(Remap(array.GetValue(i), copies), i);
                }
                return arrayCopy;
            }
            // Any other reference, including an instance of a [Serializable] class, is returned as
            // is, so the source and the clone share it; Unity deep-copies such serialized
            // instances.
            return value;
        }
    }
}
