using ByteDance.Union;
using Core.Utilities;
using PassengerTransportTycoon;
using PassengerTransportTycoon.Objects;
using UnityEngine;

/// <summary>
/// Loads and shows the rewarded video, and keeps the doubled-income time that watched ads earn.
/// </summary>
public class AdManager : Singleton<AdManager>
{
    private RewardVideoAd _rewardAd;

    public bool isRewardLoaded
    {
        get { return _rewardAd != null; }
    }

    /// <summary>
    /// Income is doubled while the saved double-earn time is left.
    /// </summary>
    public bool doubleSwitch
    {
        get { return GameDataManager.instance.Domain.doubleEarn.time > 0; }
    }

    private void Start()
    {
        LoadRewardAd();
    }

    /// <summary>
    /// The double-earn time runs down with the game's clock; when it runs out the count starts again.
    /// </summary>
    private void Update()
    {
        var doubleEarn = GameDataManager.instance.Domain.doubleEarn;
        if (doubleEarn.time > 0)
        {
            doubleEarn.time -= Time.deltaTime;
            if (doubleEarn.time <= 0)
            {
                doubleEarn.time = 0;
                doubleEarn.count = 0;
            }
        }
    }

    public void LoadRewardAd()
    {
        AdNative.LoadRewardVideoAd(ad => _rewardAd = ad);
    }

    /// <summary>
    /// The ad is used up before the callback runs, so a callback may load the next one.
    /// </summary>
    public void ShowRewardAd(RewardAdCallBack callBack)
    {
        var ad = _rewardAd;
        _rewardAd = null;
        ad.ShowRewardVideoAd(watched =>
        {
            if (watched)
            {
                callBack.WatchSuccess();
            }
            else
            {
                callBack.WatchFailed();
            }
        });
    }

    public void AddDoubleEarn()
    {
        var doubleEarn = GameDataManager.instance.Domain.doubleEarn;
        doubleEarn.count++;
        doubleEarn.time += Config.Double_Earn_Interval;
    }

    /// <summary>
    /// The bus spawner (id 104) starts with nothing to send; each call lets it send one more full bus.
    /// </summary>
    public void AddAdBus()
    {
        foreach (var spawner in FindObjectsOfType<InitialSpawnPoint>())
        {
            if (spawner.id == 104)
            {
                spawner.spawnMaxNum++;
            }
        }
    }
}
