// Stand-in for HonorFore's BaseDataTypeExtends (HonorFore.Util): copies of collections.

namespace HonorFore.Util
{
    public partial class BaseDataTypeExtends
    {
    }
}
