/*
 * Shows a rewarded-ad panel whose bar tracks the double-earn timer and whose markers show how many
 * ads have been watched. Start caches the double-earn data and builds the bar. Update keeps the
 * bar and the watch button in step while the view is visible. WatchAd passes this object to
 * AdManager as its callback, so AdManager then calls WatchSuccess or WatchFailed.
 */
using Core.Utilities;
using Doozy.Engine.Progress;
using Doozy.Engine.UI;
using PassengerTransportTycoon;
using UnityEngine;

public class AdView : MonoBehaviour, RewardAdCallBack
{
    public Progressor progressor;
    public UIButton WatchBtn;
    public GameObject[] watchAdNodes;
    private DoubleEarnDomain _deDomain;

    // Start is called before the first frame update
    void Start()
    {
        _deDomain = SingletonBase<GameDataManager>.instance.Domain.doubleEarn;
        resetProgressor();
    }

    private void resetProgressor()
    {
        Debug.Log("广告:" + _deDomain.count + "  " + Config.Double_Earn_Interval + "  " + _deDomain.time);
        // The maximum grows with each watched ad: count 2 with an interval of 100 gives 300.
        progressor.SetMax((_deDomain.count + 1) * Config.Double_Earn_Interval);
        progressor.SetValue(_deDomain.time);
        for (int i = 0; i < watchAdNodes.Length; i++)
        {
            watchAdNodes[i].SetActive(false);
        }
        // At count zero every marker stays hidden.
        if (_deDomain.count > 0)
        {
            // Markers cycle in groups of three: count 1 shows one, count 3 shows three, and count
            // 4 shows one again. This assumes at least three nodes.
            for (int i = 0; i <= (_deDomain.count - 1) % 3; i++)
            {
                watchAdNodes[i].SetActive(true);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (GetComponent<UIView>().IsHidden)
        {
            return;
        }
        // A time at or below zero is shown as 0, and it is set only when the bar is not already at
        // 0.
        if (_deDomain.time > 0)
        {
            progressor.SetValue(_deDomain.time);
        }
        else if (progressor.Value != 0)
        {
            progressor.SetValue(0);
        }

        if (Singleton<AdManager>.instance.isRewardLoaded)
        {
            WatchBtn.EnableButton();
        }
        else
        {
            WatchBtn.DisableButton();
        }
    }

    public void WatchAd()
    {
        if (Singleton<AdManager>.instance.isRewardLoaded)
        {
            Singleton<AdManager>.instance.ShowRewardAd(this);
        }
    }

    public void WatchSuccess()
    {
        Singleton<AdManager>.instance.AddDoubleEarn();
        // This runs after AddDoubleEarn so the bar's maximum uses the new count.
        resetProgressor();
        Singleton<AdManager>.instance.LoadRewardAd();
    }

    public void WatchFailed()
    {
        Debug.Log("广告展示失败");
        Singleton<AdManager>.instance.LoadRewardAd();
    }
}
