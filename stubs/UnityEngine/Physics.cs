// Stand-in for the Unity engine: Bounds, Ray, Collider, Physics raycasts, Camera projection and Screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool IntersectRay(Ray ray, out float distance)
        {
            float near = 0, far = float.PositiveInfinity;
            Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float l = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, h = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
                if (Math.Abs(di) < 1e-12f)
                {
                    if (oi < l || oi > h) { distance = 0; return false; }
                    continue;
                }
                float t1 = (l - oi) / di, t2 = (h - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                near = Math.Max(near, t1);
                far = Math.Min(far, t2);
            }
            distance = near;
            return near <= far;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform => collider?.transform;
    }

    /// <summary>A box collider: local center and size; world bounds follow the transform.</summary>
    public class Collider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public bool enabled = true;
        public Bounds bounds
        {
            get
            {
                var rot = transform.rotation;
                var h = Vector3.Scale(size, transform.lossyScale) * 0.5f;
                Vector3 a = rot * new Vector3(h.x, 0, 0), b = rot * new Vector3(0, h.y, 0), c = rot * new Vector3(0, 0, h.z);
                var e = new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
                return new Bounds(transform.TransformPoint(center), e * 2);
            }
        }
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Engine.colliders.ToArray())
                if (c && c.enabled && c.gameObject.activeInHierarchy && c.bounds.IntersectRay(ray, out float d) && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = d });
            // Hits are sorted nearest first in this stub, while Unity's RaycastAll returns them in
            // no set order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable sizes here; in Unity these are read-only and report the real screen.
        /// </summary>
        public static int width = 1080, height = 1920;
    }

    /// <summary>A plain perspective camera looking along its transform's forward axis.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in Engine.cameras)
                {
                    if (!c.isActiveAndEnabled) continue;
                    // Unity's Camera.main takes only a camera tagged MainCamera and gives null
                    // when there is none; here a matching name also counts, and the first active
                    // camera is the fallback.
                    if (c.tag == "MainCamera" || c.name == "Main Camera" || c.name == "MainCamera") return c;
                    first ??= c;
                }
                return first;
            }
        }

        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var d = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(0.5f + d.x / (d.z * TanHalf * aspect) * 0.5f, 0.5f + d.y / (d.z * TanHalf) * 0.5f, d.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float vx = s.x / Screen.width - 0.5f, vy = s.y / Screen.height - 0.5f;
            var d = new Vector3(vx * 2 * TanHalf * aspect * s.z, vy * 2 * TanHalf * s.z, s.z);
            return transform.position + transform.rotation * d;
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            var o = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
            return new Ray(o, o - transform.position);
        }
    }
}
