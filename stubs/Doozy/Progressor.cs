// Stand-in for the Doozy UI framework's Progressor (Doozy.Engine.Progress): a value kept within min..max (0..1 by default).
using UnityEngine;

namespace Doozy.Engine.Progress
{
    public class Progressor : MonoBehaviour
    {
        public float MinValue { get; private set; }
        public float MaxValue { get; private set; } = 1;
        public float Value { get; private set; }
        /// <summary>Where Value stands in the range, 0..1 (0 for an empty range).</summary>
        public float Progress => MaxValue > MinValue ? (Value - MinValue) / (MaxValue - MinValue) : 0;

        public void SetMin(float value) { MinValue = value; SetValue(Value); }
        public void SetMax(float value) { MaxValue = value; SetValue(Value); }
        public void SetValue(float value) { Value = value < MinValue ? MinValue : value > MaxValue ? MaxValue : value; }
        public void SetProgress(float progress) { SetValue(MinValue + progress * (MaxValue - MinValue)); }
    }
}
