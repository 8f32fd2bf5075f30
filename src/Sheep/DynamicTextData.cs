using AlreNor.Services.CustomUserData;
using UnityEngine;

namespace Sheep
{
    /// <summary>
    /// A saved counter shown by DynamicTextDisplay, named by its key.
    /// </summary>
    public class DynamicTextData : ScriptableObject
    {
        public string _key;

        public int GetValue()
        {
            return UserDataSaver.GetInt(_key, 0);
        }
    }
}
