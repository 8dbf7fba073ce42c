/*
 * Statistics page. UpdateUI runs on Start and on each OnShow: it writes earnings, passengers and
 * seat capacity as per-minute figures and sums every value in GameManager's facilityQueueDic and
 * buildQueueDic into a queue total. It then makes sure every unlocked facility after entry 0 has a
 * FacilityInfoItem row. Update recomputes only the queue total each frame while the view is
 * visible.
 */
using Core.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Doozy.Engine.UI;
using PassengerTransportTycoon;

public class PropertyView : MonoBehaviour
{
    public Text earnText;
    public Text passengerText;
    public Text capacityText;
    public Text queueText;

    public GameObject scrollViewContent;
    public GameObject itemPrefab;
    /// <summary>
    /// Maps facility id to its row. Rows are created once and never removed.
    /// </summary>
    private Dictionary<int, FacilityInfoItem> goDic;
    void Start()
    {
        goDic = new Dictionary<int, FacilityInfoItem>();
        UpdateUI();
    }

    public void OnShow() 
    {
        UpdateUI();
    }

    private void UpdateUI() 
    {
        // Per-second values are scaled by 60, so 12 per second shows as 720 /分钟.
        earnText.text = Global.serializeNumber(SingletonBase<GameDataManager>.instance.GetFacilityEarnTotalPerS() * 60) + " /分钟";
        passengerText.text = Global.PersonPerMinute() + " /分钟";
        capacityText.text = (SingletonBase<GameDataManager>.instance.GetFacilitySeatTotalPerS()*60) + " /分钟";
        int queueAllNumber = 0;
        foreach (KeyValuePair<int, List<int>> kv in Singleton<GameManager>.instance.facilityQueueDic)
        {
            foreach (var value in kv.Value)
            {
                queueAllNumber += value;
            }
        }
        foreach (KeyValuePair<int, List<int>> kv in Singleton<GameManager>.instance.buildQueueDic)
        {
            foreach (var value in kv.Value)
            {
                queueAllNumber += value;
            }
        }
        queueText.text = queueAllNumber.ToString();

        // The loop starts at 1, so entry 0 never gets a row.
        for (int i = 1; i < SingletonBase<GameDataManager>.instance.Domain.facilities.Length; i++)
        {
            var item = SingletonBase<GameDataManager>.instance.Domain.facilities[i];
            if (!item.isLock) 
            {
                // A newly unlocked facility gets a row initialised with its id; an existing row is
                // refreshed through OnShow.
                if (!goDic.ContainsKey(item.id))
                {
                    var go= Object.Instantiate(itemPrefab);
                    go.GetComponent<FacilityInfoItem>().Init(item.id);
                    go.transform.SetParent(scrollViewContent.transform, false);
                    goDic.Add(item.id, go.GetComponent<FacilityInfoItem>());
                }
                else 
                {
                    goDic[item.id].OnShow();
                }
            }
        }

    }

    void Update()
    {
        if (this.GetComponent<UIView>().IsHidden)
        {
            return;
        }

        // Only the queue total is refreshed each frame; the other figures change only on OnShow.
        int queueAllNumber = 0;
        foreach (KeyValuePair<int, List<int>> kv in Singleton<GameManager>.instance.facilityQueueDic)
        {
            foreach (var value in kv.Value)
            {
                queueAllNumber += value;
            }
        }
        foreach (KeyValuePair<int, List<int>> kv in Singleton<GameManager>.instance.buildQueueDic)
        {
            foreach (var value in kv.Value)
            {
                queueAllNumber += value;
            }
        }
        queueText.text = queueAllNumber.ToString();
    }
}
