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
                CreateIfMissing();
                return _instance;
            }
        }

        internal static void Post(Action action)
        {
            _queue.Enqueue(action);
            CreateIfMissing();
        }

        private static void CreateIfMissing()
        {
            if (_instance) return;
            var runner = new GameObject("MainThreadRunner");
            DontDestroyOnLoad(runner);
            _instance = runner.AddComponent<MainThreadRunner>();
        }

        private void Update()
        {
            // Only what was posted before this frame; later posts wait for the next one.
            for (int left = _queue.Count; left > 0; left--)
                _queue.Dequeue()();
        }
    }
}
