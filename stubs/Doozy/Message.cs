// Stand-in for the Doozy UI framework's message bus (Doozy.Engine.Message, GameEventMessage): a static, synchronous bus.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Doozy.Engine
{
    public class Message
    {
        // Key: message type plus event name (null for unnamed listeners).
        static readonly Dictionary<(Type, string), List<Delegate>> Listeners = new Dictionary<(Type, string), List<Delegate>>();

        public static void AddListener<T>(Action<T> callback) where T : Message { Add(typeof(T), null, callback); }
        public static void AddListener<T>(string eventName, Action<T> callback) where T : Message { Add(typeof(T), eventName, callback); }
        public static void RemoveListener<T>(Action<T> callback) where T : Message { Remove(typeof(T), null, callback); }
        public static void RemoveListener<T>(string eventName, Action<T> callback) where T : Message { Remove(typeof(T), eventName, callback); }

        /// <summary>Empties the bus (for tests, between runs).</summary>
        public static void RemoveAllListeners() { Listeners.Clear(); }

        /// <summary>Unnamed listeners of T get the message; named ones get a GameEventMessage whose EventName is their name.</summary>
        public static void Send<T>(T message) where T : Message
        {
            Call<T>((typeof(T), null), message);
            if (message is GameEventMessage g && g.EventName != null) Call<T>((typeof(T), g.EventName), message);
        }

        static void Add(Type t, string name, Delegate d)
        {
            if (!Listeners.TryGetValue((t, name), out var list)) Listeners[(t, name)] = list = new List<Delegate>();
            list.Add(d);
        }

        static void Remove(Type t, string name, Delegate d)
        {
            if (Listeners.TryGetValue((t, name), out var list)) list.Remove(d);
        }

        static void Call<T>((Type, string) key, T message)
        {
            if (!Listeners.TryGetValue(key, out var list)) return;
            foreach (var d in list.ToArray()) ((Action<T>)d)(message);
        }
    }

    public class GameEventMessage : Message
    {
        public string EventName;
        public GameObject Source;

        public GameEventMessage(string eventName, GameObject source = null) { EventName = eventName; Source = source; }

        public static void SendEvent(string eventName) { Send(new GameEventMessage(eventName)); }
        public static void SendEvent(string eventName, GameObject source) { Send(new GameEventMessage(eventName, source)); }
    }
}
