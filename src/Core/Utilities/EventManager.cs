/*
 * Keeps a static registry from event struct type to the listeners subscribed to that type, so
 * senders and receivers share only the event type. AddListener creates the list on first use and
 * skips a listener that is already present. RemoveListener deletes one entry and drops the type
 * once its list is empty. TriggerEvent delivers an event to each listener of that exact type, in
 * the order they were added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Utilities
{
    /// <summary>
    /// 静态类，处理事件
    /// </summary>

    [ExecuteAlways]
    public static class EventManager
    {
        // 将消息和消息对应的接听器存在键值对中
        private static Dictionary<Type, List<EventListenerBase>> _subscribersList;

        static EventManager()
        {
            _subscribersList = new Dictionary<Type, List<EventListenerBase>>();
        }

        // 注册监听器的方法
        public static void AddListener<Event>(EventListener<Event> listener) where Event : struct
        {
            Type eventType = typeof(Event);

            if (!_subscribersList.ContainsKey(eventType))
            {
                _subscribersList[eventType] = new List<EventListenerBase>();
            }

            // Duplicates are detected with ==, so adding the same listener twice leaves one entry
            // and one delivery per trigger.
            if (!SubscriptionExists(eventType, listener))
            {
                _subscribersList[eventType].Add(listener);
            }
        }

        // 移除监听器的方法
        public static void RemoveListener<Event>(EventListener<Event> listener) where Event : struct
        {
            Type eventType = typeof(Event);

            if (!_subscribersList.ContainsKey(eventType))
            {
                return;
            }

            List<EventListenerBase> subscribersList = _subscribersList[eventType];
            for (int i = 0; i < subscribersList.Count; i++)
            {
                if (subscribersList[i] == listener)
                {
                    subscribersList.Remove(subscribersList[i]);
                    if (subscribersList.Count == 0)
                    {
                        // Dropping the empty list makes the next AddListener start a fresh list
                        // and makes TriggerEvent return early for this type.
                        _subscribersList.Remove(eventType);
                    }
                    return;
                }
            }
        }

        // 委派的注册方法
        public static void TriggerEvent<Event>(Event newEvent) where Event : struct
        {
            List<EventListenerBase> list;
            // Triggering a type that nobody has subscribed to does nothing.
            if (!_subscribersList.TryGetValue(typeof(Event), out list))
            {
                return;
            }
            for (int i = 0; i < list.Count; i++)
                (list[i] as EventListener<Event>).OnEvent(newEvent);
        }

        // 是否已经被监听的判断方法
        static bool SubscriptionExists(Type type, EventListenerBase receiver)
        {
            List<EventListenerBase> receivers;
            if (!_subscribersList.TryGetValue(type, out receivers))
            {
                return false;
            }

            bool exists = false;

            for (int i = 0; i < receivers.Count; i++)
            {
                if (receivers[i] == receiver)
                {
                    exists = true;
                    break;
                }
            }
            return exists;
        }
    }
}
