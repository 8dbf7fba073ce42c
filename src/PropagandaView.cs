/*
 * Shows and buys a propaganda campaign. An option's price is the facilities' earnings per second
 * times the option's newCost string parsed as a BigInteger; Start sets it for option 0 and
 * OnToggle for the chosen option. StartPropaganda charges the price and hands the id and duration
 * to GameDataManager. Update reads propaganda.timeLeft from there each frame to drive the bar and
 * the time text, and brings the buy button back once the time reaches zero.
 */
using Core.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Doozy.Engine.Progress;
using PassengerTransportTycoon;
using Doozy.Engine;
using Doozy.Engine.UI;
using System.Numerics;

public class PropagandaView : MonoBehaviour
{
    public Text titleText;
    public Text addText;
    public Text durationText;
    public Progressor timeBarPro;
    public UIButton button;
    public GameObject runnigText;
    public Text timeLeftText;
    private int _id;
    /// <summary>
    /// The price is fixed when an option is chosen and only follows changed earnings after the next
    /// OnToggle or OnShow.
    /// </summary>
    private BigInteger _cost;

    void Start()
    {
        var data = SingletonBase<GameConfigManager>.instance.Config.PropagandaConfig[0];
        _id = data.id;
        // For example, earnings of 50 per second with newCost "120" give a price of 6000.
        _cost = SingletonBase<GameDataManager>.instance.GetFacilityEarnTotalPerS();
        _cost *= BigInteger.Parse(data.newCost);
        titleText.text = data.name;
        // add is a fraction, so 0.25 shows as "25%".
        addText.text = "<color=#67BE18>" + data.add * 100 + "%</color> 乘客";
        durationText.text = Global.TimeFormatColor(data.duration, "#67BE18");
        // A max of 0 leaves the bar empty while nothing is running.
        timeBarPro.SetMax(0);
        timeBarPro.SetValue(0);
        button.SetLabelText(Global.serializeNumber(_cost));

        // Equal money is enough, here and in StartPropaganda.
        if (SingletonBase<GameDataManager>.instance.GetMoney() >= _cost)
        {
            button.EnableButton();
        }
        else 
        {
            button.DisableButton();
        }

        // A campaign already running from the save hides the buy button at start, and its bar
        // counts down from its full duration.
        if (SingletonBase<GameDataManager>.instance.Domain.propaganda.timeLeft > 0)
        {
            timeBarPro.SetMax(SingletonBase<GameConfigManager>.instance.GetPropagandaById(SingletonBase<GameDataManager>.instance.Domain.propaganda.id).duration);
            button.gameObject.SetActive(false);
            runnigText.SetActive(true);
        }
        // The remaining time is written even when it is zero.
        timeLeftText.text = Global.TimeFormat(Mathf.FloorToInt(SingletonBase<GameDataManager>.instance.Domain.propaganda.timeLeft));
    }

    public void OnToggle(int index)
    {
        var data = SingletonBase<GameConfigManager>.instance.Config.PropagandaConfig[index];
        _id = data.id;
        _cost = SingletonBase<GameDataManager>.instance.GetFacilityEarnTotalPerS();
        _cost *= BigInteger.Parse(data.newCost);
        titleText.text = data.name;
        addText.text = "<color=#ADEE20>" + data.add * 100 + "%</color> 乘客";
        durationText.text = Global.TimeFormatColor(data.duration, "#ADEE20");
        button.SetLabelText(Global.serializeNumber(_cost));
        if (SingletonBase<GameDataManager>.instance.GetMoney() >= _cost)
        {
            button.EnableButton();
        }
        else
        {
            button.DisableButton();
        }
    }

    public void StartPropaganda() 
    {


        // Without enough money nothing happens, and the button stays in place.
        if (SingletonBase<GameDataManager>.instance.GetMoney() >= _cost)
        {
            SingletonBase<GameDataManager>.instance.AddMoney(-_cost);
            int runTime = SingletonBase<GameConfigManager>.instance.GetPropagandaById(_id).duration;
            timeBarPro.SetMax(runTime);
            // The bar starts full and Update lowers it to the remaining time.
            timeBarPro.SetValue(runTime);
            SingletonBase<GameDataManager>.instance.StartPropaganda(_id, runTime);

            button.gameObject.SetActive(false);
            runnigText.SetActive(true);
        }
    }

    public void OnShow()
    {
        // Each showing resets the page to the first option.
        OnToggle(0);
    }

    void Update()
    {
        if (SingletonBase<GameDataManager>.instance.Domain.propaganda.timeLeft > 0)
        {
            timeBarPro.SetValue(SingletonBase<GameDataManager>.instance.Domain.propaganda.timeLeft);
            timeLeftText.text = Global.TimeFormat(Mathf.FloorToInt(SingletonBase<GameDataManager>.instance.Domain.propaganda.timeLeft));
        }
        else
        {
            // Checking runnigText makes the swap back to the button happen only once.
            if (runnigText.activeSelf)
            {
                button.gameObject.SetActive(true);
                runnigText.SetActive(false);
            }

        }
    }
}
