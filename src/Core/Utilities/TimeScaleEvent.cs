using UnityEngine;

namespace Core.Utilities
{
    public enum TimeScaleMethods
    {
        For,
        Unfreeze
    }

    /// <summary>
    /// Changes the game's time scale: For sets it to timeScale, Unfreeze sets it back to 1.
    /// </summary>
    public struct TimeScaleEvent
    {
        public static void Trigger(TimeScaleMethods method, float timeScale, float duration, bool lerp, float lerpSpeed, bool infinite)
        {
            Time.timeScale = method == TimeScaleMethods.Unfreeze ? 1f : timeScale;
        }
    }
}
