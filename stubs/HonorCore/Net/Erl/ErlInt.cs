// Replacement of the HonorCore Erlang integer (outside framework): a 32-bit integer.
using System.Globalization;
using HonorCore.IO;

namespace HonorCore.Net.Erl
{
    /// <summary>A 32-bit integer (INTEGER_EXT).</summary>
    public partial class ErlInt : ErlType
    {
        public readonly int Value;

        public ErlInt(int value)
        {
            Value = value;
        }

        public override string GetValueString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        internal override void WriteTo(ByteBuffer buffer)
        {
            buffer.writeByte(IntegerExt);
            buffer.writeInt(Value);
        }
    }
}
