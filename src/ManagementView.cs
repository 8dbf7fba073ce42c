/*
 * Switches between the facility, propaganda and property tabs on Doozy game events. Each event
 * with a source first hides all three views, turns their toggles off and hides this view's own
 * UIView. A "GoTo Facility", "GoTo Propaganda" or "GoTo Property" event then calls the matching
 * view's OnShow, shows it and turns its toggle on.
 */
using Doozy.Engine;
using Doozy.Engine.UI;
using UnityEngine;

public class ManagementView : MonoBehaviour
{
    public UIToggle facilityToggle;
    public UIToggle propagandaToggle;
    public UIToggle propertyToggle;

    public UIView facilityView;
    public UIView propagandaView;
    public UIView propertyView;

    // Start is called before the first frame update
    void Start()
    {
    }

    #region Message
    private void OnEnable()
    {
        Message.AddListener<GameEventMessage>(OnMessage);
    }
    private void OnDisable()//监听取消订阅事件
    {
        Message.RemoveListener<GameEventMessage>(OnMessage);
    }
    private void OnMessage(GameEventMessage message)
    {
        if (message == null)
            return;
        // Events without a source leave the tabs unchanged.
        if (message.Source == null)
            return;
        // Runs for any named event with a source, not only the three below, so unrelated events
        // also close this panel.
        HideTabs();
        switch (message.EventName)
        {
            case "GoTo Facility":
                facilityView.GetComponent<FacilityView>().OnShow();
                facilityView.Show(false);
                facilityToggle.ToggleOn();
                break;
            case "GoTo Propaganda":
                propagandaView.GetComponent<PropagandaView>().OnShow();
                propagandaView.Show(false);
                propagandaToggle.ToggleOn();
                break;
            case "GoTo Property":
                propertyView.GetComponent<PropertyView>().OnShow();
                propertyView.Show(false);
                propertyToggle.ToggleOn();
                break;
        }
    }
    #endregion
    public void HideTabs()
    {
        facilityView.Hide(false);
        propagandaView.Hide(false);
        propertyView.Hide(false);
        facilityToggle.ToggleOff();
        propagandaToggle.ToggleOff();
        propertyToggle.ToggleOff();
        GetComponent<UIView>().Hide(false);
    }
    // Update is called once per frame
    void Update()
    {

    }
}
