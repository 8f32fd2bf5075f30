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
            public ListenerRef Ref;
            public Delegate Action;
            public GameObject Owner;

            // A destroyed owner compares equal to null; a listener without owner lives on.
            public bool IsDead => Owner is not null && !Owner;
        }

        private static readonly Dictionary<string, List<Listener>> _listeners = new Dictionary<string, List<Listener>>();

        public static void Listen<T>(ListenerRef listenerRef, string name, Action<T> action, GameObject owner = null)
        {
            if (!_listeners.TryGetValue(name, out var list))
                _listeners[name] = list = new List<Listener>();
            list.Add(new Listener { Ref = listenerRef, Action = action, Owner = owner });
        }

        public static void Trigger<T>(string name, T value)
        {
            if (!_listeners.TryGetValue(name, out var list))
                return;
            list.RemoveAll(l => l.IsDead);
            foreach (var listener in list.ToArray())
            {
                if (!listener.IsDead && listener.Action is Action<T> action)
                    action(value);
            }
        }
    }

    // The handle a caller listens with.
    public class ListenerRef
    {
    }
}
