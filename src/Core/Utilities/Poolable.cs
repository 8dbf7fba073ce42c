using System.Collections.Generic;
using UnityEngine;

namespace Core.Utilities
{
    /// <summary>
    /// Marks a prefab's copies as reusable: TryPool parks a copy inactive in its prefab's pool, TryGetPoolable hands it out again.
    /// </summary>
    public class Poolable : MonoBehaviour
    {
        static Dictionary<GameObject, List<Poolable>> _pools = new Dictionary<GameObject, List<Poolable>>();

        /// <summary>
        /// The prefab this copy was made from; null for objects not made by TryGetPoolable.
        /// </summary>
        public GameObject prefab;

        public static T TryGetPoolable<T>(GameObject prefab) where T : Component
        {
            List<Poolable> pool;
            if (_pools.TryGetValue(prefab, out pool))
            {
                while (pool.Count > 0)
                {
                    Poolable pooled = pool[pool.Count - 1];
                    pool.RemoveAt(pool.Count - 1);
                    // Copies destroyed while parked (e.g. with their scene) are skipped.
                    if (pooled != null)
                    {
                        pooled.gameObject.SetActive(true);
                        return pooled.GetComponent<T>();
                    }
                }
            }
            GameObject go = Instantiate(prefab);
            Poolable poolable = go.GetComponent<Poolable>();
            if (poolable != null)
            {
                poolable.prefab = prefab;
            }
            return go.GetComponent<T>();
        }

        public static void TryPool(GameObject go)
        {
            Poolable poolable = go.GetComponent<Poolable>();
            if (poolable == null || poolable.prefab == null)
            {
                Destroy(go);
                return;
            }
            go.SetActive(false);
            List<Poolable> pool;
            if (!_pools.TryGetValue(poolable.prefab, out pool))
            {
                pool = _pools[poolable.prefab] = new List<Poolable>();
            }
            pool.Add(poolable);
        }
    }
}
