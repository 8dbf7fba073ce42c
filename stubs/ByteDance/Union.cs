// Stand-in for the ad SDK (ByteDance.Union): the ad types and the dislike callback that the game's
// ByteDance/Union files name; the native side is the engine stand-in's AndroidJavaObject.
using UnityEngine;

namespace ByteDance.Union
{
    public enum AdOrientation { Vertical, Horizontal }

    public enum AdSlotType { Banner, InteractionAd, Splash, CachedSplash, Feed, RewardVideo, FullScreenVideo, DrawFeed }

    public interface IDislikeInteractionListener
    {
    }

    /// <summary>
    /// The proxy that carries a dislike listener to the native dislike object.
    /// </summary>
    public sealed class DislikeInteractionCallback : AndroidJavaProxy
    {
        public DislikeInteractionCallback(IDislikeInteractionListener listener) : base("DislikeInteractionCallback")
        {
        }
    }
}
