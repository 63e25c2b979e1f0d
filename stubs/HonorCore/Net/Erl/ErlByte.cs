// Replacement of the HonorCore Erlang small integer (outside framework): 0..255.
using System.Globalization;
using HonorCore.IO;

namespace HonorCore.Net.Erl
{
    /// <summary>An integer 0..255 (SMALL_INTEGER_EXT).</summary>
    public partial class ErlByte : ErlType
    {
        public readonly byte Value;

        public ErlByte(byte value)
        {
            Value = value;
        }

        public override string GetValueString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        internal override void WriteTo(ByteBuffer buffer)
        {
            buffer.writeByte(SmallIntegerExt);
            buffer.writeByte(Value);
        }
    }
}
