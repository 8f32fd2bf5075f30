using AlreNor.Tools.Unity;

namespace AlreNor.Template
{
    // The hub scene's controller.
    public class SceneController : ASceneController
    {
    }
}
