// Stand-in for HonorFore's OtherUtils (HonorFore.Utils): saves what a camera shows.
using UnityEngine;

namespace HonorFore.Utils
{
    public partial class OtherUtils
    {
    }
}
