using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Tools.Extensions
{
    public static class GameObjectExtensions
    {
        // The direct children, as a list that stays valid while they are destroyed.
        public static List<GameObject> GetChildren(this GameObject gameObject)
        {
            var transform = gameObject.transform;
            var children = new List<GameObject>();
            for (int i = 0; i < transform.childCount; i++)
                children.Add(transform.GetChild(i).gameObject);
            return children;
        }
    }
}
