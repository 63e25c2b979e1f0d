// Stand-in for HonorFore's TransformExtends (HonorFore.App): helpers over a transform's children.
using UnityEngine;

namespace HonorFore.App
{
    public partial class TransformExtends
    {
    }
}
