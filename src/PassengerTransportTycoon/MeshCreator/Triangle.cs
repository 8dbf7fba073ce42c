using System;
using UnityEngine;

namespace PassengerTransportTycoon.MeshCreator
{
    [Serializable]
    public class Triangle
    {
        /// <summary>
        /// The first vertice.
        /// </summary>
        public Vector3 v0;
        /// <summary>
        /// The second vertice.
        /// </summary>
        public Vector3 v1;
        /// <summary>
        /// The third vertice.
        /// </summary>
        public Vector3 v2;
        /// <summary>
        /// The triangle area.
        /// </summary>
        public float area;
        
        public Triangle(Vector3 v0, Vector3 v1, Vector3 v2)
        {
            this.v0 = v0;
            this.v1 = v1;
            this.v2 = v2;

            // Heron's formula. Sides 3, 4, 5 give s = 6 and area sqrt(6·3·2·1) = 6. A degenerate
            // triangle gives 0.
            var a = Vector3.Distance(v0, v1);
            var b = Vector3.Distance(v1, v2);
            var c = Vector3.Distance(v2, v0);
            var s = (a + b + c) / 2;
            area = Mathf.Sqrt(s * (s - a) * (s - b) * (s - c));
        }
    }
}
