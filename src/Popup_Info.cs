/*
 * Lists the child upgrades of one facility config: a title, then one row per child with its
 * minimum level, icon and bonus percent. Init grows or shrinks a reused list of row objects to the
 * child count before filling each row.
 */
using Core.Utilities;
using PassengerTransportTycoon;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Info : MonoBehaviour
{

    public Text TitleText;
    public Transform Container;
    public GameObject Info_item_prefab;

    List<GameObject> _containerList;
    // Start is called before the first frame update
    void Start()
    {
        if (_containerList == null) _containerList=new List<GameObject>();
    }

    public void Init(int id)
    {
        FacilityData fd = SingletonBase<GameConfigManager>.instance.GetFacilityById(id);
        TitleText.text = fd.name;
        // Init may run before Start, so the list is also created here.
        if (_containerList == null) _containerList = new List<GameObject>();
        // n is the row shortfall: 4 children and 6 rows gives n = -2, so the last two rows are
        // destroyed.
        int n = fd.children.Length - _containerList.Count;
        if (n>0)
        {
            for (int i = 0; i < n; i++)
            {
                GameObject go = Instantiate(Info_item_prefab, Container);
                _containerList.Add(go);
            }
        }
        else
        {
            for (int i = Mathf.Abs(n); i >0; i--)
            {
                GameObject go = _containerList[(_containerList.Count - 1)];
                _containerList.Remove(go);
                Destroy(go);
            }
        }
        for(int i=0; i<fd.children.Length; i++)
        {
            FacilityChild child= fd.children[i];
            GameObject go = _containerList[i];
            go.transform.Find("title").GetComponent<Text>().text = child.minLv.ToString();
            var img = go.transform.Find("Icon_bg").Find("Icon").GetComponent<Image>();
            // Example: facility 7, child 2 loads "Sprites/FacilityChildren/child_7/2".
            img.sprite = Resources.Load<Sprite>("Sprites/FacilityChildren/" + "child_" + id+"/"+i);
            img.SetNativeSize();
            // The bonus is multiplied by 100 to show it as a percent.
            go.transform.Find("add").Find("add_text").GetComponent<Text>().text = "+" + child.add*100 + "%";
        }


    }


    // Update is called once per frame
    void Update()
    {

    }
}
