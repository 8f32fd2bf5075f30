using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.DevTools.EventListener
{
    // Named pools of subscribers, created on first request.
    public static class EventListenerCenter
    {
        private static readonly Dictionary<string, EventListenerPool> _pools = new Dictionary<string, EventListenerPool>();

        public static EventListenerPool GetPool(string name)
        {
            EventListenerPool pool;
            if (!_pools.TryGetValue(name, out pool))
            {
                pool = new EventListenerPool();
                _pools[name] = pool;
            }
            return pool;
        }
    }

    // Subscribers by key, that live as long as their GameObject.
    public class EventListenerPool
    {
        private class Subscription
        {
            public string Key;
            public GameObject Owner;
            public Delegate Action;
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        // A value notified earlier is not replayed: the first call comes with the next notification.
        public void SubscribeUntilDestroy<T>(string key, GameObject owner, Action<T> action)
        {
            _subscriptions.Add(new Subscription { Key = key, Owner = owner, Action = action });
        }

        // Notifies the key's subscribers, even when the value did not change.
        public void SetValueAndForceNotify<T>(string key, T value)
        {
            _subscriptions.RemoveAll(s => !s.Owner);
            foreach (var subscription in _subscriptions.ToArray())
            {
                var action = subscription.Action as Action<T>;
                if (subscription.Key == key && subscription.Owner && action != null)
                    action(value);
            }
        }
    }
}
