using UnityEngine;

/// <summary>
/// Empty component; none of its callbacks do anything.
/// </summary>
public class BoxBlank : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

	private void OnDrawGizmosSelected()
	{
	}
}
