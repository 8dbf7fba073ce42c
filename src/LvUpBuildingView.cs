/*
 * Shows the upgrade panel for one building config id: name, description, icon, price and total
 * service, with one row per child level and an extra row for building a new child. While enabled
 * it listens for Doozy game events. "GoTo LvUpBuilding" switches to the sender's BaseCom.ConfigID,
 * or keeps the current id when the sender has none, and "Update Building UI" redraws the current
 * id. Rows are kept by child index, so a redraw reuses existing rows, adds missing ones and
 * destroys surplus ones from the end.
 */
using Core.Utilities;
using PassengerTransportTycoon;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LvUpBuildingView : MonoBehaviour
{
    public Text nameText;
    public Text childNameText;
    public Text desText;
    public Text priceText;
    public Text serviceText;
    public Image iconImage;

    public ScrollRect scroll;

    public GameObject itemPrefab;
    public GameObject scrollContent;
    public GameObject buildNewPrefab;

    /// <summary>
    /// Building id on display; starts at 0 and is reused when a message carries no BaseCom or asks
    /// for a refresh.
    /// </summary>
    private int _id;
    /// <summary>
    /// Row per child index; keys stay 0..n-1 because surplus rows are removed from the highest
    /// index down.
    /// </summary>
    private Dictionary<int, LvUpBuildItem> items;
    private NewBuildItem newBuildItem;
    // Start is called before the first frame update
    void Start()
    {
        _id = 0;
        items = new Dictionary<int, LvUpBuildItem>();
    }
    private void OnEnable()
    {
        Doozy.Engine.Message.AddListener<Doozy.Engine.GameEventMessage>(OnMessage);
    }
    private void OnDisable()//监听取消订阅事件
    {
        Doozy.Engine.Message.RemoveListener<Doozy.Engine.GameEventMessage>(OnMessage);
    }

    private void OnMessage(Doozy.Engine.GameEventMessage message)
    {
        switch (message.EventName)
        {
            case "GoTo LvUpBuilding":
                // The Unity bool test on the component fails when the sender has no BaseCom or it
                // was destroyed.
                BaseCom b = message.Source.GetComponent<BaseCom>();
                if (b)
                    UpdateUI(b.ConfigID);
                else
                    UpdateUI(_id);
                break;
            case "Update Building UI":
                UpdateUI(_id);
                break;
        }
    }

    private void UpdateUI(int id)
    {
        _id = id;
        BuildData buildData = SingletonBase<GameConfigManager>.instance.GetBuildData(_id);
        nameText.text = buildData.name;
        childNameText.text = buildData.childName;
        desText.text = buildData.des;
        // The icon path comes from the id, so id 3 loads "Sprites/BuildIcon/3/0" from a Resources
        // folder.
        iconImage.sprite = Resources.Load<Sprite>("Sprites/BuildIcon/" + id + "/0");
        iconImage.SetNativeSize();
        priceText.text = Global.serializeNumber(Global.BuildingPrice(_id));
        serviceText.text = SingletonBase<GameDataManager>.instance.GetBuildingTotalService(_id).ToString();
        BuildDomain domain = SingletonBase<GameDataManager>.instance.GetBuildingDomainById(_id);
        // Trims surplus rows first: with 5 rows and 3 children, the loop runs for i = 4 and 3,
        // leaving rows 0..2.
        if (domain.childrenlevels.Count < items.Count)
        {
            for (int i = items.Count - 1; i > domain.childrenlevels.Count - 1; i--)
            {
                Destroy(items[i].gameObject);
                items.Remove(i);
            }
        }
        // Existing rows are re-initialised too, so after a switch of building they show the new
        // _id's data.
        for (int i = 0; i < domain.childrenlevels.Count; i++)
        {
            if (!items.ContainsKey(i))
            {
                LvUpBuildItem lvUpBuildItem = Instantiate(itemPrefab, scrollContent.transform).GetComponent<LvUpBuildItem>();
                lvUpBuildItem.Init(_id, i);
                items.Add(i, lvUpBuildItem);
            }
            else
            {
                items[i].Init(_id, i);
            }
        }
        // The new-build item is made once and only re-initialised after that while the child
        // count is under Config.Building_Machine_Max; at the cap it goes.
        if (domain.childrenlevels.Count < Config.Building_Machine_Max)
        {
            if (newBuildItem == null)
            {
                GameObject item = Instantiate(buildNewPrefab, scrollContent.transform);
                newBuildItem = item.GetComponent<NewBuildItem>();
                newBuildItem.Init(_id);
            }
            else
            {
                newBuildItem.Init(_id);
            }
        }
        else if (newBuildItem != null)
        {
            // The field keeps the reference, but Unity's == null treats a destroyed object as
            // null, so the earlier branch builds a new item if the count drops under the cap
            // later.
            Destroy(newBuildItem.gameObject);
        }
    }

    public void OnShow()
    {
    }

    public void OnScrollViewStart()
    {
        // A verticalNormalizedPosition of 1 is the top of the list; both handlers reset to it, and
        // only this one re-enables scrolling.
        scroll.verticalNormalizedPosition = 1;
        scroll.enabled = true;
    }

    public void OnScrollViewStop()
    {
        scroll.verticalNormalizedPosition = 1;
        scroll.enabled = false;
    }
    // Update is called once per frame
    void Update()
    {

    }
}
