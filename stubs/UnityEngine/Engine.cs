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
        internal static void Advance(float dt) { unscaledDeltaTime = dt; deltaTime = dt * timeScale; time += deltaTime; unscaledTime += dt; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        // Host: the key reads as pressed during the next frame only.
        public static void PressKey(KeyCode key) => down.Add(key);
        internal static void Release() => down.Clear();
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                return Directory.CreateDirectory(string.IsNullOrEmpty(p) ? Path.Combine(Path.GetTempPath(), "unity-standin-data") : p).FullName;
            }
        }
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public static class Debug
    {
        static string Line(object m) => (m is Exception e ? e.GetType().Name + ": " + e.Message : m?.ToString() ?? "Null").ReplaceLineEndings(" ");
        public static void Log(object message) => Console.WriteLine(Line(message));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + Line(message));
        public static void LogError(object message) => Console.WriteLine("Error: " + Line(message));
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + Line(exception));
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) => Console.WriteLine(FormattableString.Invariant($"[Gizmos] WireSphere {center} radius {radius} {color}"));
        public static void DrawLine(Vector3 from, Vector3 to) => Console.WriteLine($"[Gizmos] Line {from} {to} {color}");
    }

    // Orthographic: the transform's position is the view centre, screen (0,0) is bottom-left.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            float h = orthographicSize, w = h * Screen.width / Screen.height;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * w, c.y + (p.y / Screen.height * 2 - 1) * h, c.z + p.z);
        }
    }

    public class Canvas : Behaviour { public static void ForceUpdateCanvases() { } }

    // A blank placeholder: the art is missing.
    public class Sprite : Object { }

    public class ParticleSystem : Component { public void Play() => Console.WriteLine("[ParticleSystem] Play " + name); }

    public class Collision2D
    {
        public Collision2D(GameObject other) { gameObject = other; }
        public GameObject gameObject { get; }
    }

    public static class AudioListener { public static bool pause { get; set; } }

    public class RectOffset { public int left, right, top, bottom; }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static bool enabled { get; set; } = true;
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Console.WriteLine("[UnityAnalytics] " + customEventName + " {" + string.Join(", ", (eventData ?? new Dictionary<string, object>()).Select(p => FormattableString.Invariant($"{p.Key}={p.Value}"))) + "}");
    }
}
