using UnityEngine;
using Doozy.Engine;
using Core.Input;
using Core.Utilities;
using PassengerTransportTycoon;

public class OfficeCom : BaseCom
{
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


	/// <summary>
	/// The office that is the first BaseCom under the tap opens the facility screen. The event
	/// carries this object.
	/// </summary>
	public void OnTapped(PointerActionInfo pointer)
	{
		if (pointer.startedOverUI || Global.isGuideRuning(true))
		{
			return;
		}

		RaycastHit[] hitAll;
		hitAll = Physics.RaycastAll(Camera.main.ScreenPointToRay(pointer.currentPosition));

		for (int i = 0; i < hitAll.Length; i++)
		{
			if (hitAll[i].collider.gameObject.GetComponent<BaseCom>())
			{
				if (hitAll[i].collider.gameObject.GetComponent<OfficeCom>() == this)
				{
					print("点击了：：" + this.name);
					GameEventMessage.SendEvent("GoTo Facility", this.gameObject);
				}
				break;
			}
		}
	}

	// Start is called before the first frame update
	void Start()
	{
		if (Singleton<InputController>.instanceExists)
		{
			Singleton<InputController>.instance.tapped += OnTapped;
		}
	}

	/// <summary>
	/// Unsubscribes so the input controller stops calling into a destroyed object.
	/// </summary>
	void OnDestroy()
	{
		if (!Singleton<InputController>.instanceExists)
		{
			return;
		}
		Singleton<InputController>.instance.tapped -= OnTapped;
	}

	// Update is called once per frame
	void Update()
    {
        
    }
}
