// Replacement of the HonorCore Erlang empty list (outside framework).
using HonorCore.IO;

namespace HonorCore.Net.Erl
{
    /// <summary>The empty list (NIL_EXT).</summary>
    public partial class ErlNullList : ErlType
    {
        public override string GetValueString()
        {
            return string.Empty;
        }

        internal override void WriteTo(ByteBuffer buffer)
        {
            buffer.writeByte(NilExt);
        }
    }
}
