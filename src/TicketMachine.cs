/*
 * Shows one skin model for a ticket machine, chosen by dividing its saved building level by
 * Config.Building_Skin_Total. Start collects the children of "models" named 0 up to that total
 * minus one, hides them and shows the chosen one. Update swaps models when the derived index
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Utilities;
using PassengerTransportTycoon;
public class TicketMachine : MonoBehaviour
{
	public int ParentId;
	public int Index;

	int _modelIdx;

	Dictionary<int, Transform> _modelDic;
	// Start is called before the first frame update
	void Start()
    {
		// Integer division: if the total were 5, level 7 would give index 1.
		_modelIdx = SingletonBase<GameDataManager>.instance.GetBuildingLvById(ParentId,Index)/Config.Building_Skin_Total;
		_modelDic = new Dictionary<int, Transform>();
		for (int i = 0; i < Config.Building_Skin_Total; i++)
		{
			Transform t = transform.Find("models").Find(i + "");

			if(t!=null&& !_modelDic.ContainsKey(i))
			{
				_modelDic.Add(i, t);
				t.gameObject.SetActive(false);
			}
			else if (_modelDic.ContainsKey(i))
			{
				_modelDic[i] = t;
			}
		}
		// An index equal to the total is clamped to the last model.
		if (_modelIdx == Config.Building_Skin_Total)
		{
			_modelIdx = Config.Building_Skin_Total - 1;
		}
		_modelDic[_modelIdx].gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
		// No swap happens once the last model is showing.
		if (_modelIdx != SingletonBase<GameDataManager>.instance.GetBuildingLvById(ParentId, Index)/Config.Building_Skin_Total && _modelIdx < Config.Building_Skin_Total-1)
		{
			_modelDic[_modelIdx].gameObject.SetActive(false);
			_modelIdx = SingletonBase<GameDataManager>.instance.GetBuildingLvById(ParentId, Index) / Config.Building_Skin_Total;
			_modelDic[_modelIdx].gameObject.SetActive(true);
		}
	}
}
