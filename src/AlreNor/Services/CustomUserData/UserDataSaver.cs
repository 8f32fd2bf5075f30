using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;

namespace AlreNor.Services.CustomUserData
{
    // The player's saved counters: one JSON object cached under "USER_DATA", loaded on first use.
    // Each module keeps its values in its own section (a sub-object named after the module).
    public static class UserDataSaver
    {
        private const string CACHE_KEY = "USER_DATA";
        private static JSONObject _data;
        private static readonly Dictionary<string, SaveModule> _modules = new Dictionary<string, SaveModule>();

        private static JSONObject Data
        {
            get { return _data ?? (_data = DataCache.GetJSONObject(CACHE_KEY) ?? new JSONObject()); }
        }

        public static int GetInt(string key, int def)
        {
            return Read(Data, key, def);
        }

        public static void SetInt(string key, int value)
        {
            Data.Add(key, value);
        }

        public static void Cache()
        {
            DataCache.CacheJSONObject(CACHE_KEY, Data, -1);
        }

        // Every caller asking for the same name shares one module.
        public static T AddModule<T>(string name) where T : SaveModule, new()
        {
            SaveModule module;
            if (_modules.TryGetValue(name, out module))
                return (T)module;
            var created = new T { Name = name };
            _modules[name] = created;
            return created;
        }

        internal static JSONObject Section(string name)
        {
            var section = Data[name]?.AsObject;
            if (section == null)
            {
                section = new JSONObject();
                Data.Add(name, section);
            }
            return section;
        }

        internal static int Read(JSONNode data, string key, int def)
        {
            var value = data[key];
            return value != null ? (int)value : def;
        }
    }
}
