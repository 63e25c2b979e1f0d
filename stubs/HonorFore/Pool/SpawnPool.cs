// Stand-in for HonorFore's SpawnPool (HonorFore.Pool): a pool of reusable instances of prefabs, by
// prefab name: Spawn takes an unused instance (or makes one), Despawn puts it back.
using System.Collections.Generic;
using UnityEngine;

namespace HonorFore.Pool
{
    public partial class SpawnPool : MonoBehaviour
    {
        /// <summary>The instances of one prefab and how many to keep.</summary>
        public partial class PrefabPool
        {
            internal GameObject prefab;
            internal Transform parent;
            internal bool limitInstances;
            internal int limitAmount;
            internal bool limitFIFO;
            internal readonly List<Transform> spawned = new List<Transform>();
            internal readonly List<Transform> despawned = new List<Transform>();
        }

        public string poolName;

        /// <summary>The prefab pools, by prefab name.</summary>
        public readonly Dictionary<string, PrefabPool> prefabPools = new Dictionary<string, PrefabPool>();

        /// <summary>
        /// Pools the prefab under its name, with preloadAmount instances made ahead. With
        /// limitInstances at most limitAmount are out at once (with limitFIFO the oldest is taken
        /// back for a new one). Spawned instances go under parent (the pool when null).
        /// </summary>
        public void GenerateByPrefabPool(GameObject prefab, bool cullDespawned, int cullAbove, int cullDelay, int cullMaxPerPass, bool limitInstances, int preloadAmount, int limitAmount, bool limitFIFO, Transform parent = null)
        {
            if (prefab == null || prefabPools.ContainsKey(prefab.name))
            {
                return;
            }
            PrefabPool pool = new PrefabPool
            {
                prefab = prefab,
                parent = parent,
                limitInstances = limitInstances,
                limitAmount = limitAmount,
                limitFIFO = limitFIFO
            };
            prefabPools.Add(prefab.name, pool);
            for (int i = 0; i < preloadAmount; i++)
            {
                Transform instance = Make(pool);
                instance.gameObject.SetActive(false);
                pool.despawned.Add(instance);
            }
        }

        private Transform Make(PrefabPool pool)
        {
            GameObject go = Instantiate(pool.prefab, transform, false);
            go.name = pool.prefab.name;
            go.AddComponent<PoolGuard>().pool = this;
            return go.transform;
        }

        /// <summary>An instance of the pooled prefab of that name, active; null when it is not pooled or none may be had.</summary>
        public Transform Spawn(string prefabName)
        {
            PrefabPool pool;
            if (!prefabPools.TryGetValue(prefabName, out pool))
            {
                return null;
            }
            pool.despawned.RemoveAll(t => t == null);
            pool.spawned.RemoveAll(t => t == null);
            Transform instance;
            if (pool.despawned.Count > 0)
            {
                instance = pool.despawned[0];
                pool.despawned.RemoveAt(0);
            }
            else if (pool.limitInstances && pool.spawned.Count >= pool.limitAmount)
            {
                if (!pool.limitFIFO || pool.spawned.Count == 0)
                {
                    return null;
                }
                instance = pool.spawned[0];
                pool.spawned.RemoveAt(0);
            }
            else
            {
                instance = Make(pool);
            }
            pool.spawned.Add(instance);
            instance.SetParent(pool.parent != null ? pool.parent : transform, false);
            instance.gameObject.SetActive(true);
            return instance;
        }

        /// <summary>Puts a spawned instance back (inactive, under the pool).</summary>
        public void Despawn(Transform instance)
        {
            if (instance == null)
            {
                return;
            }
            foreach (PrefabPool pool in prefabPools.Values)
            {
                if (pool.spawned.Remove(instance))
                {
                    instance.gameObject.SetActive(false);
                    instance.SetParent(transform, false);
                    pool.despawned.Add(instance);
                    return;
                }
            }
        }

        /// <summary>Destroys every instance and forgets the prefabs.</summary>
        public void Reset()
        {
            foreach (PrefabPool pool in prefabPools.Values)
            {
                foreach (Transform t in pool.spawned)
                {
                    if (t != null)
                    {
                        Destroy(t.gameObject);
                    }
                }
                foreach (Transform t in pool.despawned)
                {
                    if (t != null)
                    {
                        Destroy(t.gameObject);
                    }
                }
            }
            prefabPools.Clear();
        }
    }
}
