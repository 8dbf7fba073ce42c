/*
 * Drives one upgrade row for a facility. OnShow binds a facility id and an upgrade kind (_idx 0, 1
 * or 2), reads that kind's level and price, and puts the formatted price on the button. While the
 * view is visible, Update enables the button only when money strictly exceeds a positive cost, and
 * swaps the button for MaxLvText once that kind reaches its cap. A tap calls LvUp once, and
 * holding the button repeats LvUp on a shrinking interval until release, a cap or a failed
 * purchase calls OnPointerUp.
 */
using Core.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Doozy.Engine.UI;
using PassengerTransportTycoon;
using Doozy.Engine;
using System.Numerics;

public class FacilityLvUpItem : MonoBehaviour
{
    public Image iconImage;
    public Image iconImage2;
    public Text titleText;
    public Text desText;
    public UIButton button;

    public GameObject MaxLvText;

    /// <summary>
    /// Price of the next upgrade for the bound kind. It is zero until OnShow, and Update and LvUp
    /// both need it above zero, so an unbound row can't buy.
    /// </summary>
    private BigInteger _cost;
    private int _id;
    // 0 ：设施等级 1：设施座位 2：设施候车
    private int _idx;

    /// <summary>
    /// Local copy of the bound kind's level, read in OnShow and raised by LvUp; every cap check
    /// reads this copy.
    /// </summary>
    private int _level;

    /// <summary>
    /// Set on press and cleared on release. While it is set, Update adds frame time to _timer and
    /// fires LvUp each time _timer passes _flagTime, the current repeat interval.
    /// </summary>
    private bool _isButtonDown;

    private float _timer;
    private float _flagTime;

    private void Start()
    {
        // OnClick handles a single tap; the pointer events drive hold-to-repeat.
        button.OnClick.OnTrigger.Event.AddListener(() => { OnClick(); });
        button.OnPointerDown.OnTrigger.Event.AddListener(() => 
        {
            OnPointerDown();
        });
        button.OnPointerUp.OnTrigger.Event.AddListener(() =>
        {
            OnPointerUp();
        });


        _isButtonDown = false;
        _timer = 0;
        _flagTime = 0.5f;
    }

    private void Update()
    {
        // A hidden row does no work at all, and that includes an ongoing hold repeat.
        if (this.GetComponent<UIView>() && this.GetComponent<UIView>().IsHidden)
        {
            return;
        }

        // The comparison is strict, so money of 100 against a cost of 100 leaves the button
        // disabled.
        if (SingletonBase<GameDataManager>.instance.GetMoney() > _cost && _cost>0)
        {
            button.EnableButton();
        }
        else
        {
            button.DisableButton();
        }

        //等级达到上限
        if (_id == 3)
        {
            // Facility 3 has its own cap for kind 1 (Facility_SM_Max_Level2), and every other
            // facility uses Facility_Max_Level2. Checking activeSelf makes the swap to MaxLvText
            // happen only once.
            if (_idx == 1 && _level >= Config.Facility_SM_Max_Level2 && button.gameObject.activeSelf)
            {
                //满级
                button.DisableButton();
                button.gameObject.SetActive(false);
                MaxLvText.SetActive(true);
            }
        }
        else
        {
            if (_idx == 1 && _level >= Config.Facility_Max_Level2 && button.gameObject.activeSelf)
            {
                //满级
                button.DisableButton();
                button.gameObject.SetActive(false);
                MaxLvText.SetActive(true);
            }
        }
        // The cap for kind 2 is the same for all facilities.
        if (_idx == 2 && _level >= Config.Facility_Max_Level3 && button.gameObject.activeSelf)
        {
            //满级
            button.DisableButton();
            button.gameObject.SetActive(false);
            MaxLvText.SetActive(true);
        }

        //建筑物升级
        if (_idx == 0 && button.gameObject.activeSelf)
        {
            // Kind 0 has no numeric cap here. The row is full when the facility's current child
            // entry reports maxLv -1.
            if (SingletonBase<GameDataManager>.instance.GetFacilityCurrentChildIdById(_id).maxLv == -1)
            {
                //满级
                button.DisableButton();
                button.gameObject.SetActive(false);
                MaxLvText.SetActive(true);
            }
        }

        if (_isButtonDown)
        {
            _timer += Time.deltaTime;
            if (_timer >= _flagTime)
            {
                _timer = 0;
                // Each repeat moves the interval halfway toward 0.1 s: 0.5 → 0.3 → 0.2 → 0.15 →
                // 0.125. Held repeats therefore speed up but never come faster than every 0.1 s.
                _flagTime = Mathf.Lerp(0.1f, _flagTime, 0.5f);
                LvUp();
            }
        }
    }

