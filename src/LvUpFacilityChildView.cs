/*
 * Detail panel for one facility's upgrade screen. OnShow(id) loads config and saved state, then
 * fills the title, current tier name and description, next-tier bonus, level bar, and four stat
 * boxes whose titles depend on whether the facility is a station. It then names and shows the
 * view. While visible, Update compares the facility's three saved levels with the copies from its
 * last redraw and, on any change, redraws the tier texts, bonus, bar, icon and stat numbers.
 * ShowItems and HideItems forward to the FacilityLvUpItem rows, and ShowInfoPop opens the info
 * popup for the same id.
 */
using Core.Utilities;
using Doozy.Engine.Progress;
using PassengerTransportTycoon;
using UnityEngine;
using UnityEngine.UI;

public class LvUpFacilityChildView : MonoBehaviour
{
    public GameObject closeBtn;
    public Text titleText;
    public Image iconImage;
    public Text nameText;
    public Text desText;
    public Text addText;
    public Progressor lvPro;
    public Text minLvText;
    public Text maxLvText;
    public GameObject valueGo1;
    public GameObject valueGo2;
    public GameObject valueGo3;
    public GameObject valueGo4;
    public FacilityLvUpItem[] lvUpItems;
    private int _id;
    private float _timer;
    /// <summary>
    /// Live reference to the saved facility record, set by OnShow. Update does nothing until it is
    /// set.
    /// </summary>
    private FacilityDomain _data;
    /// <summary>
    /// Levels seen at the last redraw in Update; a change in any of the three triggers a redraw.
    /// OnShow does not set them, so they start at zero.
    /// </summary>
    private int _unUpdateLv1;
    private int _unUpdateLv2;
    private int _unUpdateLv3;
    // Start is called before the first frame update  
    void Start()
    {

    }

