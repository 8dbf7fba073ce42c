// Stand-in for the ad SDK (ByteDance.Union): loading and showing a rewarded video. A load completes on
// a later frame; a showing reports at once that the video was watched to the end, unless FailNext is set.
using System;
using UnityEngine;

namespace ByteDance.Union
{
    public static class AdNative
    {
        public static void LoadRewardVideoAd(Action<RewardVideoAd> onLoad)
        {
            new GameObject("RewardVideoAdLoader").AddComponent<Loader>().onLoad = onLoad;
        }

        sealed class Loader : MonoBehaviour
        {
            public Action<RewardVideoAd> onLoad;

            void Update()
            {
                Destroy(gameObject);
                onLoad(new RewardVideoAd());
            }
        }
    }

    public sealed class RewardVideoAd
    {
        /// <summary>
        /// Set by a test or the example: the next showing fails (and clears the flag).
        /// </summary>
        public static bool FailNext;

        internal RewardVideoAd()
        {
        }

        /// <summary>
        /// Reports true when the video was watched to the end, false when the showing failed.
        /// </summary>
        public void ShowRewardVideoAd(Action<bool> onDone)
        {
            var failed = FailNext;
            FailNext = false;
            onDone(!failed);
        }
    }
}
