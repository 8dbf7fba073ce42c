/*
 * Fills one row of a facility comparison list. Init stores the facility id and redraws, and OnShow
 * redraws again, so Init must run first. updateUI reads the saved state and the static config for
 * that id, then writes the level, icon, name, price, earnings per minute and throughput per minute
 * into the bound UI fields. It also compares this facility's earnings with every other unlocked
 * facility to decide whether the row keeps its "best" or "lowest" badge.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using Core.Utilities;
using PassengerTransportTycoon;

public class FacilityInfoItem : MonoBehaviour
{
    public Text levelText;
    public Image iconImage;
    public Text nameText;
    public Text priceText;
    public Text earnText;
    public Text seatPerMText;
    public GameObject lowestGO;
    public GameObject bestGO;
    private int _id;
    // Start is called before the first frame update  
    void Start()
    {
        
    }
    public void Init(int id)
    {
        _id = id;
        updateUI();
    }
    public void OnShow()
    {
        updateUI();
    }

    void updateUI()
    {
        FacilityDomain facilityDomain = SingletonBase<GameDataManager>.instance.GetFacilityById(_id);
        FacilityData data = SingletonBase<GameConfigManager>.instance.GetFacilityById(_id);
        levelText.text = facilityDomain.level_1.ToString();
        iconImage.sprite = Resources.Load<Sprite>("Sprites/FacilityChildren/child_" + _id + "/0");
        iconImage.SetNativeSize();
        nameText.text = data.name;
        priceText.text = Global.serializeNumber(Global.FacilityPrice(_id));
        // Earnings are per second, so the value is multiplied by 60 before the per-minute suffix
        // is added.
        earnText.text = Global.serializeNumber(Global.FacilityEarnPerS(_id) * 60) + "/分钟";
        if(Global.isStation(_id))
        {
            // Stations report seats per second, and the value is scaled to seats per minute.
            seatPerMText.text = (Global.FacilitySeatPerS(_id) * 60.0f) + "/分钟";
        }
        else
        {
            // Facility 3 multiplies its per-minute cycle count by its level_2; for example, an
            // interval of 2 s and level_2 of 3 give 60 / 2 * 3 = 90. Other facilities use 60 /
            // interval alone.
            if(_id == 3)
            {
                seatPerMText.text = (60.0f / Global.FacilityInterval(_id) * SingletonBase<GameDataManager>.instance.GetFacilityById(_id).level_2) + "/分钟";
            }
            else
            {
                seatPerMText.text = (60.0f / Global.FacilityInterval(_id)) + "/分钟";
            }
           
        }
        // Both badges start visible. Any unlocked facility that earns more hides "best", and any
        // that earns less hides "lowest". The loop starts at index 1, so facilities[0] is never
        // compared.
        lowestGO.SetActive(true);
        bestGO.SetActive(true);
        for (int i = 1; i < SingletonBase<GameDataManager>.instance.Domain.facilities.Length; i++)
        {
            FacilityDomain fd = SingletonBase<GameDataManager>.instance.Domain.facilities[i];
            if (fd.isLock) continue;
            if (fd.id == _id) continue;
            BigInteger income = Global.FacilityEarnPerS(fd.id);
            if (income > Global.FacilityEarnPerS(_id))
            {
                bestGO.SetActive(false);
            }
            if (income < Global.FacilityEarnPerS(_id))
            {
                lowestGO.SetActive(false);
            }
        }
        // If no other unlocked facility earns a different amount, both badges survive the loop,
        // and only "best" is kept.
        if (lowestGO.activeSelf && bestGO.activeSelf)
        {
            lowestGO.SetActive(false);
        }

    }
    // Update is called once per frame
    void Update()
    {
    }
}
