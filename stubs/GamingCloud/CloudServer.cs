// Stand-in for the game's server (GamingCloud): in-process; catalog from cloud.json, the player's state in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GamingCloudServer
{
    public static class CloudServer
    {
        static JsonObject _catalog;
        static HashSet<string> _owned;                  // product ids
        static HashSet<JsonNode> _claimed;              // achievement entries of the catalog
        static Dictionary<string, string> _activated;   // category -> product id
        static bool _anonymous;

        // Answers JSON for a route and a JSON object body; {"error":"text"} when refused.
        public static string Handle(string route, string json)
        {
            try
            {
                Load();
                return Route(route, JsonNode.Parse(json).AsObject()).ToJsonString();
            }
            catch (Exception e)
            {
                return new JsonObject { ["error"] = e.Message }.ToJsonString();
            }
        }

        static void Load()
        {
            if (_catalog != null) return;
            using (var stream = typeof(CloudServer).Assembly.GetManifestResourceStream("cloud.json"))
                _catalog = JsonNode.Parse(stream).AsObject();
            _owned = new HashSet<string>();
            _claimed = new HashSet<JsonNode>();
            _activated = new Dictionary<string, string>();
            _anonymous = true;
            foreach (var (category, product) in Products())
            {
                if ((bool?)product["owned"] == true)
                    _owned.Add((string)product["id"]);
                if ((bool?)product["activated"] == true)
                    _activated[category] = (string)product["id"];
            }
        }

        static JsonObject Route(string route, JsonObject body)
        {
            switch (route)
            {
                case "sdk/init":
                    return new JsonObject();
                case "account/profile":
                    return Profile();
                case "account/facebook":
                    Text(body, "token"); // refused without a token
                    _anonymous = false;
                    return Profile();
                case "friendship/importFacebook":
                    if (_anonymous)
                        throw Fail("the player is anonymous");
                    return new JsonObject { ["imported"] = _catalog["friends"].AsArray().Count };
                case "apps/list":
                    return new JsonObject { ["apps"] = _catalog["apps"].DeepClone() };
                case "shop/category":
                    return Category(Text(body, "name"));
                case "shop/activate":
                    return Activate(Find(Text(body, "productId")));
                case "shop/unlock":
                    return Unlock(Find(Text(body, "productId")));
                case "achievements/claim":
                    return Claim(Text(body, "key"), Arg<int>(body, "value"));
                case "achievements/threshold":
                    return Threshold(Text(body, "productId"), Arg<bool>(body, "claimed"));
                default:
                    throw Fail("unknown route: " + route);
            }
        }

        static Exception Fail(string message) => new InvalidOperationException(message);

        static T Arg<T>(JsonObject body, string key)
        {
            try
            {
                return body[key].GetValue<T>();
            }
            catch
            {
                throw Fail(key + " is missing or invalid");
            }
        }

        static string Text(JsonObject body, string key)
        {
            string text = Arg<string>(body, key);
            if (text == "")
                throw Fail(key + " is empty");
            return text;
        }

        static JsonObject Profile() => new JsonObject { ["name"] = _catalog["player"]["name"].DeepClone(), ["anonymous"] = _anonymous };

        static IEnumerable<(string category, JsonObject product)> Products() =>
            from c in _catalog["categories"].AsObject() from p in c.Value.AsArray() select (c.Key, p.AsObject());

        static (string category, JsonObject product) Find(string id)
        {
            foreach (var entry in Products())
            {
                if ((string)entry.product["id"] == id)
                    return entry;
            }
            throw Fail("unknown product: " + id);
        }

        // The catalog's product with the player's owned and activated state.
        static JsonObject WithState((string category, JsonObject product) entry)
        {
            var answer = entry.product.DeepClone().AsObject();
            var id = (string)answer["id"];
            answer["owned"] = _owned.Contains(id);
            answer["activated"] = _activated.TryGetValue(entry.category, out string activatedId) && activatedId == id;
            return answer;
        }

        static JsonObject Category(string name)
        {
            if (_catalog["categories"][name] == null)
                throw Fail("unknown category: " + name);
            var products = Products().Where(x => x.category == name).Select(x => (JsonNode)WithState(x)).ToArray();
            return new JsonObject { ["products"] = new JsonArray(products) };
        }

        static JsonObject Activate((string category, JsonObject product) entry)
        {
            var id = (string)entry.product["id"];
            if (!_owned.Contains(id))
                throw Fail("product not owned: " + id);
            _activated[entry.category] = id;
            return WithState(entry);
        }

        static JsonObject Unlock((string category, JsonObject product) entry)
        {
            _owned.Add((string)entry.product["id"]);
            return WithState(entry);
        }

        static IEnumerable<JsonNode> Achievements() => _catalog["achievements"].AsArray();

        // Grants every unclaimed achievement of that key whose threshold the value reaches.
        static JsonObject Claim(string key, int value)
        {
            var granted = new JsonArray();
            var reached = Achievements().Where(a => (string)a["key"] == key && (int)a["threshold"] <= value && !_claimed.Contains(a)).ToList();
            foreach (var achievement in reached)
            {
                _claimed.Add(achievement);
                granted.Add(Unlock(Find((string)achievement["productId"])));
            }
            return new JsonObject { ["products"] = granted };
        }

        static JsonObject Threshold(string productId, bool claimed)
        {
            var achievement = Achievements().FirstOrDefault(a => (string)a["productId"] == productId && _claimed.Contains(a) == claimed);
            if (achievement == null)
                throw Fail("no " + (claimed ? "claimed" : "unclaimed") + " achievement grants " + productId);
            return achievement.DeepClone().AsObject();
        }
    }
}
