/*
 * Builds the facility list once in Start, creating one NewFacilityItem for each FacilityConfig
 * entry. Each OnShow then refreshes every item; when a guide is running, each item first gets to
 * register its guide targets.
 */
using Core.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Doozy.Engine.UI;
using PassengerTransportTycoon;
public class FacilityView : MonoBehaviour
{
    public GameObject itemPrefab;
    public ScrollRect scroll;
    public GameObject scrollContent;

    void Start()
    {

        for (int i = 0; i < SingletonBase<GameConfigManager>.instance.Config.FacilityConfig.Length; i++)
        {
            var itemData = SingletonBase<GameConfigManager>.instance.Config.FacilityConfig[i];
            var item = Object.Instantiate(itemPrefab);
            // Passing false keeps the prefab's local layout under the scroll content.
            item.transform.SetParent(scrollContent.transform, false);
            item.GetComponent<NewFacilityItem>().Init(itemData.id, itemData.name, itemData.des, itemData.newCost);
        }
    }

    public void OnShow() 
    {
        //注入guide
        if (Global.isGuideRuning(false))
        {
            // Guide targets are registered before the items' OnShow.
            var itemList = scrollContent.GetComponentsInChildren<NewFacilityItem>();
            foreach (var item in itemList)
            {
                item.registerGuide();

            }
        }

        var items = scrollContent.GetComponentsInChildren<NewFacilityItem>();
        foreach (var item in items)
        {
            item.OnShow();
        }
    }

    public void OnScrollViewStart() 
    {
        // A normalized position of 1 is the top of the list. Both handlers jump back there; one
        // turns scrolling on and the other turns it off.
        scroll.verticalNormalizedPosition = 1;
        scroll.enabled = true;

    }
    public void OnScrollViewStop() 
    {
        scroll.verticalNormalizedPosition = 1;
        scroll.enabled = false;
    }

    void Update()
    {

    }
}
