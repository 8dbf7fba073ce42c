using UnityEngine;

namespace Core.Utilities
{
    public enum TimeScaleMethods
    {
        For,
        Unfreeze
    }

    /// <summary>
    /// Changes the game's time scale: For sets it to timeScale, Unfreeze sets it back to 1. Listeners get the event too.
    /// </summary>
    public struct TimeScaleEvent
    {
        public TimeScaleMethods Method;
        public float TimeScale;
        public float Duration;
        public bool Lerp;
        public float LerpSpeed;
        public bool Infinite;

        static TimeScaleEvent e;

        public static void Trigger(TimeScaleMethods method, float timeScale, float duration, bool lerp, float lerpSpeed, bool infinite)
        {
            e.Method = method;
            e.TimeScale = timeScale;
            e.Duration = duration;
            e.Lerp = lerp;
            e.LerpSpeed = lerpSpeed;
            e.Infinite = infinite;
            Time.timeScale = method == TimeScaleMethods.Unfreeze ? 1f : timeScale;
            EventManager.TriggerEvent<TimeScaleEvent>(e);
        }
    }
}
