/*
 * Carries a named game event; Trigger reuses one static instance, sets its name and sends it
 * through EventManager, and each listener receives a copy of the struct.
 */
using UnityEngine;
/// <summary>
/// 游戏事件
/// </summary>
namespace Core.Utilities
{
    public struct GameEvent
    {
        static GameEvent e = new GameEvent();

        public string EventName;

        public GameEvent(string newName)
        {
            EventName = newName;
        }

        static public void Trigger(string newName)
        {
            e.EventName = newName;
            EventManager.TriggerEvent(e);
        }
    }
}
