using AlreNor.Libs.JSON;
using AlreNor.Services.GamingCloud;
using RSG;

namespace AlreNor.Manager
{
    public static class SDK
    {
        // Opens the session with the server.
        public static IPromise<JSONNode> Init()
        {
            return CloudClient.Send("sdk/init");
        }
    }
}
