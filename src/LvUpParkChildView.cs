/*
 * Shows parking figures for facility 0. Start caches facility 0's saved record and its three
 * levels, then draws the park count and the cars and people per minute. While the view is visible,
 * Update redraws those figures when any level changes and writes the parked-car count every frame.
 * ShowItems and HideItems pass each ParkLvUpItem its index or hide it.
 */
using Core.Utilities;
using PassengerTransportTycoon;
using UnityEngine;
using UnityEngine.UI;

public class LvUpParkChildView : MonoBehaviour
{
    public Text parkCountText;
    public Text parkedText;
    public Text carCountText;
    public Text personCountlText;
   
    public ParkLvUpItem[] lvUpItems;
    private float _timer;
    private FacilityDomain _data;
    private int _unUpdateLv1;
    private int _unUpdateLv2;
    private int _unUpdateLv3;
    // Start is called before the first frame update  
    void Start()
    {
        // _data must be set here before the first Update, which reads its levels without a null
        // check.
        _data = SingletonBase<GameDataManager>.instance.GetFacilityById(0);
        _unUpdateLv1 = _data.level_1;
        _unUpdateLv2 = _data.level_2;
        _unUpdateLv3 = _data.level_3;
        UpdateUI();
    }

    // Update is called once per frame  
    void Update()
    {
        if (GetComponent<Doozy.Engine.UI.UIView>().IsHidden)
            return;
        // The park count and per-minute rates are recomputed only on a level change. The parked
        // count on the next line is rewritten every visible frame.
        if (_unUpdateLv1 != _data.level_1 || _unUpdateLv2 != _data.level_2 || _unUpdateLv3 != _data.level_3)
        {
            UpdateUI();
            _unUpdateLv1 = _data.level_1;
            _unUpdateLv2 = _data.level_2;
            _unUpdateLv3 = _data.level_3;
        }
        parkedText.text = Singleton<GameManager>.instance.CarParkCount.ToString();
    }
    void UpdateUI()
    {
        parkCountText.text = Global.ParkCout().ToString();
        carCountText.text = Global.CarPerMinute() + "/分钟";
        personCountlText.text = Global.PersonPerMinute() + "/分钟";

    }
    public void OnShow()
    {
        // The view name is fixed because there is only one park panel, unlike the facility panels,
        // which are named per id.
        GetComponent<Doozy.Engine.UI.UIView>().ViewName = "park_child_view";
        GetComponent<Doozy.Engine.UI.UIView>().Show(false);
    }
    public void OnHide()
    {
        GetComponent<Doozy.Engine.UI.UIView>().Hide(false);
        HideItems();
    }
    public void ShowItems()
    {
        for(int i = 0; i < lvUpItems.Length; i++)
        {
            lvUpItems[i].OnShow(i);
        }
    }
    public void HideItems()
    {
        foreach (ParkLvUpItem item in lvUpItems)
        {
            item.OnHide();
        }
    }
}
