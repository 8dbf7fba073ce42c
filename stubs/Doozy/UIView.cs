// Stand-in for the Doozy UI framework's UIView (Doozy.Engine.UI): a named view that is shown or hidden at once (no animation).
using System.Collections.Generic;
using UnityEngine;

namespace Doozy.Engine.UI
{
    public class UIView : MonoBehaviour
    {
        static readonly List<UIView> Live = new List<UIView>();

        public string ViewCategory;
        public string ViewName;
        public UIViewBehavior ShowBehavior = new UIViewBehavior();
        // A view starts visible; Show and Hide switch this flag only (the GameObject stays as it is).
        public bool IsVisible { get; private set; } = true;
        public bool IsHidden => !IsVisible;

        public void Show(bool instantAction = false) { IsVisible = true; }
        public void Hide(bool instantAction = false) { IsVisible = false; }
        public void InstantHide() { Hide(true); }

        /// <summary>The live views with this category and name.</summary>
        public static List<UIView> GetViews(string viewCategory, string viewName)
        {
            return Live.FindAll(v => v != null && v.ViewCategory == viewCategory && v.ViewName == viewName);
        }

        void Awake() { Live.Add(this); }
        void OnDestroy() { Live.Remove(this); }
    }

    public class UIViewBehavior { public UIAnimation Animation = new UIAnimation(); }
    public class UIAnimation { public Move Move = new Move(); }
    // Kept for the callers; nothing is animated, so the delay changes nothing.
    public class Move { public float StartDelay; }
}
