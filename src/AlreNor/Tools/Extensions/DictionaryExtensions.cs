/*
 * Merges dictionaries and turns a string-to-int dictionary into a JSONObject.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;

namespace AlreNor.Tools.Extensions
{
    public static class DictionaryExtensions
    {
        // Adds every entry of other; a key already present throws.
        public static void Add<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, Dictionary<TKey, TValue> other)
        {
            // Entries added before a duplicate key throws stay in the target dictionary.
            foreach (var pair in other)
                dictionary.Add(pair.Key, pair.Value);
        }

        /// <summary>
        /// Each pair becomes one field; an empty dictionary yields an empty object.
        /// </summary>
        public static JSONObject ConvertToJSON(this Dictionary<string, int> dictionary)
        {
            var json = new JSONObject();
            foreach (var pair in dictionary)
                json.Add(pair.Key, pair.Value);
            return json;
        }
    }
}
