/*
 * Keeps a facility's map objects in step with its saved lock state and level, and opens its screen
 * when tapped. Start runs UpdateSelf and subscribes OnTapped, and while the facility is enabled a
 * "LvUpFacility_" message carrying this ConfigID reruns UpdateSelf. An unlock found by UpdateSelf
 * is not shown at once. It sets _isWillUnlock, and Update later calls unLock, which shows the
 * built objects and sets _isBuilded. Taps are answered only once _isBuilded is true, and facility
 * 0 differs throughout: its hide objects and level list follow level_1, and its tap opens the park
 * screen.
 */
using System.Collections.Generic;
using UnityEngine;
using Doozy.Engine;
using Core.Input;
using Core.Utilities;
using PassengerTransportTycoon.Objects;
using PassengerTransportTycoon;
public class FacilityCom : BaseCom
{
	public List<GameObject> LvUpList;
	public List<GameObject> LvModels;
	public List<GameObject> CounterList;

	public List<GameObject> BuildShowObjects;
	public List<GameObject> BuildHideObjects;

	/// <summary>
	/// True once the built look has been shown; it gates taps and the direct refresh of built
	/// objects in UpdateSelf.
	/// </summary>
	private bool _isBuilded;

	/// <summary>
	/// Set when the facility is unlocked but not yet shown as built; Update consumes it.
	/// </summary>
	private bool _isWillUnlock;
	/// <summary>
	/// Seconds counted while an unlock is pending.
	/// </summary>
	private float _timer;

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
		if (pointer.startedOverUI || Global.isGuideRuning(true))
		{
			return;
		}

		RaycastHit[] hitAll;
		hitAll = Physics.RaycastAll(Camera.main.ScreenPointToRay(pointer.currentPosition));

		GameObject hitObject = null;
		// A VIP car or vending machine hit cancels the tap only if it comes before the first
		// BaseCom in the hit array; that first BaseCom becomes the candidate.
		for (int i = 0; i < hitAll.Length; i++)
		{
			if(hitAll[i].transform.name.StartsWith("Car_vip"))
			{
				return;
			}
			if(hitAll[i].transform.GetComponent<VendingMachine>())
			{
				return;
			}
			if (hitAll[i].collider.gameObject.GetComponent<BaseCom>())
			{
				hitObject = hitAll[i].collider.gameObject;
				break;
			}
		}

