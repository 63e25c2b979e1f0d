// Stand-in for HonorFore's PoolManager (HonorFore.Pool): the spawn pools by name.
using System.Collections.Generic;
using UnityEngine;

namespace HonorFore.Pool
{
    public static partial class PoolManager
    {
        /// <summary>The pools, by name.</summary>
        public partial class SpawnPoolsDict
        {
            private readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

            /// <summary>A new pool of that name (an object of its own, which holds the unused instances).</summary>
            public SpawnPool Create(string poolName)
            {
                SpawnPool pool = new GameObject(poolName).AddComponent<SpawnPool>();
                pool.poolName = poolName;
                _pools[poolName] = pool;
                return pool;
            }
        }

        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }
}
