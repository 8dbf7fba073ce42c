// Stand-in for the Doozy UI framework's UIButton and UIToggle (Doozy.Engine.UI): press events as UnityEvents, a label, an on/off state.
using UnityEngine;
using UnityEngine.Events;

namespace Doozy.Engine.UI
{
    public class UIButton : MonoBehaviour
    {
        public UIButtonBehavior OnClick = new UIButtonBehavior();
        public UIButtonBehavior OnPointerDown = new UIButtonBehavior();
        public UIButtonBehavior OnPointerUp = new UIButtonBehavior();
        public string Label { get; private set; }
        public bool Interactable { get; private set; } = true;

        public void SetLabelText(string text) { Label = text; }
        public void EnableButton() { Interactable = true; }
        public void DisableButton() { Interactable = false; }

        // A press: a disabled or inactive button takes no click and no pointer-down; a release always goes through.
        public void ExecuteClick() { if (CanPress) OnClick.OnTrigger.Event.Invoke(); }
        public void ExecutePointerDown() { if (CanPress) OnPointerDown.OnTrigger.Event.Invoke(); }
        public void ExecutePointerUp() { OnPointerUp.OnTrigger.Event.Invoke(); }

        bool CanPress => Interactable && gameObject.activeInHierarchy;
    }

    public class UIButtonBehavior { public UIAction OnTrigger = new UIAction(); }
    public class UIAction { public UnityEvent Event = new UnityEvent(); }

    public class UIToggle : MonoBehaviour
    {
        public bool IsOn { get; private set; }

        public void ToggleOn() { IsOn = true; }
        public void ToggleOff() { IsOn = false; }
    }
}