    /// <summary>
    /// Rows are reused, so everything is re-read from the game data here. An idx other than 0, 1 or
    /// 2 sets no new level or cost.
    /// </summary>
    internal void OnShow(int id,int idx)
    {
        _id = id;
        _idx = idx;
        // A row that stood at a cap for another facility or level starts buyable again; Update
        // hides the button once more if this one is capped too.
        button.gameObject.SetActive(true);
        MaxLvText.SetActive(false);
        var data = SingletonBase<GameDataManager>.instance.GetFacilityById(_id);
        if (idx == 0) 
        {
            _level = data.level_1;
            _cost = Global.FacilityLvUpCost(id);
            button.SetLabelText(Global.serializeNumber(_cost));
        }
        else if (idx == 1)
        {
            _level = data.level_2;
            _cost = Global.FacilitySeatUpCost(id);
            button.SetLabelText(Global.serializeNumber(_cost));
        }
        else if (idx == 2)
        {
            _level = data.level_3;
            _cost = Global.FacilityQueueUpCost(id);
            button.SetLabelText(Global.serializeNumber(_cost));
        }

        // Station ids show the first icon and all other facilities show the second.
        if (Global.isStation(id))
        {
            iconImage.gameObject.SetActive(true);
            iconImage2.gameObject.SetActive(false);
        }
        else 
        {
            iconImage.gameObject.SetActive(false);
            iconImage2.gameObject.SetActive(true);
        }
        var config = SingletonBase<GameConfigManager>.instance.GetFacilityById(id);
        titleText.text = config.lvUpName[_idx];
        desText.text = config.lvUpDes[_idx];

        // The view name is unique per facility and kind, for example id 4 with idx 1 gives
        // "facility_child_item_4_1".
        this.GetComponent<UIView>().ViewName = "facility_child_item_" + id + "_" + idx;
        this.GetComponent<UIView>().Show();

        //新手引导临时客串工具
        if (Global.isGuideRuning(true))
        {
            if (id == 1 && idx == 0)
            {
                // Stores this row's button as the finger target for guide step 12, replacing any
                // earlier entry so the guide always points at the current button. GuideView's step
                // 12 clicks it through ExecuteClick.
                if (!Singleton<GuideManager>.instance.FingerGoDic.ContainsKey(12))
                {
                    Singleton<GuideManager>.instance.FingerGoDic.Add(12, button.gameObject);
                }
                else 
                {
                    Singleton<GuideManager>.instance.FingerGoDic[12] = button.gameObject;
                }
            }
        }

    }

    /// <summary>
    /// Repeats Update's cap checks first, so a hold ends at a cap without spending. Otherwise it
    /// buys one level if affordable, or ends the hold.
    /// </summary>
    private void LvUp() 
    {
        //等级达到上限
        if (_id == 3)
        {
            if (_idx == 1 && _level >= Config.Facility_SM_Max_Level2)
            {
                //满级
                OnPointerUp();
                return;
            }
        }
        else 
        {
            if (_idx == 1 && _level >= Config.Facility_Max_Level2)
            {
                //满级
                OnPointerUp();
                return;
            }
        }
        if (_idx == 2 && _level >= Config.Facility_Max_Level3)
        {
            //满级
            OnPointerUp();
            return;
        }

        if (_idx == 0)
        {
            if (SingletonBase<GameDataManager>.instance.GetFacilityCurrentChildIdById(_id).maxLv == -1)
            {
                //满级
                OnPointerUp();
                return;
            }
        }

        if (SingletonBase<GameDataManager>.instance.GetMoney() > _cost && _cost > 0)
        {

            //消费
            SingletonBase<GameDataManager>.instance.AddMoney(-_cost);

            //设施升级
            SingletonBase<GameDataManager>.instance.LvUpFacilityById(_id,_idx);
            // Keeps the local level in step with the stored one, so the cap checks above need no
            // re-read.
            _level += 1;
            // The event name carries the id, for example "LvUpFacility_2".
            GameEventMessage.SendEvent("LvUpFacility_" + _id);

            if (_idx == 0)
            {
                // The price is re-read after the upgrade, so the label and the next repeat use the
                // price of the following level.
                _cost = Global.FacilityLvUpCost(_id);
                button.SetLabelText(Global.serializeNumber(_cost));
            }
            else if (_idx == 1)
            {
                _cost = Global.FacilitySeatUpCost(_id);
                button.SetLabelText(Global.serializeNumber(_cost));
            }
            else if (_idx == 2)
            {
                _cost = Global.FacilityQueueUpCost(_id);
                button.SetLabelText(Global.serializeNumber(_cost));
            }
        }
        else 
        {
            //金币不足直接停止
            OnPointerUp();
        }
    }


    public void OnPointerDown()
    {
        _isButtonDown = true;
    }
    /// <summary>
    /// LvUp also calls this to end a hold at a cap or when money runs short.
    /// </summary>
    public void OnPointerUp()
    {
        _isButtonDown = false;
        // Releasing resets the repeat delay and its timer, so the next hold starts slow again.
        _timer = 0;
        _flagTime = 0.5f;
    }

    public void OnClick()
    {
        LvUp();
    }

    internal void OnHide()
    {
        // Hiding the view also stops Update's work for this row.
        this.GetComponent<UIView>().Hide();
    }
}
