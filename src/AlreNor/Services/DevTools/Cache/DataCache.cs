using System;
using System.IO;
using AlreNor.Libs.JSON;
using UnityEngine;

namespace AlreNor.Services.DevTools.Cache
{
    // One file per key under the persistent data path: the expiry (unix seconds, -1 for never) on the first line, the JSON after.
    public static class DataCache
    {
        private static string PathOf(string key)
        {
            return Path.Combine(Application.persistentDataPath, key + ".cache");
        }

        public static JSONObject GetJSONObject(string key)
        {
            var path = PathOf(key);
            if (!File.Exists(path))
                return null;
            var text = File.ReadAllText(path);
            int newline = text.IndexOf('\n');
            long expiry = long.Parse(text.Substring(0, newline));
            if (expiry != -1 && expiry < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            {
                File.Delete(path);
                return null;
            }
            return JSONNode.Parse(text.Substring(newline + 1))?.AsObject;
        }

        // Lifetime in seconds; -1 never expires.
        public static void CacheJSONObject(string key, JSONNode obj, int lifetime)
        {
            long expiry = lifetime == -1 ? -1 : DateTimeOffset.UtcNow.ToUnixTimeSeconds() + lifetime;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(PathOf(key), expiry + "\n" + obj);
        }
    }
}
