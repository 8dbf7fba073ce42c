/*
 * A vending machine that pays out money when tapped after a cooldown. It subscribes OnTapped to
 * the input controller once, either in Start or in Update if the controller appears later. _timer
 * counts up each frame. Once it passes Config.Vending_Interval, the GetEffect object shows and a
 * tap on this machine runs GetAward, which resets the timer.
 */
using UnityEngine;
using Core.Utilities;
using Core.Input;
using PassengerTransportTycoon;
public class VendingMachine : MonoBehaviour
{
	public GameObject GetEffect;
	float _timer;

	/// <summary>
	/// Guards against subscribing OnTapped twice.
	/// </summary>
	bool _isInputInit;

	// Start is called before the first frame update
	void Start()
    {
		if (Singleton<InputController>.instanceExists && !_isInputInit)
		{
			Singleton<InputController>.instance.tapped += OnTapped;
			_isInputInit = true;
		}
    }

    // Update is called once per frame
    void Update()
    {
		if (Singleton<InputController>.instanceExists && !_isInputInit)
		{
			Singleton<InputController>.instance.tapped += OnTapped;
			_isInputInit = true;
		}
		_timer += Time.deltaTime;

		if(_timer > Config.Vending_Interval)
		{
			GetEffect.SetActive(true);
		}
		else
		{
			GetEffect.SetActive(false);
		}
	}

	public void OnTapped(PointerActionInfo pointer)
	{
		if (pointer.startedOverUI || _timer < Config.Vending_Interval)
		{
			return;
		}

		print("点击了：：" + this.name);

		RaycastHit[] hitAll;
		hitAll = Physics.RaycastAll(Camera.main.ScreenPointToRay(pointer.currentPosition));

		for (int i = 0; i < hitAll.Length; i++)
		{
			// Only this machine under the ray pays.
			if (hitAll[i].collider.gameObject.GetComponent<VendingMachine>() == this)
			{
				print("点击了：：" + this.name);
				GetAward();
				break;
			}
		}
	}

	void GetAward()
	{
		_timer = 0f;
		// Random.Range with ints excludes the upper bound, so the argument runs from 120 to 179.
		System.Numerics.BigInteger num = Global.GetOfflineMoney(Random.Range(120,180));
		SingletonBase<GameDataManager>.instance.AddMoney(num);

		SingletonBase<GameDataManager>.instance.UpdateTaskValue(2,0, 2, 1);
		EffectsManager.instance.SpawnParticleEffect(GetEffect.transform, ParticleName.MoneyBlast, false, Global.serializeNumber(num));
	}
}
