/*
 * Reward offer popup. Init takes a VipType and an amount and fills the title, icon, text and award
 * image from the Res entry for that type. A watched rewarded ad (WatchSuccess) or GetAward closes
 * the popup and broadcasts CustomMessage with the type and amount, while OnClose broadcasts -1.
 * MainMenuView grants rewards only for a positive amount.
 */
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using Doozy.Engine;
using Core.Utilities;
using PassengerTransportTycoon;

public class Popup_Vip : MonoBehaviour, RewardAdCallBack
{
    public Text TitleText;
    public Image IconImg;
    public Text DesText;

    public Image AwardTypeImg;
    public Text NumText;

    public Doozy.Engine.UI.UIButton WatchBtn;

    public VipPopRes[] Res;

    private VipType _curType;
    private BigInteger _awardNum;

    /// <summary>
    /// Lookup of Res by type; the first entry for a type wins and later duplicates are ignored.
    /// </summary>
    private Dictionary<VipType, VipPopRes> _dic;
    // Start is called before the first frame update
    void Start()
    {
        _dic = new Dictionary<VipType, VipPopRes>();
        foreach (var r in Res)
        {
            if (!_dic.ContainsKey(r.type))
            {
                _dic.Add(r.type, r);
            }
        }
        Debug.Log("start");
    }

    public void Init(VipType type,BigInteger num)
    {
        _curType = type;
        _awardNum = num;
        // Init can be called right after the popup is shown, before Start, so the lookup is built
        // here when missing.
        if (_dic == null)
        {
            _dic = new Dictionary<VipType, VipPopRes>();
            foreach (var r in Res)
            {
                if (!_dic.ContainsKey(r.type))
                {
                    _dic.Add(r.type, r);
                }
            }
        }
        Debug.Log("当前类型:" + type);
        // The type must have a Res entry, or this indexer throws KeyNotFoundException.
        TitleText.text = _dic[_curType].title;
        IconImg.sprite = _dic[_curType].icon;
        IconImg.SetNativeSize();
        DesText.text = _dic[_curType].des;
        AwardTypeImg.sprite = _dic[_curType].award;
        AwardTypeImg.SetNativeSize();
        // CashSpeed shows a fixed speed label, though the amount is still sent on and used as
        // countdown seconds.
        if (type==VipType.CashSpeed)
            NumText.text = "2x速度";
        else
            NumText.text = Global.serializeNumber(_awardNum);
    }


    public void OnClose()
    {
        GetComponent<Doozy.Engine.UI.UIPopup>().Hide(false);
        // -1 marks a close without a reward.
        Message.Send<CustomMessage>(new CustomMessage(_curType,-1));
    }

    public void OnWatchAd()
    {
        if (Singleton<AdManager>.instance.isRewardLoaded)
        {
            Singleton<AdManager>.instance.ShowRewardAd(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(Singleton<AdManager>.instance.isRewardLoaded)
        {
            WatchBtn.EnableButton();
        }
        else
        {
            WatchBtn.DisableButton();
        }
    }

    public void GetAward()
    {
        GetComponent<Doozy.Engine.UI.UIPopup>().Hide(false);
        // Sends the amount given to Init, unchanged.
        Message.Send<CustomMessage>(new CustomMessage(_curType, _awardNum));
    }

    public void WatchSuccess()
    {
        GetAward();
        Singleton<AdManager>.instance.LoadRewardAd();
    }

    public void WatchFailed()
    {
        Singleton<AdManager>.instance.LoadRewardAd();
    }

    /// <summary>
    /// Broadcast result of the popup; Num is a BigInteger so large money amounts fit.
    /// </summary>
    public class CustomMessage : Message
    {
        public VipType Type;
        public BigInteger Num;

        public CustomMessage(VipType type, BigInteger num)
        {
 
            Type = type;
            Num = num;
        }
    }
}
