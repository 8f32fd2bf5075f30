using System;

namespace AlreNor.Tools.Unity
{
    // A scene chosen in the inspector, used as its name.
    [Serializable]
    public class SceneField
    {
        public string SceneName;

        public static implicit operator string(SceneField field)
        {
            return field?.SceneName;
        }
    }
}
