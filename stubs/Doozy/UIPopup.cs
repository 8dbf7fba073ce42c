// Stand-in for the Doozy UI framework's UIPopup and UIPopupManager (Doozy.Engine.UI): popups copied from templates the host registers.
using System.Collections.Generic;
using UnityEngine;

namespace Doozy.Engine.UI
{
    public class UIPopup : MonoBehaviour
    {
        static readonly List<UIPopup> Live = new List<UIPopup>();

        public bool IsVisible { get; private set; }

        /// <summary>True while any live popup is shown.</summary>
        public static bool AnyPopupVisible => Live.Exists(p => p != null && p.IsVisible);

        public void Show(bool instantAction = false) { IsVisible = true; }

        /// <summary>The popup goes: it is hidden at once and its GameObject destroyed.</summary>
        public void Hide(bool instantAction = false)
        {
            IsVisible = false;
            Destroy(gameObject);
        }

        void Awake() { Live.Add(this); }
        void OnDestroy() { Live.Remove(this); }
    }

    public static class UIPopupManager
    {
        // Stands in for Doozy's popup database: name to template, filled by the host.
        static readonly Dictionary<string, GameObject> Templates = new Dictionary<string, GameObject>();

        public static void Register(string popupName, GameObject template) { Templates[popupName] = template; }

        /// <summary>Copies the template registered under the name, activates and shows it; null (logged) if none is registered.
        /// The copy is shown at once, queued or not.</summary>
        public static UIPopup ShowPopup(string popupName, bool addToPopupQueue = false, bool instantAction = false, string targetCanvasName = null)
        {
            if (!Templates.TryGetValue(popupName, out var template) || template == null)
            {
                Debug.Log("UIPopupManager: no popup named " + popupName);
                return null;
            }
            GameObject go = Object.Instantiate(template);
            go.SetActive(true);
            UIPopup popup = go.GetComponent<UIPopup>();
            popup.Show(instantAction);
            return popup;
        }
    }
}
