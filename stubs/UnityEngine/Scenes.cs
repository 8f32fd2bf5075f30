// Stand-in for Unity's scene management (UnityEngine.SceneManagement): no scene files; the host registers the code that builds each scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Scene work is done at once.
    public class AsyncOperation { }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Additive exists in this stub; Unity's enum also has Single, which closes the scenes
    /// already loaded.
    /// </summary>
    public enum LoadSceneMode { Additive }

    public struct Scene
    {
        internal sealed class Data { }
        internal Data _data;

        public GameObject[] GetRootGameObjects()
        {
            var data = _data;
            return EngineLoop._objects.FindAll(g => g && g.transform._parent is null && g._sceneData == data).ToArray();
        }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
        static readonly List<Scene.Data> _loadedScenes = new List<Scene.Data>();
        internal static Scene.Data _buildingScene;
        internal static readonly Scene.Data DontDestroyOnLoadScene = new Scene.Data();
        internal static readonly Scene.Data UntitledScene = new Scene.Data();
        internal static Scene.Data DefaultScene => _loadedScenes.Count > 0 ? _loadedScenes[0] : UntitledScene;

        public static int sceneCount => _loadedScenes.Count;
        public static Scene GetSceneAt(int index) => new Scene { _data = _loadedScenes[index] };

        // Host: the code that builds a scene; objects made while it runs belong to that scene.
        public static void RegisterScene(string name, Action build) => _sceneBuilders[name] = build;
        /// <summary>
        /// Unity's LoadScene uses Single mode and replaces the loaded scenes; this stub adds the
        /// scene beside them and builds it at once, and LoadSceneAsync ignores its mode argument.
        /// </summary>
        public static void LoadScene(string name) => LoadSceneAsync(name, LoadSceneMode.Additive);

        // Life-cycle calls are held during the build, then Awake and OnEnable run.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!_sceneBuilders.TryGetValue(sceneName, out Action build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered");
                return null;
            }
            var scene = new Scene.Data();
            _loadedScenes.Add(scene);
            var previousBuildingScene = _buildingScene;
            _buildingScene = scene;
            try
            {
                build();
            }
            finally
            {
                _buildingScene = previousBuildingScene;
            }
            if (previousBuildingScene == null)
            {
                EngineLoop.Wake();
            }
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!_loadedScenes.Remove(scene._data)) return null;
            foreach (var root in scene.GetRootGameObjects())
            {
                EngineLoop.DestroyNow(root);
            }
            return new AsyncOperation();
        }
    }
}
