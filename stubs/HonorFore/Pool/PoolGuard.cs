// Stand-in for HonorFore's PoolGuard (HonorFore.Pool): on each pooled instance; it can put the
// instance back into its pool.
using UnityEngine;

namespace HonorFore.Pool
{
    public partial class PoolGuard : MonoBehaviour
    {
        internal SpawnPool pool;

        public void Despawn()
        {
            if (pool != null)
            {
                pool.Despawn(transform);
            }
        }
    }
}
