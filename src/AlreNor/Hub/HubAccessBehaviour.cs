/*
 * Loads the hub scene chosen in the inspector when its button is clicked.
 */
using AlreNor.Tools.Unity;
using UnityEngine;

namespace AlreNor.Hub
{
    public class HubAccessBehaviour : MonoBehaviour
    {
        [SerializeField]
        SceneField Landscape;
        [SerializeField]
        SceneField Portrait;
        [SerializeField]
        HUB_CHOOSED _choosenHub;

        private enum HUB_CHOOSED
        {
            LANDSCAPE,
            PORTRAIT
        }

        public void ClickOnButton()
        {
            // Portrait is the default; only the LANDSCAPE choice picks the other scene, and the
            // SceneField is assigned directly as the scene name string.
            string sceneName = Portrait;

            if (_choosenHub == HUB_CHOOSED.LANDSCAPE)
            {
                sceneName = Landscape;
            }

            ASceneController.LoadSceneAsync(sceneName);
        }
    }
}