    // Update is called once per frame  
    void Update()
    {
        if (GetComponent<Doozy.Engine.UI.UIView>().IsHidden)
            return;
        if (_data == null) return;
        if (_data.level_1 != _unUpdateLv1 || _data.level_2 != _unUpdateLv2 || _data.level_3 != _unUpdateLv3)
        {
            FacilityChild cur = SingletonBase<GameDataManager>.instance.GetFacilityCurrentChildIdById(_id);
            nameText.text = cur.name;
            desText.text = cur.des;
            FacilityChild next = SingletonBase<GameDataManager>.instance.GetFacilityNextChildIdById(_id);
            // If the next tier has no bonus (add is 0), the parent object of the bonus label is
            // hidden instead of showing "+0%".
            if(next.add != 0)
            {
                // add is a fraction, so 0.25 is shown as "+25%".
                addText.text = "+" + (next.add * 100) + "%";
            }
            else
            {
                addText.transform.parent.gameObject.SetActive(false);
            }
            lvPro.SetMin(cur.minLv);
            // A maxLv of -1 marks the last tier. The bar's max is set equal to its min so it reads
            // as complete, and the right label shows the max-level text.
            if(cur.maxLv == -1)
            {
                lvPro.SetMax(cur.minLv);
                lvPro.SetValue(_data.level_1);
                minLvText.text = "等级" + _data.level_1;
                maxLvText.text = "已满级";
            }
            else
            {
                lvPro.SetMax(cur.maxLv);
                lvPro.SetValue(_data.level_1);
                minLvText.text = "等级" + _data.level_1;
                maxLvText.text = "等级" + cur.maxLv;
            }
            iconImage.sprite = Resources.Load<Sprite>("Sprites/FacilityChildren/child_" + _id + "/" + cur.id);
            iconImage.SetNativeSize();
            // The value boxes are found through child objects named "num" and "title". If those
            // names change, Find returns null and GetComponent throws.
            Text tex1 = valueGo1.transform.Find("num").GetComponent<Text>();
            Text tex2 = valueGo2.transform.Find("num").GetComponent<Text>();
            Text tex3 = valueGo3.transform.Find("num").GetComponent<Text>();
            Text tex4 = valueGo4.transform.Find("num").GetComponent<Text>();
            tex1.text = Global.serializeNumber(Global.FacilityPrice(_id));
            tex2.text = Global.FacilitySeat(_id).ToString();
            tex3.text = Global.FacilityQueueNum(_id).ToString();
            // The interval is shown in seconds with an "S" suffix.
            tex4.text = Global.FacilityInterval(_id) + "S";

            _unUpdateLv1 = _data.level_1;
            _unUpdateLv2 = _data.level_2;
            _unUpdateLv3 = _data.level_3;
        }


    }
    public void OnShow(int id, float delayTime = 0.0f)
    {
        Debug.Log("==================>Show " + id);
        _id = id;
        FacilityData baseData = SingletonBase<GameConfigManager>.instance.GetFacilityById(_id);
        FacilityChild cur = SingletonBase<GameDataManager>.instance.GetFacilityCurrentChildIdById(_id);
        _data = SingletonBase<GameDataManager>.instance.GetFacilityById(_id);
        titleText.text = baseData.name;
        iconImage.sprite = Resources.Load<Sprite>("Sprites/FacilityChildren/child_" + _id + "/" + cur.id);
        iconImage.SetNativeSize();
        nameText.text = cur.name;
        desText.text = cur.des;
        // The bonus of the next tier, and at the last tier (maxLv -1) a full bar, as Update shows.
        addText.text = "+" + (SingletonBase<GameDataManager>.instance.GetFacilityNextChildIdById(_id).add * 100) + "%";
        lvPro.SetMin(cur.minLv);
        lvPro.SetMax(cur.maxLv == -1 ? cur.minLv : cur.maxLv);
        lvPro.SetValue(_data.level_1);

        Text tex1title = valueGo1.transform.Find("title").GetComponent<Text>();
        Text tex1 = valueGo1.transform.Find("num").GetComponent<Text>();
        Text tex2title = valueGo2.transform.Find("title").GetComponent<Text>();
        Text tex2 = valueGo2.transform.Find("num").GetComponent<Text>();
        Text tex3title = valueGo3.transform.Find("title").GetComponent<Text>();
        Text tex3 = valueGo3.transform.Find("num").GetComponent<Text>();
        Text tex4title = valueGo4.transform.Find("title").GetComponent<Text>();
        Text tex4 = valueGo4.transform.Find("num").GetComponent<Text>();
        // Stations label the boxes ticket price and departure interval and show the seat box.
        // Other facilities label them selling price and checkout time and hide the seat box.
        if (Global.isStation(id))
        {
            tex1title.text = "票价";
            tex4title.text = "出发间隔";
            valueGo2.SetActive(true);
        }
        else {
            tex1title.text = "售价";
            tex4title.text = "收银时间";
            valueGo2.SetActive(false);

        }
        
        tex1.text = Global.serializeNumber(Global.FacilityPrice(_id));
        tex2.text = Global.FacilitySeat(_id).ToString();
        tex3.text = Global.FacilityQueueNum(_id).ToString();
        tex4.text = Global.FacilityInterval(_id) + "S";
        // Each facility gets its own view name, such as "facility_child_view_3". The move
        // animation delay is set before Show so that it applies to this showing.
        GetComponent<Doozy.Engine.UI.UIView>().ViewName = "facility_child_view_" + _id;
        GetComponent<Doozy.Engine.UI.UIView>().ShowBehavior.Animation.Move.StartDelay = delayTime;
        GetComponent<Doozy.Engine.UI.UIView>().Show(false);
        // While the guide runs, facility 1 registers its close button under finger key 13,
        // replacing any earlier entry.
        if (Global.isGuideRuning())
        {
            if(_id == 1)
            {
                if (!Singleton<GuideManager>.instance.FingerGoDic.ContainsKey(13))
                {
                    Singleton<GuideManager>.instance.FingerGoDic.Add(13, closeBtn);
                }
                else
                {
                    Singleton<GuideManager>.instance.FingerGoDic[13] = closeBtn;
                }
            }
           
        }

    }
    public void OnHide()
    {
        GetComponent<Doozy.Engine.UI.UIView>().Hide(false);
        // Hiding the panel also hides every row item.
        HideItems();
    }
    public void ShowItems()
    {
        for(int i = 0; i < lvUpItems.Length; i++)
        {
            // Each row receives the facility id and its own index in lvUpItems.
            lvUpItems[i].OnShow(_id,i);
        }
    }
    public void HideItems()
    {
        foreach(FacilityLvUpItem item in lvUpItems)
        {
            item.OnHide();
        }
    }
    public void ShowInfoPop()
    {
        Doozy.Engine.UI.UIPopup popup = Doozy.Engine.UI.UIPopupManager.ShowPopup("Popup_Info");
        // The popup's Popup_Info component is initialised with this panel's facility id.
        popup.GetComponent<Popup_Info>().Init(_id);
    }
}
