// Stand-in for Unity's scene management (UnityEngine.SceneManagement): no scene files; the host registers the code that builds each scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Scene work is done at once.
    public class AsyncOperation { public bool isDone => true; }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal sealed class Data { internal string name; }
        internal Data s;
        public string name => s?.name;
        public GameObject[] GetRootGameObjects() { var t = s; return EngineLoop.objects.FindAll(g => g && g.transform._parent is null && g.slot == t).ToArray(); }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builds = new();
        static readonly List<Scene.Data> loaded = new();
        internal static Scene.Data building;
        internal static readonly Scene.Data ddol = new Scene.Data { name = "DontDestroyOnLoad" }, untitled = new Scene.Data { name = "Untitled" };
        internal static Scene.Data Default => loaded.Count > 0 ? loaded[0] : untitled;

        public static int sceneCount => loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene { s = loaded[index] };

        // Host: the code that builds a scene; objects made while it runs belong to that scene.
        public static void RegisterScene(string name, Action build) => builds[name] = build;
        public static void LoadScene(string name) => LoadSceneAsync(name, LoadSceneMode.Additive);

        // Life-cycle calls are held during the build, then Awake and OnEnable run.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!builds.TryGetValue(sceneName, out var build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered");
                return null;
            }
            if (mode == LoadSceneMode.Single) foreach (var s in loaded.ToArray()) UnloadSceneAsync(new Scene { s = s });
            var slot = new Scene.Data { name = sceneName };
            loaded.Add(slot);
            var prev = building;
            building = slot;
            try { build(); }
            finally { building = prev; }
            if (prev == null) EngineLoop.Wake();
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!loaded.Remove(scene.s)) return null;
            foreach (var g in scene.GetRootGameObjects()) EngineLoop.DestroyNow(g);
            return new AsyncOperation();
        }
    }
}
