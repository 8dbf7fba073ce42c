/*
 * A card for building another machine of one building. Init stores the parent id, prices the next
 * machine from the number of existing machines, draws the card, and during the guide registers the
 * build button for parents 0 and 1. A click with enough money deducts the cost, builds the
 * machine, broadcasts update events and redraws. The card destroys itself once the machine count
 * reaches Building_Machine_Max. Update enables the button only while money covers the stored cost.
 */
using Core.Utilities;
using Doozy.Engine;
using PassengerTransportTycoon;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class NewBuildItem : MonoBehaviour
{
    public Text idText;
    public Image iconImage;
    public Text titleText;
    public Text desText;
    public Doozy.Engine.UI.UIButton buildBtn;
    private int _parentId;
    private BigInteger _lvUpCost;
    // Start is called before the first frame update  
    void Start()
    {
        updateUI();
    }
    void updateUI()
    {
        BuildDomain domain = SingletonBase<GameDataManager>.instance.GetBuildingDomainById(_parentId);
        BuildData data = SingletonBase<GameConfigManager>.instance.GetBuildData(_parentId);

        // At the machine cap the card is removed. The return stops the rest of the redraw on the
        // object being destroyed.
        if(domain.childrenlevels.Count >= Config.Building_Machine_Max)
        {
            Destroy(gameObject);
            return;
        }

        iconImage.sprite = Resources.Load<Sprite>("Sprites/BuildIcon/" + _parentId + "/0");
        iconImage.SetNativeSize();
        titleText.text = "修建" + data.childName;
        // Shows the number of the machine to be built; for example, 2 existing machines display
        // "3".
        idText.text = (domain.childrenlevels.Count+1).ToString();
        buildBtn.SetLabelText(Global.serializeNumber(_lvUpCost));
        // The card is moved to the last sibling position so it stays after the existing machine
        // items.
        transform.SetAsLastSibling();
    }
    public void Init(int parentId)
    {
        _parentId = parentId;
        _lvUpCost = GetBuildCost();
        updateUI();
        // Guide finger keys 23 and 28 point at the build buttons of parents 0 and 1, replacing any
        // earlier entries.
        if (Global.isGuideRuning(false))
        {
            if(_parentId == 0)
            {
                if (!Singleton<GuideManager>.instance.FingerGoDic.ContainsKey(23))
                {
                    Singleton<GuideManager>.instance.FingerGoDic.Add(23, buildBtn.gameObject);
                }
                else
                {
                    Singleton<GuideManager>.instance.FingerGoDic[23] = buildBtn.gameObject;
                }
            }
            else if (_parentId == 1)
            {
                if (!Singleton<GuideManager>.instance.FingerGoDic.ContainsKey(28))
                {
                    Singleton<GuideManager>.instance.FingerGoDic.Add(28, buildBtn.gameObject);
                }
                else
                {
                    Singleton<GuideManager>.instance.FingerGoDic[28] = buildBtn.gameObject;
                }
            }
                
           
        }
    }
    public void OnBuildBtnClick()
    {
        // Equal money is enough here; the cost is deducted before the new machine is added.
        if (SingletonBase<GameDataManager>.instance.GetMoney() >= _lvUpCost)
        {
            SingletonBase<GameDataManager>.instance.AddMoney(-_lvUpCost);
            SingletonBase<GameDataManager>.instance.BuildNewBuildingById(_parentId);
            GameEventMessage.SendEvent("Update Building UI");
            GameEventMessage.SendEvent("LvUpBuilding_" + _parentId);
            updateUI();
        }
    }
    private BigInteger GetBuildCost()
    {
        // The price depends on the number of existing machines: with 1 the next costs 10000, and
        // with 3 it costs 3000000. Any other count, including 0 or 6 and above, returns 0.
        switch (SingletonBase<GameDataManager>.instance.GetBuildingDomainById(_parentId).childrenlevels.Count)
        {
            case 1:
                return 10000;
            case 2:
                return 150000;
            case 3:
                return 3000000;
            case 4:
                return 60000000;
            case 5:
                return 150000000;
            default:
                return 0;
        }
    }
    // Update is called once per frame  
    void Update()
    {
        // Checked every frame, so the button becomes enabled as soon as income covers the cost.
        if (SingletonBase<GameDataManager>.instance.GetMoney() < _lvUpCost)
        {
            buildBtn.DisableButton();
            return;
        }
        buildBtn.EnableButton();

    }
}
