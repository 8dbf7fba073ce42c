/*
 * Extension that turns AdOrientation into the Android integer code: Vertical is 1, Horizontal is
 * 2, and any other value throws NotSupportedException.
 */
using System;

namespace ByteDance.Union
{
    static class AdOrientationAndroid
    {
        public static int ToAndroid(this AdOrientation orientation)
        {
            switch (orientation)
            {
                case AdOrientation.Vertical: return 1; // vertical = 1
                case AdOrientation.Horizontal: return 2; // horizontal = 2
                default:
                    throw new NotSupportedException($"Unknown {nameof(AdOrientation)}:{orientation}");
            }
        }
    }
}
