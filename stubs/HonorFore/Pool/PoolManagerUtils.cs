// Stand-in for HonorFore's PoolManagerUtils (HonorFore.Pool): makes prefab pools in spawn pools.
using UnityEngine;

namespace HonorFore.Pool
{
    public static partial class PoolManagerUtils
    {
        /// <summary>Pools the prefab in the spawn pool (see SpawnPool.GenerateByPrefabPool).</summary>
        public static void GenerateByPrefabPool(SpawnPool pool, GameObject prefab, bool cullDespawned, int cullAbove, int cullDelay, int cullMaxPerPass, bool limitInstances, int preloadAmount, int limitAmount, bool limitFIFO, Transform parent = null)
        {
            pool.GenerateByPrefabPool(prefab, cullDespawned, cullAbove, cullDelay, cullMaxPerPass, limitInstances, preloadAmount, limitAmount, limitFIFO, parent);
        }
    }
}
