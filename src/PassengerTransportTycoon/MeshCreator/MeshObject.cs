using System;
using System.Collections.Generic;
using System.Linq;
using Core.Extensions;
using UnityEngine;

namespace PassengerTransportTycoon.MeshCreator
{
    [Serializable]
    public class MeshObject
    {
        /// <summary>
        /// All the triangle of the mesh.
        /// </summary>
        public List<Triangle> triangles;
        /// <summary>
        /// The complete area of the mesh.
        /// </summary>
        public float completeArea;
        
        public MeshObject(List<Triangle> triangles)
        {
            this.triangles = triangles;
            completeArea = this.triangles.Sum(x => x.area);
        }

        /// <summary>
        /// Gets a random point inside the mesh.
        /// </summary>
        public Vector3 RandomPointInMesh()
        {
            // Weighting by area makes points uniform over the whole mesh, not per triangle.
            var triangle = triangles.WeightedSelection(completeArea, t => t.area); //随机面
            var u = UnityEngine.Random.value;//0~1
            var v = UnityEngine.Random.value;//0~1
            // Folding (u, v) back when u + v ≥ 1 keeps w ≥ 0, so the point stays inside the
            // triangle and stays uniform.
            if (u + v >= 1) { //归一化
                u = 1 - u;
                v = 1 - v;
            }
            var w = 1 - u - v;
            return u * triangle.v0 + v * triangle.v1 + w * triangle.v2;
        }
    }
}
