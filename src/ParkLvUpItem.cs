/*
 * Upgrade row for the park, stored as facility 0. OnShow picks the kind idx (0, 1 or 2) and reads
 * the matching level, and UpdateUI puts the next price from Global on the button. Update enables
 * the button only when money strictly exceeds the price, and shows MaxLvText once the level
 * reaches Park_Max_Level2_3, which is the one cap for all three kinds. Each click buys one level,
 * sends "LvUpFacility_0" and refreshes the price.
 */
using Core.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Doozy.Engine.UI;
using PassengerTransportTycoon;
using Doozy.Engine;
using System.Numerics;

public class ParkLvUpItem : MonoBehaviour
{
    public UIButton button;

    private BigInteger _cost;
    // 0 ：园区数量 1：小汽车数量 2：最大人数
    private int _idx;
    /// <summary>
    /// Local copy of the bound kind's level, set in OnShow and raised after each purchase; the cap
    /// checks read it.
    /// </summary>
    private int _level;

    private float _timer;
    public GameObject MaxLvText;

    void Start()
    {
        button.OnClick.OnTrigger.Event.AddListener(() => { OnClick(); });
    }

    void Update()
    {
        if (this.GetComponent<UIView>() && this.GetComponent<UIView>().IsHidden)
        {
            return;
        }

        // Money equal to the price is not enough. Unlike the facility rows, there is no check that
        // the cost is positive.
        if (SingletonBase<GameDataManager>.instance.GetMoney() > _cost)
        {
            button.EnableButton();
        }
        else
        {
            button.DisableButton();
        }

        //等级达到上限
        if (button.gameObject.activeSelf && _level >= Config.Park_Max_Level2_3)
        {
            //满级
            button.DisableButton();
            button.gameObject.SetActive(false);
            MaxLvText.SetActive(true);
        }
    }

    private void UpdateUI() 
    {
        if (_idx == 0)
        {
            _cost = Global.ParkCountUpCost();
            button.SetLabelText(Global.serializeNumber(_cost));
        }
        else if (_idx == 1)
        {
            _cost = Global.ParkCarUpCost();
            button.SetLabelText(Global.serializeNumber(_cost));
        }
        else if (_idx == 2)
        {
            _cost = Global.ParkPersonUpCost();
            button.SetLabelText(Global.serializeNumber(_cost));
        }
    }
    internal void OnShow(int idx)
    {
        _idx = idx;
        // Facility 0 holds the park's three levels.
        var data = SingletonBase<GameDataManager>.instance.GetFacilityById(0);
        if (_idx == 0) 
        {
            _level = data.level_1;
        }
        else if (_idx == 1) 
        {
            _level = data.level_2;
        }
        else if (_idx == 2)
        {
            _level = data.level_3;
        }
        UpdateUI();
        // The view name is unique per kind, for example "park_child_item_2".
        this.GetComponent<UIView>().ViewName = "park_child_item_" + idx;
        this.GetComponent<UIView>().Show();
    }

    private void OnClick() 
    {
        var parkData = SingletonBase<GameDataManager>.instance.GetFacilityById(0);
        //等级达到上限
        if (_level >= Config.Park_Max_Level2_3)
        {
            //满级
            return;
        }


        // A click without enough money does nothing; Update has already disabled the button in
        // that case.
        if (SingletonBase<GameDataManager>.instance.GetMoney() > _cost)
        {

            //消费
            SingletonBase<GameDataManager>.instance.AddMoney(-_cost);

            //设施升级
            SingletonBase<GameDataManager>.instance.LvUpFacilityById(0, _idx);
            // Keeps the local level in step, so the cap check in Update and OnClick sees the
            // purchase at once.
            _level += 1;
            GameEventMessage.SendEvent("LvUpFacility_" + 0);
            UpdateUI();
        }
    }

    internal void OnHide()
    {
        this.GetComponent<UIView>().Hide();
    }
}
