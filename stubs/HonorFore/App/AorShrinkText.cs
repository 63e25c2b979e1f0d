// Stand-in for HonorFore's AorShrinkText (HonorFore.App): a Text that shrinks to fit and may be crossed out.
using UnityEngine.UI;

namespace HonorFore.App
{
    public partial class AorShrinkText : Text
    {
    }
}
