using UnityEngine;
using TMPro;
using PassengerTransportTycoon.Objects;
using PassengerTransportTycoon;
public class Indicator : MonoBehaviour
{
	public TextMeshPro text;

	public InitialSpawnPoint spawnPoint;
	string _text;
	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
		// Assigns only when the formatted countdown changes, so TextMeshPro is not given a new
		// string every frame.
		_text = Global.TimeFormatNoWord(spawnPoint.getNextSpawnCutDown());
		if (!_text.Equals(text.text))
		{
			text.text = _text;
		}
    }
}
