// Stand-in for the Doozy UI framework's Progressor (Doozy.Engine.Progress): a value kept within min..max (0..1 by default).
using UnityEngine;

namespace Doozy.Engine.Progress
{
    public class Progressor : MonoBehaviour
    {
        public float MinValue { get; private set; }
        public float MaxValue { get; private set; } = 1;
        public float Value { get; private set; }

        public void SetMin(float value) { MinValue = value; SetValue(Value); }
        public void SetMax(float value) { MaxValue = value; SetValue(Value); }
        public void SetValue(float value) { Value = value < MinValue ? MinValue : value > MaxValue ? MaxValue : value; }
        public void SetProgress(float progress) { SetValue(MinValue + progress * (MaxValue - MinValue)); }
    }
}
