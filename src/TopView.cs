/*
 * Shows the money and diamond totals. Start writes the current values, and Update rewrites a text
 * whenever the saved value differs from the Start snapshot, interpolating with Time.time as the
 * factor.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Utilities;
using PassengerTransportTycoon;
public class TopView : MonoBehaviour
{
	public Text moneyText;
	public Text diamondText;
	System.Numerics.BigInteger _showMoney;
	int _showDiamond;

	// Start is called before the first frame update
	void Start()
    {
        _showMoney = SingletonBase<GameDataManager>.instance.GetMoney();
		_showDiamond = SingletonBase<GameDataManager>.instance.GetDiamond();
		moneyText.text = Global.serializeNumber(_showMoney);
        diamondText.text = _showDiamond.ToString();
    }

    // Update is called once per frame
    void Update()
    {
		if (_showMoney != SingletonBase<GameDataManager>.instance.GetMoney())
		{
			
			moneyText.text = Global.serializeNumber(Global.Lerp(_showMoney, SingletonBase<GameDataManager>.instance.GetMoney(), Time.time));
		}

		if (_showDiamond != SingletonBase<GameDataManager>.instance.GetDiamond())
		{
			// Mathf.Lerp clamps its factor to 0..1, so once Time.time passes 1 this shows the full
			// current diamond count.
			diamondText.text = Mathf.FloorToInt(Mathf.Lerp(_showDiamond, SingletonBase<GameDataManager>.instance.GetDiamond(), Time.time)) + "";
		}
        
	}
}
