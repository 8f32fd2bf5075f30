/*
 * Fetches apps/list from the server and maps it into App objects.
 */
using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.GamingCloud;
using RSG;

namespace AlreNor.Services.MetaGame.HubApps
{
    public static class GlobalAppManager
    {
        // The maker's other apps, as the server lists them.
        public static IPromise<List<App>> GetOtherApps()
        {
            // Each child of apps becomes one App from its name and url fields, in the server's
            // order.
            return CloudClient.Send("apps/list").Then(json => json["apps"].Children
                .Select(app => new App { Name = app["name"], Url = app["url"] })
                .ToList());
        }
    }

    public class App
    {
        public string Name;
        public string Url;
    }
}
