/*
 * Pages through unlocked facilities, one child view at a time. UpdateData collects the ids of
 * unlocked facilities into a sorted list and makes one hidden LvUpFacilityChildView per new id
 * under the "panel" child; _Idx is the current page in that list. A "GoTo LvUpFacility" event
 * refreshes the list and shows the sender's page, while nextPage and prePage hide the current page
 * and show a neighbour, wrapping at both ends.
 */
using Core.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Doozy.Engine;
using Doozy.Engine.UI;

public class LvUpFacilityView : MonoBehaviour
{
    public GameObject childViewPrefab;
    private int _Idx;
    /// <summary>
    /// Ids are only ever added; the Contains check keeps each id in the list once.
    /// </summary>
    private List<int> _facilityIds;
    private Dictionary<int, LvUpFacilityChildView> _facilityChildrenDic;
    private void Start()
    {
        _facilityChildrenDic = new Dictionary<int, LvUpFacilityChildView>();
        _facilityIds = new List<int>();
        UpdateData();
    }

    private void UpdateData()
    {
        FacilityDomain[] facilityDomains = SingletonBase<GameDataManager>.instance.Domain.facilities;
        // The id on show is read before new ids are added, so the page can be found again after
        // sorting.
        int shownId = _facilityIds.Count > 0 ? _facilityIds[_Idx] : 0;
        // Starts at 1, so the facility at array index 0 never gets a page.
        for (int i = 1; i < facilityDomains.Length; i++)
        {
            FacilityDomain domain = facilityDomains[i];
            if (!domain.isLock&&!_facilityIds.Contains(domain.id))
            {
                _facilityIds.Add(domain.id);
            }
        }
        // Example: [2,5] showing id 5 (_Idx 1); unlocking 3 gives [2,3,5] and IndexOf(5) makes
        // _Idx 2.
        _facilityIds.Sort();
        // The index follows the page that was showing, which new ids may have moved; the first page
        // when none was.
        _Idx = Mathf.Max(0, _facilityIds.IndexOf(shownId));
        foreach (int id in _facilityIds)
        {
            if (!_facilityChildrenDic.ContainsKey(id))
            {
                GameObject go = Instantiate(childViewPrefab, transform.Find("panel"));
                LvUpFacilityChildView child = go.GetComponent<LvUpFacilityChildView>();
                _facilityChildrenDic.Add(id,child);
                // Each new page starts hidden, with no animation, until it is shown.
                go.GetComponent<UIView>().InstantHide();
            }
        }
    }
    // Update is called once per frame
    void Update()
    {

    }
    #region Message
    private void OnEnable()
    {
        // Registering with the event name means only this event reaches OnMessage.
        Doozy.Engine.Message.AddListener<Doozy.Engine.GameEventMessage>("GoTo LvUpFacility",OnMessage);
    }
    private void OnDisable()//监听取消订阅事件
    {
        Doozy.Engine.Message.RemoveListener<Doozy.Engine.GameEventMessage>("GoTo LvUpFacility", OnMessage);
    }
    private void OnMessage(Doozy.Engine.GameEventMessage message)
    {
        UpdateData();
        BaseCom b = message.Source.GetComponent<BaseCom>();
        if (b)
        {
            // A sender whose id has no page, such as a locked facility, shows nothing.
            if (_facilityChildrenDic.ContainsKey(b.ConfigID))
            {
                ShowPageById(b.ConfigID);
            }
        }
        else
        {
            // With no BaseCom on the sender this shows the first page.
            ShowPageById(_facilityIds[0]);
        }
    }
    #endregion

    public void OnShow()
    {

    }

    /// <summary>
    /// Hides the old page only when the index changes, then always shows the target with 0f, where
    /// paging passes 0.4f; id must be a key of _facilityChildrenDic.
    /// </summary>
    public void ShowPageById(int id)
    {
        for (int i = 0; i < _facilityIds.Count; i++)
        {
            if(id== _facilityIds[i])
            {
                if(i!= _Idx)
                {
                    _facilityChildrenDic[_facilityIds[_Idx]].OnHide();
                    _Idx = i;
                }
            }
        }
        _facilityChildrenDic[id].OnShow(id, 0f);
    }

    public void nextPage()
    {
        // With one page or none, paging does nothing.
        if (_facilityIds.Count <= 1)
            return;
        _facilityChildrenDic[_facilityIds[_Idx]].OnHide();
        _Idx++;
        // Wraps forward: with 3 ids, _Idx 2 goes to 3 and then back to 0.
        if (_Idx >= _facilityIds.Count)
        {
            _Idx = 0;
        }
        _facilityChildrenDic[_facilityIds[_Idx]].OnShow(_facilityIds[_Idx], 0.4f);
    }



    public void prePage()
    {
        if (_facilityIds.Count <= 1)
            return;
        _facilityChildrenDic[_facilityIds[_Idx]].OnHide();
        _Idx--;
        // Wraps backward: _Idx 0 goes to -1 and then to Count-1.
        if (_Idx < 0)
        {
            _Idx = _facilityIds.Count-1;
        }
        _facilityChildrenDic[_facilityIds[_Idx]].OnShow(_facilityIds[_Idx], 0.4f);
    }
}
