/*
 * Shows one machine of a building, identified by parent id and index, and lets the player buy
 * levels for it. Init caches the level, next cost and queue count, then updateUI draws them. LvUp
 * spends money, raises the level, re-reads the cached level and cost, and broadcasts UI events.
 * While the "LvUp Building" view is visible, Update enables the button by affordability, swaps it
 * for the max-level label, repeats LvUp while the button is held, and resyncs the queue count,
 * which OnEvent also adjusts from queue events.
 */
using Core.Utilities;
using Doozy.Engine;
using Doozy.Engine.Progress;
using PassengerTransportTycoon;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class LvUpBuildItem : MonoBehaviour, EventListener<QueueEvent>
{
    public Text lvText;
    public Text idText;
    public Image iconImage;
    public Text titleText;
    public Text desText;
    public Doozy.Engine.UI.UIButton lvUpBtn;
    public Text serviceText;
    public Progressor rankPro;
    public GameObject MaxLvText;
    private int _parentId;
    private int _idx;
    private int _level;
    /// <summary>
    /// Cost of the next level. It is recomputed after each successful level-up, and Update compares
    /// money against it every frame.
    /// </summary>
    private BigInteger _lvUpCost;
    private int _queueNum;
    /// <summary>
    /// Hold-to-repeat state: _timer accumulates while the button is held, and a level-up fires each
    /// time it reaches _flagTime.
    /// </summary>
    private bool _isButtonDown = false;
    private float _timer;
    private float _flagTime;
    // Start is called before the first frame update  
    void Start()
    {
        _isButtonDown = false;
        _timer = 0.0f;
        _flagTime = 0.5f;
    }
    void updateUI()
    {
        BuildData data = SingletonBase<GameConfigManager>.instance.GetBuildData(_parentId);
        titleText.text = data.childName;
        idText.text = (_idx+1).ToString();
        lvText.text = _level.ToString();
        lvUpBtn.SetLabelText(Global.serializeNumber(_lvUpCost));
        serviceText.text = Global.BuildingServiceSpeed(_level) + "/分钟";
        rankPro.SetMax(Global.BuildingQueueNum(_level));
        rankPro.SetValue(_queueNum);
        if (_parentId != 2)
        {
            // The icon tier is the level divided by Building_Skin_Total, and a result equal to the
            // total is lowered by one. For example, with a total of 5, level 12 gives tier 2 and
            // level 25 gives 5, which becomes 4. Parent 2 always uses tier 0.
            int spriteLvId = _level / Config.Building_Skin_Total;
            if(spriteLvId == Config.Building_Skin_Total)
            {
                spriteLvId = Config.Building_Skin_Total - 1;
            }
            iconImage.sprite = Resources.Load<Sprite>("Sprites/BuildIcon/"+ _parentId + "/"+ spriteLvId);
            iconImage.SetNativeSize();
           
        }
        else
        {
            
            iconImage.sprite = Resources.Load<Sprite>("Sprites/BuildIcon/" + _parentId + "/0");
            iconImage.SetNativeSize();
        }
    }
    public void Init(int parentId, int idx)
    {
        _parentId = parentId;
        _idx = idx;
        _level = SingletonBase<GameDataManager>.instance.GetBuildingLvById(_parentId,_idx);
        _lvUpCost = Global.BuildingLvUpCost(_parentId,_idx);
        // The queue count is read from GameManager's buildQueueDic, keyed by parent id and then by
        // index.
        _queueNum = Singleton<GameManager>.instance.buildQueueDic[_parentId][_idx];
        if (_parentId != 2)
        {
            int spriteLvId = _level / Config.Building_Skin_Total;
            if (spriteLvId == Config.Building_Skin_Total)
            {
                spriteLvId = Config.Building_Skin_Total - 1;
            }
            iconImage.sprite = Resources.Load<Sprite>("Sprites/BuildIcon/" + _parentId + "/" + spriteLvId);
            iconImage.SetNativeSize();

        }
        else
        {
           
            iconImage.sprite = Resources.Load<Sprite>("Sprites/BuildIcon/" +_parentId+"/0");
            iconImage.SetNativeSize();
        }
        updateUI();
    }
    void LvUp()
    {
        // At the max level, the hold repeat is stopped instead of buying a level.
        if(_level >= Config.Building_Max_Level)
        {
            OnPointerUp();
            return;
        }
        // The cost is deducted before levelling. Level and cost are then re-read so the label and
        // the affordability check use the new values.
        if (SingletonBase<GameDataManager>.instance.GetMoney() >= _lvUpCost)
        {
            SingletonBase<GameDataManager>.instance.AddMoney(-_lvUpCost);
            SingletonBase<GameDataManager>.instance.LvUpBuildingById(_parentId,_idx);
            _level = SingletonBase<GameDataManager>.instance.GetBuildingLvById(_parentId, _idx);
            _lvUpCost = Global.BuildingLvUpCost(_parentId, _idx);
            GameEventMessage.SendEvent("Update Building UI");
            GameEventMessage.SendEvent("LvUpBuilding_"+_parentId);
            updateUI();
        }
        else
        {
            // Without enough money, the hold repeat is stopped so it does not keep firing.
            OnPointerUp();
        }
    }
    public void OnPointerDown()
    {
        _isButtonDown = true;
    }
    /// <summary>
    /// Resets the hold, so the next press waits the full 0.5 s before the first repeat.
    /// </summary>
    public void OnPointerUp()
    {
        _isButtonDown = false;
        _timer = 0.0f;
        _flagTime = 0.5f;
    }
    public void OnClick()
    {
        LvUp();
    }
    // Update is called once per frame  
    void Update()
    {
        // All per-frame work is skipped while the first view named "LvUp Building" in the
        // "Transport" category is hidden.
        if(Doozy.Engine.UI.UIView.GetViews("Transport", "LvUp Building")[0].IsHidden)
        {
            return;
        }
       
        if (SingletonBase<GameDataManager>.instance.GetMoney() < _lvUpCost)
        {
            lvUpBtn.DisableButton();
           
        }
        else
        {
            lvUpBtn.EnableButton();
        }

        // The activeSelf checks make the swap between button and max-level label happen once per
        // change, not every frame.
        if(_level >= Config.Building_Max_Level && !MaxLvText.activeSelf)
        {
            lvUpBtn.DisableButton();
            lvUpBtn.gameObject.SetActive(false);
            MaxLvText.SetActive(true);
        }else if(_level < Config.Building_Max_Level && MaxLvText.activeSelf)
        {
            lvUpBtn.gameObject.SetActive(true);
            MaxLvText.SetActive(false);
        }

        if (_isButtonDown)
        {
            _timer += Time.deltaTime;
            if(_timer >= _flagTime)
            {
                _timer = 0.0f;
                // Each repeat moves the delay halfway toward 0.1s: 0.5 → 0.3 → 0.2 → 0.15. It
                // approaches 0.1 but never goes below it. A stop inside LvUp resets it to 0.5.
                _flagTime = Mathf.Lerp(0.1f,_flagTime,0.5f);
                LvUp();
            }
        }

        // Polling the shared queue count catches changes that arrive without a matching queue
        // event.
        if (Singleton<GameManager>.instance.buildQueueDic[_parentId][_idx] != _queueNum)
        {
            _queueNum = Singleton<GameManager>.instance.buildQueueDic[_parentId][_idx];
            rankPro.SetValue(_queueNum);
        }

    }

    public void OnEvent(QueueEvent _event)
    {
        // Only events for this item's parent building count. Every machine item of that parent
        // therefore moves its own _queueNum by one per event.
        if (_event.id != _parentId) return;
        switch(_event.EventType)
        {
            case QueueETypes.AddPerson:
                _queueNum++;
                rankPro.SetValue(_queueNum);
                break;
            case QueueETypes.SubPerson:
                _queueNum--;
                rankPro.SetValue(_queueNum);
                break;
        }
    }
    /// <summary>
    /// Registration follows enable and disable, so only active items handle queue events.
    /// </summary>
    protected virtual void OnEnable()
    {
        EventRegister.EventStartListening(this);
    }
    protected virtual void OnDisable()
    {
        EventRegister.EventStopListening(this);
    }
}
