// Stand-in for HonorFore's ES_DelayDestroy (HonorFore.Asset): destroys its object delayTime seconds
// after it starts.
using UnityEngine;

namespace HonorFore.Asset
{
    public partial class ES_DelayDestroy : MonoBehaviour
    {
        public float delayTime = 1f;

        private void Start()
        {
            Destroy(gameObject, delayTime);
        }
    }
}
