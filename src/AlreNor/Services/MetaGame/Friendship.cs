using AlreNor.Services.GamingCloud;
using RSG;

namespace AlreNor.Services.MetaGame
{
    public static class Friendship
    {
        // Resolves with the number of friends imported; rejected for an anonymous player.
        public static IPromise<int> ImportAllFacebookFriends()
        {
            return CloudClient.Send("friendship/importFacebook").Then(json => (int)json["imported"]);
        }
    }
}
