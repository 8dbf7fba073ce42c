/*
 * Wraps an Android ad object and forwards dislike calls to it, turning a managed listener into a
 * DislikeInteractionCallback before passing it across.
 */
using UnityEngine;

namespace ByteDance.Union
{
    public sealed class AdDislike
    {
        private readonly AndroidJavaObject ad;

        internal AdDislike(AndroidJavaObject ad)
        {
            this.ad = ad;
        }

        public void ShowDislikeDialog()
        {
            ad.Call("showDislikeDialog");
        }

        public void SetDislikeInteractionCallback(IDislikeInteractionListener listener)
        {
            var callback = new DislikeInteractionCallback(listener);
            ad.Call("setDislikeInteractionCallback", callback);
        }
    }
}
