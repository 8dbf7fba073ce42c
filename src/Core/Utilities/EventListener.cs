namespace Core.Utilities
{
    /// <summary>
    /// Common base of all listeners, so EventManager can keep them in one list per event type.
    /// </summary>
    public interface EventListenerBase
    {
    }

    public interface EventListener<T> : EventListenerBase
    {
        void OnEvent(T eventType);
    }
}
