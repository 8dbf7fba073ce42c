/*
 * Each frame after Update, copies Time.time into the global shader float unityTime.
 */
using UnityEngine;

public class TCP2_ShaderUpdateUnityTime : MonoBehaviour
{
    void LateUpdate()
    {
        Shader.SetGlobalFloat("unityTime", Time.time);
    }
}
