using System.Collections.Generic;
using UnityEngine;

namespace PassengerTransportTycoon.MeshCreator
{
    /// <summary>
    /// The area a Node's agents aim at: local vertices, three to a triangle.
    /// </summary>
    public class AreaMeshCreator : MonoBehaviour
    {
        public List<Vector3> vertices = new List<Vector3>();

        private MeshObject _meshObject;

        /// <summary>
        /// A uniformly random world point inside the triangles. The mesh is built on first use.
        /// </summary>
        public Vector3 GetRandomPointInside()
        {
            if (_meshObject == null)
            {
                var triangles = new List<Triangle>();
                for (var i = 0; i + 2 < vertices.Count; i += 3)
                {
                    triangles.Add(new Triangle(vertices[i], vertices[i + 1], vertices[i + 2]));
                }
                _meshObject = new MeshObject(triangles);
            }

            return transform.TransformPoint(_meshObject.RandomPointInMesh());
        }
    }
}
