using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlreNor.Tools.Unity
{
    // Controller of a scene opened on top of the game (additively), that can close itself.
    public abstract class ASceneController : MonoBehaviour
    {
        public static void LoadSceneAsync(string sceneName)
        {
            SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }

        public void Close()
        {
            SceneManager.UnloadSceneAsync(gameObject.scene);
        }
    }
}
