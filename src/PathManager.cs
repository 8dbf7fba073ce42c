using UnityEngine;

public class PathManager : MonoBehaviour
{
    public static PathManager Instance;

    // Start is called before the first frame update
    void Start()
    {
        // Set in Start, so Instance is still null during other objects' Awake.
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
