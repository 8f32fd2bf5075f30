using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.Achievements.Model
{
    // Reaching Threshold on the user value Key grants a product.
    public class Achievement
    {
        public string Key { get; }
        public int Threshold { get; }
        public string Description { get; }

        internal Achievement(JSONNode json)
        {
            Key = json["key"];
            Threshold = json["threshold"];
            Description = json["description"];
        }
    }
}
