// Stand-in for the Unity engine (UnityEngine): time, screen, input, application, logging, gizmos, camera and small engine types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }

        /// <summary>
        /// Time moves only when the host calls Advance, whereas Unity advances these values itself
        /// every frame.
        /// </summary>
        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
            unscaledTime += seconds;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> _pressedKeys = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => _pressedKeys.Contains(key);
        // Host: the key reads as pressed during the next frame only.
        public static void PressKey(KeyCode key) => _pressedKeys.Add(key);
        internal static void Release() => _pressedKeys.Clear();
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// It can be set here so the host can go offline, whereas in Unity it is read-only and
        /// follows the device's network.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath
        {
            get
            {
                // This uses a PERSISTENT_DATA_PATH variable or a temp folder and creates it on
                // each read, whereas Unity gives a fixed folder for each app on the device.
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                return Directory.CreateDirectory(string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "unity-standin-data") : path).FullName;
            }
        }

        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public static class Debug
    {
        static string Line(object message)
        {
            var exception = message as Exception;
            var text = exception != null ? exception.GetType().Name + ": " + exception.Message : message?.ToString() ?? "Null";
            return text.ReplaceLineEndings(" ");
        }

        public static void Log(object message) => Console.WriteLine(Line(message));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + Line(message));
        public static void LogError(object message) => Console.WriteLine("Error: " + Line(message));
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + Line(exception));
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Gizmos are printed here instead of being drawn in the Scene view as in Unity.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) => Console.WriteLine(FormattableString.Invariant($"[Gizmos] WireSphere {center} radius {radius} {color}"));
        public static void DrawLine(Vector3 from, Vector3 to) => Console.WriteLine($"[Gizmos] Line {from} {to} {color}");
    }

    // Orthographic: the transform's position is the view centre, screen (0,0) is bottom-left.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var center = transform.position;
            float halfHeight = orthographicSize, halfWidth = halfHeight * Screen.width / Screen.height;
            return new Vector3(center.x + (position.x / Screen.width * 2 - 1) * halfWidth, center.y + (position.y / Screen.height * 2 - 1) * halfHeight, center.z + position.z);
        }
    }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// The body is empty, whereas Unity rebuilds the layout of every canvas here.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    // A blank placeholder: the art is missing.
    public class Sprite : Object { }

    public class ParticleSystem : Component
    {
        public void Play() => Console.WriteLine("[ParticleSystem] Play " + name);
    }

    public class Collision2D
    {
        public Collision2D(GameObject other)
        {
            gameObject = other;
        }

        public GameObject gameObject { get; }
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }

    public class RectOffset
    {
        public int top;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static bool enabled { get; } = true;

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var parameters = (eventData ?? new Dictionary<string, object>()).Select(p => FormattableString.Invariant($"{p.Key}={p.Value}"));
            Console.WriteLine("[UnityAnalytics] " + customEventName + " {" + string.Join(", ", parameters) + "}");
        }
    }
}
