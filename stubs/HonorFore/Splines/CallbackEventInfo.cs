// Stand-in for HonorFore's CallbackEventInfo (HonorFore.Splines): what a spline walk reports to its callback.
using UnityEngine;

namespace HonorFore.Splines
{
    public partial class CallbackEventInfo
    {
    }
}
