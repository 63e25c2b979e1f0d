// Stand-in for HonorFore's AorIO (HonorFore.Utils): reads files.

namespace HonorFore.Utils
{
    public partial class AorIO
    {
    }
}
