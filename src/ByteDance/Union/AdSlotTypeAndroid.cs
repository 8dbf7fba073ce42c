/*
 * Extension that turns AdSlotType into the integer slot code passed to Android, throwing
 * NotSupportedException for any value not listed in the switch.
 */
using System;

namespace ByteDance.Union
{
    static class AdSlotTypeAndroid
    {
        public static int ToAndroid(this AdSlotType type)
        {
            switch (type)
            {
                case AdSlotType.Banner: return 1; // BANNER
                case AdSlotType.InteractionAd: return 2; // INTERACTION_AD
                case AdSlotType.Splash: return 3; // SPLASH
                case AdSlotType.CachedSplash: return 4; // CACHED_SPLASH
                case AdSlotType.Feed: return 5; // FEED
                // No member maps to 6; the codes jump from Feed at 5 to RewardVideo at 7.
                case AdSlotType.RewardVideo: return 7; // REWARD_VIDEO
                case AdSlotType.FullScreenVideo: return 8; // FULLSCREEN_VIDEO
                case AdSlotType.DrawFeed: return 9; // DRAW_FEED
                default:
                    throw new NotSupportedException($"Unknown {nameof(AdSlotType)}: {type}");
            }
        }
    }
}
