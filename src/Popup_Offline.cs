/*
 * Offline earnings popup. It shows the money earned over GameDataManager.OfflineInterval and pays
 * it out: plainly, doubled after a rewarded ad, or tripled for _diamondCost diamonds. Update keeps
 * the ad button enabled only while an ad is loaded, and the diamond button only while the balance
 * exceeds the cost. As a RewardAdCallBack it gets WatchSuccess or WatchFailed from AdManager, and
 * both reload an ad.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Utilities;
using PassengerTransportTycoon;

public class Popup_Offline : MonoBehaviour, RewardAdCallBack
{
    public Text offLineMoneyText;
    public Text desText;
    /// <summary>
    /// The balance must be strictly greater, so exactly 20 diamonds leaves the button disabled.
    /// </summary>
    private int _diamondCost=20;

    public Doozy.Engine.UI.UIButton AdGetButton;
    public Doozy.Engine.UI.UIButton DiamondButton;
    // Start is called before the first frame update
    void Start()
    {
        offLineMoneyText.text = Global.serializeNumber(Global.GetOfflineMoney(SingletonBase<GameDataManager>.instance.OfflineInterval));
        desText.text = "客运中心已营业 <color=red>" + Global.TimeFormat(SingletonBase<GameDataManager>.instance.OfflineInterval) + "</color>";
    }

    // Update is called once per frame
    void Update()
    {
        if(Singleton<AdManager>.instance.isRewardLoaded)
        {
            AdGetButton.EnableButton();
        }
        else
        {
            AdGetButton.DisableButton();
        }
        if (SingletonBase<GameDataManager>.instance.Domain.currency.diamond> _diamondCost)
        {
            DiamondButton.EnableButton();
        }
        else
        {
            DiamondButton.DisableButton();
        }
    }


    //离线收钱钻石三倍
    public void costDiamond()
    {
        // The same check runs again here, so the cost is only taken when the balance allows it.
        if (SingletonBase<GameDataManager>.instance.Domain.currency.diamond > _diamondCost)
        {
            SingletonBase<GameDataManager>.instance.AddDiamond(-_diamondCost);
            getEarnMoney(3); 
        }
    }
    //广告双倍
    public void WatchAd()
    {
        if (Singleton<AdManager>.instance.isRewardLoaded)
        {
            Singleton<AdManager>.instance.ShowRewardAd(this);
        }
    }

    /// <summary>
    /// The amount is recomputed from OfflineInterval at collection, multiplied by mul (1 for a
    /// plain collect), and the popup then hides.
    /// </summary>
    public void getEarnMoney(int mul = 1)
    {
        SingletonBase<GameDataManager>.instance.AddMoney(Global.GetOfflineMoney(SingletonBase<GameDataManager>.instance.OfflineInterval) * mul);
        GetComponent<Doozy.Engine.UI.UIPopup>().Hide(false);
    }

    public void WatchSuccess()
    {
        getEarnMoney(2);
        // Loading the next ad afterwards lets the ad button enable again.
        Singleton<AdManager>.instance.LoadRewardAd();
    }

    public void WatchFailed()
    {
        Debug.Log("播放失败");
        Singleton<AdManager>.instance.LoadRewardAd();
    }
}
