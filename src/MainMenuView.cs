/*
 * Drives the main menu HUD each frame. On the first frame after the "TransportGraphController"
 * graph is initialised, it jumps to the "Guide" node and hides this view while a guide runs, or
 * jumps to "MainMenu" otherwise. It also runs three pieces of state. An ad timer shows AdGroup,
 * offering a Bus or CashSpeed reward, once Config.Ad_UI_Pop_Interval seconds have passed and a
 * rewarded ad is loaded. A cash-speed countdown is started by a Popup_Vip message, and a pending
 * TuHao popup waits for the camera to return to Default.
 */
using Core.Utilities;
using Doozy.Engine;
using Doozy.Engine.Nody;
using Doozy.Engine.UI;
using PassengerTransportTycoon;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuView : MonoBehaviour
{
    public UIView TopGroup;

    public UIView BottomGroup;

    public UIView AdGroup;

    public UIView TuHaoGroup;

    // Controller for this View
    private GraphController _controller;

    /// <summary>
    /// Makes the graph jump happen only once.
    /// </summary>
    private bool isInit;
    /// <summary>
    /// Seconds since the ad offer was last closed; counted only while _isTiming is set.
    /// </summary>
    private float _timer;
    private bool _isTiming;
    /// <summary>
    /// The offer AdGroup is showing; OnAdButton reads it to pick the reward.
    /// </summary>
    private VipType _curVipType;

    /// <summary>
    /// Seconds of cash speed-up left, shown in "cashSpeedTimer".
    /// </summary>
    private float _cashCutdown;
    private bool _isCutdown;

    private bool _isUpscale;
    /// <summary>
    /// Low TuHao awards in a row; drives the guaranteed high award below.
    /// </summary>
    private int _lowTimes;
    private bool _isTuhaoClick;
    private void Start()
    {
        _controller = GraphController.Get("TransportGraphController");
        _isTiming = true;
        _isCutdown = false;
        _isUpscale = true;
        _isTuhaoClick = false;
        _lowTimes = 0;
    }

    private void Update()
    {
        if (isInit == false && _controller.Initialized)
        {
            if(Global.isGuideRuning())
            {
                GetComponent<UIView>().Hide(false);
                _controller.GoToNodeByName("Guide");
                isInit = true;

            }
            else
            {
                _controller.GoToNodeByName("MainMenu");
                isInit = true;
            }

        }
        if(_isTiming)
        {
            _timer += Time.deltaTime;

            // Clearing _isTiming means the offer shows once and waits until a Popup_Vip message
            // restarts the timer.
            if (_timer >= Config.Ad_UI_Pop_Interval && Singleton<AdManager>.instance.isRewardLoaded)
            {
                _isTiming = false;
                // Random.Range with ints excludes the maximum, so this yields 0 or 1: an even
                // Bus/CashSpeed split.
                _curVipType = Random.Range(0, 2) == 0 ? VipType.Bus : VipType.CashSpeed;
                if(_curVipType== VipType.Bus)
                {
                    AdGroup.transform.Find("Button - Ad").Find("Bus").gameObject.SetActive(true);
                    AdGroup.transform.Find("Button - Ad").Find("CashSpeed").gameObject.SetActive(false);
                }
                else
                {
                    AdGroup.transform.Find("Button - Ad").Find("Bus").gameObject.SetActive(false);
                    AdGroup.transform.Find("Button - Ad").Find("CashSpeed").gameObject.SetActive(true);
                }
                Debug.Log("show!!!!!!!!!!!!!AdGroup :" + _curVipType);
                AdGroup.Show(false);
            }
        }
        if(_isCutdown)
        {
            if (_cashCutdown > 0)
            {
                _cashCutdown -= Time.deltaTime;
                // The cast to long drops the fraction, so 59.7 seconds displays as 59.
                TopGroup.transform.Find("cashSpeedTimer").Find("Text").GetComponent<Text>().text = Global.TimeFormatNoWord((long)_cashCutdown);
            }
            else
            {
                // At zero or below, the timer UI hides and the game-wide speed-up flag is cleared.
                TopGroup.transform.Find("cashSpeedTimer").GetComponent<UIView>().Hide(false);
                _isCutdown = false;
                Singleton<GameManager>.instance.isCashSpeedUp = false;
            }
        }
        if(_isTuhaoClick)
        {
            // Waits for the camera move sent by OnTuHaoButton to finish before the popup opens.
            if(Singleton<GuideManager>.instance.cameraState == CameraState.Default)
            {
                _isTuhaoClick = false;
                Popup_Vip vip = UIPopupManager.ShowPopup("Popup_Vip", true).GetComponent<Popup_Vip>();
                // After three low awards in a row the next one is forced high: low, low, low makes
                // _lowTimes 3, so the fourth click is high and the count resets.
                if (_lowTimes >= 3)
                {
                    _lowTimes = 0;
                    _isUpscale = true;
                }
                else
                {
                    // Random.Range(0,100) gives 0..99, so a config value of 30 means a 30% chance
                    // of the high award.
                    _isUpscale = Random.Range(0, 100) < Config.VIP_Car_High_Award_Prob;
                }
                if (_isUpscale)
                {
                    _lowTimes = 0;
                    // The amount is GetOfflineMoney for 600..719 (high) or 240..359 (low), since
                    // the integer maximum is excluded.
                    vip.Init(VipType.TuHao, Global.GetOfflineMoney(Random.Range(600, 720)));
                }
                else
                {
                    _lowTimes++;
                    vip.Init(VipType.TuHao, Global.GetOfflineMoney(Random.Range(240, 360)));
                }
            }
        }
    }

    // Called when initializing the View
    public void OnShow()
    {
        TopGroup.Show(false);
        BottomGroup.Show(false);
    }

    public void OnAdButton()
    {
        // Bus awards three times PersonPerMinute, truncated to int; CashSpeed awards 120, which
        // OnMessage uses as countdown seconds.
        Popup_Vip vip=UIPopupManager.ShowPopup("Popup_Vip", true).GetComponent<Popup_Vip>();
        if(_curVipType== VipType.Bus)
            vip.Init(_curVipType, (int)Global.PersonPerMinute() * 3);
        else
            vip.Init(_curVipType, 120);
    }

    public void OnTuHaoButton()
    {
        TuHaoGroup.Hide(false);
        Message.Send<GuideManager.CustomMessage>(new GuideManager.CustomMessage(CameraState.RunAndNoEffect, 101));
        _isTuhaoClick = true;

    }

    #region Message
    private void OnEnable()
    {
        Message.AddListener<Popup_Vip.CustomMessage>(OnMessage);
    }
    private void OnDisable()//监听取消订阅事件
    {
        Message.RemoveListener<Popup_Vip.CustomMessage>(OnMessage);
    }
    /// <summary>
    /// Num is -1 when the popup was closed without a reward, so only a positive Num grants it;
    /// either way the ad timer restarts from 0. TuHao messages match neither branch.
    /// </summary>
    private void OnMessage(Popup_Vip.CustomMessage message)
    {
        if(message.Type== VipType.Bus)
        {
            _isTiming = true;
            _timer = 0;
            AdGroup.Hide(false);
            if (message.Num > 0)
            {
                Singleton<AdManager>.instance.AddAdBus();
            }
        }else if(message.Type == VipType.CashSpeed)
        {
            _isTiming = true;
            _timer = 0;
            AdGroup.Hide(false);
            if (message.Num > 0)
            {
                TopGroup.transform.Find("cashSpeedTimer").GetComponent<UIView>().Show(false);
                _cashCutdown = (float)message.Num;
                _isCutdown = true;
                Singleton<GameManager>.instance.isCashSpeedUp = true;
            }
        }
    }
    #endregion
}
