using UnityEngine;
using Doozy.Engine.Progress;
using Core.Utilities;
/// <summary>
/// Finishes the loading bar from 90% to 100% at 20% a second, about half a second, then flags
/// loading done and removes itself.
/// </summary>
public class LoadDoneView : MonoBehaviour
{
    public Progressor progressor;

    private float number;
    // Start is called before the first frame update
    void Start()
    {
        number = 90;

        progressor.SetValue(number / 100);
    }

    // Update is called once per frame
    void Update()
    {

        number += Time.deltaTime*20;
        progressor.SetValue(number / 100);
        if (number >= 100)
        {
            Singleton<GameManager>.instance.isLoadDone = true;
            Destroy(this.gameObject);
        }
    }
}
