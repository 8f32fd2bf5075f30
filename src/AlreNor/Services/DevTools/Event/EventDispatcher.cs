using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.DevTools.Event
{
    // Named events: Trigger calls every listener of that name and type.
    // A listener with an owner is dropped once the owner is destroyed.
    public static class EventDispatcher
    {
        private class Listener
        {
            public Delegate Action;
            public GameObject Owner;

            // A destroyed owner compares equal to null; a listener without owner lives on.
            public bool IsDead => !ReferenceEquals(Owner, null) && !Owner;
        }

        private static readonly Dictionary<string, List<Listener>> _listeners = new Dictionary<string, List<Listener>>();

        public static void Listen<T>(ListenerRef listenerRef, string name, Action<T> action, GameObject owner = null)
        {
            List<Listener> list;
            if (!_listeners.TryGetValue(name, out list))
            {
                list = new List<Listener>();
                _listeners[name] = list;
            }
            list.Add(new Listener { Action = action, Owner = owner });
        }

        public static void Trigger<T>(string name, T value)
        {
            List<Listener> list;
            if (!_listeners.TryGetValue(name, out list))
                return;
            list.RemoveAll(l => l.IsDead);
            foreach (var listener in list.ToArray())
            {
                var action = listener.Action as Action<T>;
                if (!listener.IsDead && action != null)
                    action(value);
            }
        }
    }

    // The handle a caller listens with.
    public class ListenerRef
    {
    }
}
