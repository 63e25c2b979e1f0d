// Stand-in for HonorFore's ES_DelayDestroy (HonorFore.Asset): destroys its object a while after it starts.
using UnityEngine;

namespace HonorFore.Asset
{
    public partial class ES_DelayDestroy : MonoBehaviour
    {
    }
}
