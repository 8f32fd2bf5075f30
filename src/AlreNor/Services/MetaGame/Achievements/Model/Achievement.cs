using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.Achievements.Model
{
    // The server's achievement: reaching its threshold on a user value grants a product.
    public class Achievement
    {
        public string Description { get; }

        internal Achievement(JSONNode json)
        {
            Description = json["description"];
        }
    }
}
