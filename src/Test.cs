/*
 * On each InputController tap, casts a ray from the camera through the tap position and logs the
 * name of every object it hits.
 */
using UnityEngine;
using Core.Input;

public class Test : MonoBehaviour
{
    protected Camera cachedCamera;
    
    void Start()
    {
        InputController.instance.tapped += OnTapped;

        // The camera is looked up by the object name "Main Camera", so a scene without that object
        // fails here with a null reference.
        cachedCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    protected virtual void OnTapped(PointerActionInfo pointer)
    {
        RaycastHit[] hits = Physics.RaycastAll(cachedCamera.ScreenPointToRay(pointer.currentPosition));   //获取所有碰撞信息（哪些对象被射线碰到）
        foreach (var hit in hits)
        {
            Debug.Log(hit.collider.gameObject.name);
        }
    }
}
