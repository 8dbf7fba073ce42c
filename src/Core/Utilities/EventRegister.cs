/*
 * Gives any EventListener<T> extension methods that subscribe it to or unsubscribe it from T
 * through EventManager, so a listener can write this.EventStartListening<T>().
 */
using System;
using UnityEngine;

namespace Core.Utilities
{
    public static class EventRegister
    {
        // 定义委派的泛型方法
        public delegate void Delegate<T>(T eventType);

        // EventStartListening方法
        public static void EventStartListening<EventType>(this EventListener<EventType> caller) where EventType : struct
        {
            EventManager.AddListener(caller);
        }

        // EventStopListening方法
        public static void EventStopListening<EventType>(this EventListener<EventType> caller) where EventType : struct
        {
            EventManager.RemoveListener(caller);
        }

    }
}
