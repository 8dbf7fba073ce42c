/*
 * One card in the list of facilities that can be unlocked. Init stores the id and the parsed cost,
 * draws the icon, title, description and price, then picks one of three states: waiting (the
 * previous FacilityConfig entry is still locked), owned (this facility is unlocked), or buyable
 * (button shown). Id 0 is always shown as owned. OnShow reapplies the same state check. A click
 * with more money than the cost unlocks the facility, marks it owned, sends the unlock event,
 * moves the transport graph to MainMenu, and sends the guide a camera message.
 */
using Core.Utilities;
using Doozy.Engine;
using Doozy.Engine.Nody;
using Doozy.Engine.UI;
using PassengerTransportTycoon;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class NewFacilityItem : MonoBehaviour
{
    public Image iconImage;
    public Text titleText;
    public Text desText;
    public UIButton button;
    public GameObject checkedImg;
    public GameObject unclockLabel;
    private int _id;
    private BigInteger _cost;
    private float _timer;

    private void Start()
    {
        // The click is wired at runtime to the private OnClick.
        button.OnClick.OnTrigger.Event.AddListener(() => { OnClick(); });
    }

    public void Init(int id,string title, string des,string cost)
    {
        _id = id;
        // BigInteger.Parse throws a FormatException if the cost string is not a number.
        _cost = BigInteger.Parse(cost);
        iconImage.sprite = Resources.Load<Sprite>("Sprites/FacilityChildren/child_" + _id + "/0");
        iconImage.SetNativeSize();
        titleText.text = title;
        desText.text = des;
        button.SetLabelText(Global.serializeNumber(cost));

        // The loop starts at 1 so that i - 1 is always a valid index; the entry before the match
        // decides the waiting state. If the id only matches entry 0, or matches nothing, this loop
        // sets no state.
        for (int i = 1; i < SingletonBase<GameConfigManager>.instance.Config.FacilityConfig.Length; i++)
        {
            if (SingletonBase<GameConfigManager>.instance.Config.FacilityConfig[i].id == _id)
            {
                FacilityData baseData = SingletonBase<GameConfigManager>.instance.Config.FacilityConfig[i - 1];

                if (SingletonBase<GameDataManager>.instance.IsLockFacilityById(baseData.id))
                {
                    button.gameObject.SetActive(false);
                    checkedImg.SetActive(false);
                    unclockLabel.SetActive(true);
                }
                else
                {
                    if (!SingletonBase<GameDataManager>.instance.IsLockFacilityById(_id))
                    {
                        button.gameObject.SetActive(false);
                        checkedImg.SetActive(true);
                        unclockLabel.SetActive(false);
                    }
                    else
                    {
                        button.gameObject.SetActive(true);
                        checkedImg.SetActive(false);
                        unclockLabel.SetActive(false);
                    }
                }
                break;
            }
        }

        // Id 0 is forced to the owned state, whatever the loop set.
        if (_id == 0)
        {
            button.gameObject.SetActive(false);
            checkedImg.SetActive(true);
            unclockLabel.SetActive(false);
        }


    }
    public void OnShow()
    {
        // Repeats the three-state check from Init without redrawing text or icon, so the state
        // reflects unlocks made since Init.
        for (int i = 1; i < SingletonBase<GameConfigManager>.instance.Config.FacilityConfig.Length; i++)
        {
            if (SingletonBase<GameConfigManager>.instance.Config.FacilityConfig[i].id == _id)
            {
                FacilityData baseData = SingletonBase<GameConfigManager>.instance.Config.FacilityConfig[i - 1];

                if (SingletonBase<GameDataManager>.instance.IsLockFacilityById(baseData.id))
                {
                    button.gameObject.SetActive(false);
                    checkedImg.SetActive(false);
                    unclockLabel.SetActive(true);
                }
                else
                {
                    if (!SingletonBase<GameDataManager>.instance.IsLockFacilityById(_id))
                    {
                        button.gameObject.SetActive(false);
                        checkedImg.SetActive(true);
                        unclockLabel.SetActive(false);
                    }
                    else
                    {
                        button.gameObject.SetActive(true);
                        checkedImg.SetActive(false);
                        unclockLabel.SetActive(false);
                    }
                }
                break;
            }
        }
    }
    public void registerGuide()
    {
        // Only facility 2 registers with the guide, under finger key 103, replacing any earlier
        // entry.
        if(_id == 2)
        {
            if (!Singleton<GuideManager>.instance.FingerGoDic.ContainsKey(103))
            {
                Singleton<GuideManager>.instance.FingerGoDic.Add(103, button.gameObject);
            }
            else
            {
                Singleton<GuideManager>.instance.FingerGoDic[103] = button.gameObject;
            }
        }
        
    }
    private void OnClick()
    {
        // Strictly more money than the cost is required, here and in Update, so exactly equal
        // money does not unlock.
        if (SingletonBase<GameDataManager>.instance.GetMoney() > _cost)
        {
            SingletonBase<GameDataManager>.instance.AddMoney(-_cost);
            SingletonBase<GameDataManager>.instance.UnlockFacilityById(_id);
            button.gameObject.SetActive(false);
            checkedImg.SetActive(true);
            unclockLabel.SetActive(false);
            GameEventMessage.SendEvent("LvUpFacility_" + _id);
            // After unlocking, the graph controller named "TransportGraphController" goes to the
            // MainMenu node, and a guide message with CameraState.Run and this id is sent.
            GraphController tgc = GraphController.Get("TransportGraphController");
            tgc.GoToNodeByName("MainMenu");
            Message.Send(new GuideManager.CustomMessage(CameraState.Run, _id));
        }
    }
    // Update is called once per frame  
    void Update()
    {
        // The button's enabled state is updated every frame, even while the button object is
        // hidden.
        if (SingletonBase<GameDataManager>.instance.GetMoney() > _cost)
        {
            button.EnableButton();
            return;
        }
        button.DisableButton();
    }
}
