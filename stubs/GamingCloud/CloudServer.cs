// Stand-in for the game's server (GamingCloud): in-process; catalog from cloud.json, the player's state in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GamingCloudServer
{
    public static class CloudServer
    {
        static readonly object Gate = new object();
        static JsonObject _catalog;
        static HashSet<string> _owned;                  // product ids
        static HashSet<JsonNode> _claimed;              // achievement entries of the catalog
        static Dictionary<string, string> _activated;   // category -> product id
        static Dictionary<string, int> _values;         // achievement key -> last value
        static bool _anonymous;
        static int _sessions;

        // Answers JSON for a route and a JSON body; {"error":"text"} when refused.
        public static string Handle(string route, string json)
        {
            lock (Gate)
            {
                try
                {
                    Load();
                    var body = string.IsNullOrWhiteSpace(json) ? new JsonObject() : JsonNode.Parse(json) as JsonObject;
                    return Route(route, body ?? throw Fail("the body is not a JSON object")).ToJsonString();
                }
                catch (Exception e) { return new JsonObject { ["error"] = e.Message }.ToJsonString(); }
            }
        }

        static void Load()
        {
            if (_catalog != null) return;
            using (var s = typeof(CloudServer).Assembly.GetManifestResourceStream("cloud.json"))
                _catalog = JsonNode.Parse(s).AsObject();
            _owned = new HashSet<string>(); _claimed = new HashSet<JsonNode>();
            _activated = new Dictionary<string, string>(); _values = new Dictionary<string, int>();
            _anonymous = true; _sessions = 0;
            foreach (var (category, p) in Products())
            {
                if ((bool?)p["owned"] == true) _owned.Add((string)p["id"]);
                if ((bool?)p["activated"] == true) _activated[category] = (string)p["id"];
            }
        }

        static JsonNode Route(string route, JsonObject q) => route switch
        {
            "sdk/init" => new JsonObject { ["session"] = "session-" + ++_sessions },
            "account/profile" => Profile(),
            "account/facebook" => Facebook(Text(q, "token")),
            "friendship/importFacebook" => _anonymous ? throw Fail("the player is anonymous")
                : new JsonObject { ["imported"] = _catalog["friends"].AsArray().Count },
            "apps/list" => new JsonObject { ["apps"] = _catalog["apps"].DeepClone() },
            "shop/category" => Category(Text(q, "name")),
            "shop/activate" => Activate(Find(Text(q, "productId"))),
            "shop/unlock" => Unlock(Find(Text(q, "productId"))),
            "achievements/claim" => Claim(Text(q, "key"), Arg<int>(q, "value")),
            "achievements/threshold" => Threshold(Text(q, "productId"), Arg<bool>(q, "claimed")),
            _ => throw Fail("unknown route: " + route)
        };

        static Exception Fail(string message) => new InvalidOperationException(message);

        static T Arg<T>(JsonObject q, string key)
        {
            try { return q[key].GetValue<T>(); } catch { throw Fail(key + " is missing or invalid"); }
        }

        static string Text(JsonObject q, string key) => Arg<string>(q, key) is var s && s != "" ? s : throw Fail(key + " is empty");

        static JsonObject Profile() => new JsonObject
        {
            ["id"] = _catalog["player"]["id"].DeepClone(), ["name"] = _catalog["player"]["name"].DeepClone(), ["anonymous"] = _anonymous
        };

        static JsonObject Facebook(string token) { _anonymous = false; return Profile(); }

        static IEnumerable<(string, JsonObject)> Products() =>
            from c in _catalog["categories"].AsObject() from p in c.Value.AsArray() select (c.Key, p.AsObject());

        static (string category, JsonObject p) Find(string id) =>
            Products().FirstOrDefault(x => (string)x.Item2["id"] == id) is var f && f.Item2 != null ? f : throw Fail("unknown product: " + id);

        static JsonObject P((string category, JsonObject p) x)
        {
            var o = x.p.DeepClone().AsObject();
            var id = (string)o["id"];
            o["owned"] = _owned.Contains(id);
            o["activated"] = _activated.TryGetValue(x.category, out var a) && a == id;
            return o;
        }

        static JsonObject Category(string name) =>
            _catalog["categories"][name] == null ? throw Fail("unknown category: " + name) : new JsonObject
            {
                ["name"] = name, ["products"] = new JsonArray(Products().Where(x => x.Item1 == name).Select(x => (JsonNode)P(x)).ToArray())
            };

        static JsonObject Activate((string category, JsonObject p) x)
        {
            var id = (string)x.p["id"];
            if (!_owned.Contains(id)) throw Fail("product not owned: " + id);
            _activated[x.category] = id;
            return P(x);
        }

        static JsonObject Unlock((string, JsonObject p) x) { _owned.Add((string)x.p["id"]); return P(x); }

        static IEnumerable<JsonNode> Achievements() => _catalog["achievements"].AsArray();

        // Stores the value, then grants every unclaimed achievement of that key whose threshold it reaches.
        static JsonObject Claim(string key, int value)
        {
            _values[key] = value;
            var granted = new JsonArray();
            foreach (var a in Achievements().Where(a => (string)a["key"] == key && (int)a["threshold"] <= value && !_claimed.Contains(a)).ToList())
            {
                _claimed.Add(a);
                granted.Add(Unlock(Find((string)a["productId"])));
            }
            return new JsonObject { ["products"] = granted };
        }

        static JsonObject Threshold(string productId, bool claimed)
        {
            var a = Achievements().FirstOrDefault(x => (string)x["productId"] == productId && _claimed.Contains(x) == claimed)
                ?? throw Fail("no " + (claimed ? "claimed" : "unclaimed") + " achievement grants " + productId);
            var o = a.DeepClone().AsObject();
            o["claimed"] = claimed;
            return o;
        }
    }
}
