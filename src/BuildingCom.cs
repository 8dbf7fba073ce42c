/*
 * Shows a building's counters to match its saved child levels and opens the building upgrade
 * screen when it is tapped. Start runs UpdateSelf once and subscribes OnTapped to the input
 * controller, and OnDestroy unsubscribes it. While the building is enabled, a "LvUpBuilding_"
 * message carrying this ConfigID reruns UpdateSelf. That keeps counter timing, price and queue
 * size in step with each upgrade.
 */
using System.Collections.Generic;
using UnityEngine;
using Doozy.Engine;
using PassengerTransportTycoon.Objects;
using PassengerTransportTycoon;
using Core.Utilities;
using Core.Input;

public class BuildingCom : BaseCom
{
	public List<GameObject> CounterList;
	public List<GameObject> HideList;


	public int getID()
	{
		return ConfigID;
	}

	public GameObject GetProgressPrefab()
	{
		return progressPrefab;
	}

	public RectTransform GetGameWorldCanvas()
	{
		return GameWorldCanvas;
	}


	public void OnTapped(PointerActionInfo pointer)
	{
		// Taps that began over UI, or that arrive while the guide is running, are ignored.
		if (pointer.startedOverUI || Global.isGuideRuning(true))
		{
			return;
		}

		RaycastHit[] hitAll;
		hitAll = Physics.RaycastAll(Camera.main.ScreenPointToRay(pointer.currentPosition));

		for (int i = 0; i < hitAll.Length; i++)
		{
			// The first hit with a BaseCom settles the tap, and at guide steps 0 and 8 the first
			// hit of any kind does; the loop breaks whether or not that hit is this building.
			if (hitAll[i].collider.gameObject.GetComponent<BaseCom>() || SingletonBase<GameDataManager>.instance.Domain.guideStepId == 0 || SingletonBase<GameDataManager>.instance.Domain.guideStepId == 8)
			{
				if (hitAll[i].collider.gameObject.GetComponent<BuildingCom>() && hitAll[i].collider.gameObject.GetComponent<BuildingCom>().getID() == this.ConfigID)
				{
					// Building 2 does not open while facility 4 is locked.
					if (this.ConfigID == 2 && SingletonBase<GameDataManager>.instance.IsLockFacilityById(4))
					{
						break;
					}

					print("点击了：：" + this.name);
					GameEventMessage.SendEvent("GoTo LvUpBuilding", this.gameObject);
					break;
				}
				break;
			}
		}
	}

	// Start is called before the first frame update
	void Start()
	{
		UpdateSelf();

		if (Singleton<InputController>.instanceExists)
		{
			Singleton<InputController>.instance.tapped += OnTapped;
		}
	}



	void OnDestroy()
	{
		if (!Singleton<InputController>.instanceExists)
		{
			
			return;
		}
		Singleton<InputController>.instance.tapped -= OnTapped;
	}

	private void OnEnable()
	{
		Message.AddListener<GameEventMessage>("LvUpBuilding_" + ConfigID, OnMessage);
	}

	private void OnDisable()
	{
		Message.RemoveListener<GameEventMessage>("LvUpBuilding_" + ConfigID, OnMessage);
	}
	void OnMessage(GameEventMessage message)
	{
		UpdateSelf();
	}

	void UpdateSelf()
	{
		BuildDomain buildDomain = SingletonBase<GameDataManager>.instance.GetBuildingDomainById(ConfigID);

		for (int i = 0; i < CounterList.Count; i++)
		{
			// Children past the saved level list are hidden and their HideList placeholder is
			// shown; with 2 levels and 3 counters, counters 0 and 1 show and counter 2 hides.
			if (buildDomain.childrenlevels.Count > i)
			{
				int level = buildDomain.childrenlevels[i];
				CounterList[i].SetActive(true);

				var c = CounterList[i].GetComponentInChildren<Counter>();

				// Bill time is 60 divided by the service speed for that child's level.
				c.billTime = 60f / Global.BuildingServiceSpeed(level);

				c.earnMoney = Global.BuildingPrice(ConfigID);
				c.maxNumber = Global.BuildingQueueNum(level);

				c.facilityOrBuildingId = ConfigID;
				c.facilityOrBuildingChildIdx = i;
				c.isFacility = false;


				if (HideList != null && i < HideList.Count && HideList[i] != null)
				{
					HideList[i].SetActive(false);
				}
			}
			else
			{
				CounterList[i].SetActive(false);
				if (HideList != null && i < HideList.Count && HideList[i] != null)
				{
					HideList[i].SetActive(true);
				}
			}
		}
	}

	void Update()
	{

	}

}
