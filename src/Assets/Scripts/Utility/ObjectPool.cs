using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utility
{
    /// <summary>
    /// Hands out clones of its prefabs by name and keeps returned ones, inactive, for reuse.
    /// </summary>
    public class ObjectPool : MonoBehaviour
    {
        public static ObjectPool instance;

        [SerializeField]
        private GameObject[] objectPrefabs;

        private Dictionary<string, List<GameObject>> pooledObjects = new Dictionary<string, List<GameObject>>();

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Returns an active object: the last one pooled of that type, else a new clone unless
        /// onlyPooled, else null.
        /// </summary>
        public GameObject GetObjectForType(string objectType, bool onlyPooled)
        {
            List<GameObject> pooled;
            if (pooledObjects.TryGetValue(objectType, out pooled) && pooled.Count > 0)
            {
                GameObject g = pooled[pooled.Count - 1];
                pooled.RemoveAt(pooled.Count - 1);
                g.transform.parent = null;
                g.SetActive(true);
                return g;
            }
            if (onlyPooled)
            {
                return null;
            }
            return Instantiate(Array.Find(objectPrefabs, p => p.name == objectType));
        }

        public void PoolObject(GameObject obj)
        {
            obj.SetActive(false);
            // Kept under the pool, so it outlives the scene it was used in.
            obj.transform.parent = transform;
            if (!pooledObjects.ContainsKey(obj.name))
            {
                pooledObjects[obj.name] = new List<GameObject>();
            }
            pooledObjects[obj.name].Add(obj);
        }
    }
}
