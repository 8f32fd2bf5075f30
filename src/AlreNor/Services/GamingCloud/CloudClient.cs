using System;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Request;
using RSG;

namespace AlreNor.Services.GamingCloud
{
    // The one gateway to the game's server.
    public static class CloudClient
    {
        // Sends the body (an empty object when null) to the route; rejects with a RequestException on an "error" answer.
        public static IPromise<JSONNode> Send(string route, JSONNode body = null)
        {
            try
            {
                var answer = JSONNode.Parse(global::GamingCloudServer.CloudServer.Handle(route, (body ?? new JSONObject()).ToString()));
                var error = answer["error"];
                if (error != null)
                    return Promise<JSONNode>.Rejected(new RequestException(route, error));
                return Promise<JSONNode>.Resolved(answer);
            }
            catch (Exception e)
            {
                return Promise<JSONNode>.Rejected(e);
            }
        }
    }
}
