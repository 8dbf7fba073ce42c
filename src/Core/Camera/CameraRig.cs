using UnityEngine;

namespace Core.Camera
{
    /// <summary>
    /// The camera's pivot; turning it points the camera.
    /// </summary>
    public class CameraRig : MonoBehaviour
    {
        /// <summary>
        /// Turns the rig part of the way toward facing worldPoint: each call closes speed * deltaTime of the remaining
        /// angle, so called every frame it comes within 1 degree of a 90 degree turn in about 2.3 / speed seconds.
        /// </summary>
        public void SmoothTo(Vector3 worldPoint, float speed)
        {
            Quaternion target = Quaternion.LookRotation(worldPoint - transform.position);
            transform.rotation = Quaternion.Slerp(transform.rotation, target, speed * Time.deltaTime);
        }
    }
}
