using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Tools.Unity
{
    // Hidden object that survives scene loads: runs posted actions on the next frame and hosts framework coroutines.
    internal class MainThreadRunner : MonoBehaviour
    {
        private static MainThreadRunner _instance;
        private static readonly Queue<Action> _queue = new Queue<Action>();

        internal static MainThreadRunner Instance
        {
            get
            {
                if (!_instance)
                {
                    var go = new GameObject("MainThreadRunner");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<MainThreadRunner>();
                }
                return _instance;
            }
        }

        internal static void Post(Action action)
        {
            _queue.Enqueue(action);
            _ = Instance;
        }

        private void Update()
        {
            // Only what was posted before this frame; later posts wait for the next one.
            for (int n = _queue.Count; n > 0; n--)
                _queue.Dequeue()();
        }
    }
}