		if (hitObject)
		{
			// Only this facility reacts, and only after it is built.
			if (hitObject.GetComponent<FacilityCom>() && hitObject.GetComponent<FacilityCom>().getID() == this.ConfigID && _isBuilded)
			{
				print("点击了：：" + hitObject.name);
				if(ConfigID == 0)
				{
					GameEventMessage.SendEvent("GoTo Park", this.gameObject);
				}
				else
				{
					GameEventMessage.SendEvent("GoTo LvUpFacility", this.gameObject);
				}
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
		Message.AddListener<GameEventMessage>("LvUpFacility_" + ConfigID, OnMessage);
	}

	private void OnDisable()
	{
		Message.RemoveListener<GameEventMessage>("LvUpFacility_" + ConfigID, OnMessage);
	}
	void OnMessage(GameEventMessage message)
	{
		UpdateSelf();
	}

	void unLock()
	{
		FacilityDomain facilityDomain = SingletonBase<GameDataManager>.instance.GetFacilityById(ConfigID);
		//显示
		if (BuildShowObjects != null && BuildShowObjects.Count > 0)
		{
			for (int i = 0; i < BuildShowObjects.Count; i++)
			{
				BuildShowObjects[i].SetActive(true);
			}
		}
		//隐藏
		if (ConfigID != 0)
		{
			if (BuildHideObjects != null && BuildHideObjects.Count > 0)
			{
				for (int i = 0; i < BuildHideObjects.Count; i++)
				{
					BuildHideObjects[i].SetActive(false);
				}
			}
		}
		else
		{
			if (BuildHideObjects != null && BuildHideObjects.Count > 0)
			{
				// For facility 0, index 0 is left as it is, and index i hides once level_1 reaches
				// i + 1; level_1 2 hides index 1 and shows index 2.
				for (int i = 1; i < BuildHideObjects.Count; i++)
				{
					if (facilityDomain.level_1 >= i + 1)
					{
						BuildHideObjects[i].SetActive(false);
					}
					else
					{
						BuildHideObjects[i].SetActive(true);
					}
				}
			}
		}
		
		_isBuilded = true;
	}

	void UpdateSelf()
	{
		FacilityDomain facilityDomain = SingletonBase<GameDataManager>.instance.GetFacilityById(ConfigID);

		// If the facility is unlocked and built, the built look is refreshed directly, and if it
		// is unlocked but not built, the change is deferred to Update. If it is locked, the
		// unbuilt look is shown and _isBuilded is cleared, so a later unlock is again deferred to
		// Update.
		if (!facilityDomain.isLock)
		{
			if(_isBuilded)
			{
				//显示
				if (BuildShowObjects != null && BuildShowObjects.Count > 0)
				{
					for (int i = 0; i < BuildShowObjects.Count; i++)
					{
						BuildShowObjects[i].SetActive(true);
					}
				}
				//隐藏
				if (ConfigID!=0)
				{
					if (BuildHideObjects != null && BuildHideObjects.Count > 0)
					{
						for (int i = 0; i < BuildHideObjects.Count; i++)
						{
							BuildHideObjects[i].SetActive(false);
						}
					}
				}
				else
				{
					if (BuildHideObjects != null && BuildHideObjects.Count > 0)
					{
						for (int i = 1; i < BuildHideObjects.Count; i++)
						{
							if (facilityDomain.level_1 >= i + 1)
							{
								BuildHideObjects[i].SetActive(false);
							}
							else
							{
								BuildHideObjects[i].SetActive(true);
							}
						}
					}
				}
			}
			else
			{
				_isWillUnlock = true;
			}
			
			
		}
		else
		{
			//显示
			if (BuildShowObjects != null && BuildShowObjects.Count > 0)
			{
				for (int i = 0; i < BuildShowObjects.Count; i++)
				{
					BuildShowObjects[i].SetActive(false);
				}
			}
			//隐藏
			if (BuildHideObjects != null && BuildHideObjects.Count > 0)
			{
				for (int i = 0; i < BuildHideObjects.Count; i++)
				{
					BuildHideObjects[i].SetActive(true);
				}
			}
			_isBuilded = false;
		}

		FacilityChild facilityChild = SingletonBase<GameDataManager>.instance.GetFacilityCurrentChildIdById(ConfigID);
		//显示子物体
		if (LvUpList != null && LvUpList.Count > 0)
		{
			if (ConfigID != 0)
			{
				for (int i = 0; i < LvUpList.Count; i++)
				{
					// Other facilities show three LvUpList entries per child step: child id 1
					// shows indices 0 to 5.
					if ((facilityChild.id + 1) * 3 > i)
					{
						LvUpList[i].SetActive(true);
					}
					else
					{
						LvUpList[i].SetActive(false);
					}
				}
			}
			else
			{
				for (int i = 0; i < LvUpList.Count; i++)
				{
					// Facility 0 shows entry i once level_1 reaches i + 1.
					if (facilityDomain.level_1 >= i + 1)
					{
						LvUpList[i].SetActive(true);
					}
					else
					{
						LvUpList[i].SetActive(false);
					}
				}
			}

			

		}

		//更新柜台
		if (ConfigID == 3)
		{
			// Facility 3 shows only as many counters as its seat count; seat 2 shows counters 0
			// and 1.
			int seat = Global.FacilitySeat(ConfigID);

			if (CounterList != null && CounterList.Count > 0)
			{
				for (int i = 0; i < CounterList.Count; i++)
				{
					if (seat - 1 >= i)
					{
						CounterList[i].SetActive(true);
						var c = CounterList[i].GetComponentInChildren<Counter>();

						c.billTime = Global.FacilityInterval(ConfigID);
						c.earnMoney = Global.FacilityPrice(ConfigID);
						c.maxNumber = Global.FacilityQueueNum(ConfigID);

						c.facilityOrBuildingId = ConfigID;
						c.facilityOrBuildingChildIdx = i;
						c.isFacility = true;
					}
					else
					{
						CounterList[i].SetActive(false);
					}
				}
			}
		}
		else
		{
			if (CounterList != null && CounterList.Count > 0)
			{
				// Other facilities leave counter visibility as it is and only refresh counter
				// values.
				for (int i = 0; i < CounterList.Count; i++)
				{
					var c = CounterList[i].GetComponentInChildren<Counter>();
					// For the listed ids the Counter keeps its own bill time; other ids take the
					// facility interval.
					if (ConfigID != 0 && ConfigID != 1 && ConfigID != 4 && ConfigID != 6 && ConfigID != 8 && ConfigID != 11 && ConfigID != 13)
					{
						c.billTime = Global.FacilityInterval(ConfigID);
					}

					c.earnMoney = Global.FacilityPrice(ConfigID);
					c.maxNumber = Global.FacilityQueueNum(ConfigID);

					c.facilityOrBuildingId = ConfigID;
					c.facilityOrBuildingChildIdx = i;
					c.isFacility = true;
				}
			}
		}

		

		//更新模型
		if (LvModels != null && LvModels.Count > 0)
		{
			// All models are hidden, then the one at the child id is shown; an out-of-range or
			// null entry falls back to the last model.
			for (int i = 0; i < LvModels.Count; i++)
			{
				if (LvModels[i] != null)
				{
					LvModels[i].SetActive(false);
				}
			}
			if (facilityChild.id >= 0 && facilityChild.id < LvModels.Count && LvModels[facilityChild.id] != null)
			{
				LvModels[facilityChild.id].SetActive(true);
			}
			else
			{
				LvModels[LvModels.Count - 1].SetActive(true);
			}

		}

	}

	void Update()
	{
		if (_isWillUnlock)
		{
			_timer += Time.deltaTime;
			// Waits over half a second and until the guide camera has stopped. _timer is never
			// reset, so a later unlock skips the wait.
			if (_timer > 0.5f && Singleton<GuideManager>.instance.cameraState == CameraState.Stop)
			{
				_isWillUnlock = false;
				unLock();
			}
		}
	}
}
