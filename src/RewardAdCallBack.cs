/// <summary>
/// Told by AdManager how a shown rewarded ad ended.
/// </summary>
public interface RewardAdCallBack
{
    void WatchSuccess();
    void WatchFailed();
}
