using UnityEngine;

public class DottedLine : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

	private void OnDrawGizmos()
	{
		// Also runs in the editor. It sets the shared material, so every user of that material
		// gets the scale. There is one tile per 3 units of width, rounded up, e.g. width 7 gives
		// 3.
		GetComponent<MeshRenderer>().sharedMaterial.mainTextureScale = new Vector2(Mathf.Ceil(transform.lossyScale.x / 3f),transform.lossyScale.z);
	}
}
