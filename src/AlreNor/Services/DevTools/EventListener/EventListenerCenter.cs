using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.DevTools.EventListener
{
    // Named pools of values, created on first request.
    public static class EventListenerCenter
    {
        private static readonly Dictionary<string, EventListenerPool> _pools = new Dictionary<string, EventListenerPool>();

        public static EventListenerPool GetPool(string name)
        {
            if (!_pools.TryGetValue(name, out var pool))
                _pools[name] = pool = new EventListenerPool();
            return pool;
        }
    }

    // Values by key, with subscribers that live as long as their GameObject.
    public class EventListenerPool
    {
        private class Subscription
        {
            public string Key;
            public GameObject Owner;
            public Delegate Action;
        }

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        // The stored value is not replayed: the first call comes with the next notification.
        public void SubscribeUntilDestroy<T>(string key, GameObject owner, Action<T> action)
        {
            _subscriptions.Add(new Subscription { Key = key, Owner = owner, Action = action });
        }

        // Stores the value and notifies the key's subscribers, even when it did not change.
        public void SetValueAndForceNotify<T>(string key, T value)
        {
            _values[key] = value;
            _subscriptions.RemoveAll(s => !s.Owner);
            foreach (var s in _subscriptions.ToArray())
            {
                if (s.Key == key && s.Owner && s.Action is Action<T> action)
                    action(value);
            }
        }
    }
}
