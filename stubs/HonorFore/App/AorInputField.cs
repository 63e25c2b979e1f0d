// Stand-in for HonorFore's AorInputField (HonorFore.App): an InputField.
using UnityEngine.UI;

namespace HonorFore.App
{
    public partial class AorInputField : InputField
    {
    }
}
