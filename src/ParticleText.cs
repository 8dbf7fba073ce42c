/*
 * Floating "+amount" label that tracks a world object on a UI canvas. SetTextData sets the text
 * and target and places the label at once. Each frame, RepositionText projects a point 2.8 units
 * above the target into canvas space, drifts the label upward and fades its text and outline. The
 * label destroys itself once the target is gone.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Text))]
public class ParticleText : MonoBehaviour {

    private Text text;
    public RectTransform targetCanvas;
    public Transform objectToFollow;
    private Vector2 positionCorrection = new Vector2(0, 100);
    private Vector2 Offset = new Vector2(0,0);

    public void SetTextData(string text, Transform targetTransform,RectTransform progressPanel)
    {
        this.GetComponent<Text>().text = "+" + text;
        targetCanvas = progressPanel;
        objectToFollow = targetTransform;
        RepositionText();
    }

    // Update is called once per frame
    void Update()
    {
        RepositionText();
    }

    private void RepositionText()
    {
        // Lerp by deltaTime moves Offset a small share of the remaining gap toward (0,80) each
        // frame, so the rise slows as it nears 80.
        Offset = Vector2.Lerp(Offset, new Vector2(0, 80), Time.deltaTime);
        if (objectToFollow)
        {
            Vector2 ViewportPosition = Camera.main.WorldToViewportPoint(new Vector3(objectToFollow.position.x + 0f,
                objectToFollow.position.y + 2.8f,
                objectToFollow.position.z));

            // Maps viewport 0..1 to coordinates about the canvas centre: on a 1080-wide canvas, x
            // 0.5 gives 0 and x 1 gives 540.
            Vector2 WorldObject_ScreenPosition = new Vector2(
            ((ViewportPosition.x * targetCanvas.sizeDelta.x) - (targetCanvas.sizeDelta.x * 0.5f)),
            ((ViewportPosition.y * targetCanvas.sizeDelta.y) - (targetCanvas.sizeDelta.y * 0.5f)));

            //now you can set the position of the ui element
            GetComponent<RectTransform>().anchoredPosition = WorldObject_ScreenPosition + Offset;
            // Alpha moves toward 0 without reaching it exactly; the outline fades twice as fast.
            GetComponent<Text>().color = Color.Lerp(GetComponent<Text>().color,
                new Color(GetComponent<Text>().color.r, GetComponent<Text>().color.g, GetComponent<Text>().color.b, 0), Time.deltaTime);
            GetComponent<Outline>().effectColor = Color.Lerp(GetComponent<Outline>().effectColor,
                new Color(GetComponent<Outline>().effectColor.r, GetComponent<Outline>().effectColor.g, GetComponent<Outline>().effectColor.b, 0), Time.deltaTime*2);
        }
        else
        {
            // Runs when objectToFollow is null or destroyed, so the label never outlives its
            // target.
            Destroy(this.gameObject);
        }
    }
}
