/*
 * Keeps a circular progress element on a canvas, above a world object. SetProgressData must run
 * before Update, which uses the canvas, the RectTransform and the target to reposition it every
 * frame. OnProgressChanged shows the background only while the fill is nonzero and passes the fill
 * to the Progressor on this object.
 */
using Doozy.Engine.UI;
using UnityEngine;


public class CircleProgress : MonoBehaviour
{
    public RectTransform targetCanvas;

    public RectTransform progress;
	public Transform objectToFollow;

    public GameObject progressBg;
    public GameObject progressTarget;
	public void SetProgressData(Transform targetTransform, RectTransform progressPanel) {
        targetCanvas = progressPanel;
        progress = GetComponent<RectTransform>();
        objectToFollow = targetTransform;
        RepositionProgress();
        progress.gameObject.SetActive(true);
        // The background stays hidden until a nonzero fill arrives.
        progressBg.SetActive(false);
	}

    private Vector2 positionCorrection= new Vector2(0f, 100f);
    public void OnProgressChanged(float progressFill) {
        if (progressFill == 0)
        {
            progressBg.SetActive(false);
        }
        else
        {
            progressBg.SetActive(true);
        }
        GetComponent<Doozy.Engine.Progress.Progressor>().SetProgress(progressFill);
    }
	void Update () {
		RepositionProgress ();
	}
	void RepositionProgress () {

        // This takes the viewport point 2.8 units above the target and maps 0–1 to a canvas offset
        // from its centre: x 0.75 on an 800-wide canvas gives 200.
        Vector3 screenPoint = Camera.main.WorldToViewportPoint(new Vector3(objectToFollow.position.x, objectToFollow.position.y + 2.8f, objectToFollow.position.z));

		//Calculate the position on the Canvas
        Vector2 position = new Vector2((screenPoint.x * targetCanvas.sizeDelta.x) - (targetCanvas.sizeDelta.x * 0.5f), (screenPoint.y * targetCanvas.sizeDelta.y) - (targetCanvas.sizeDelta.y * 0.5f));

		//Position the panel
        progress.anchoredPosition = position;

		// The scale is reset to half every frame.
		transform.GetComponent<RectTransform> ().localScale = Vector3.one * 0.5f;
	}
}
