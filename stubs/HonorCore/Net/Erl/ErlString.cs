// Replacement of the HonorCore Erlang string (outside framework): text as a list of bytes.
using System.Text;
using HonorCore.IO;

namespace HonorCore.Net.Erl
{
    /// <summary>
    /// A text, carried as its UTF-8 bytes in STRING_EXT (a list of bytes; the empty text too, so
    /// it reads back as ErlString); a text over 65535 bytes goes as a LIST_EXT of the bytes.
    /// </summary>
    public partial class ErlString : ErlType
    {
        public readonly string Value;

        public ErlString(string value)
        {
            Value = value ?? string.Empty;
        }

        public override string GetValueString()
        {
            return Value;
        }

        internal override void WriteTo(ByteBuffer buffer)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(Value);
            if (bytes.Length <= ushort.MaxValue)
            {
                buffer.writeByte(StringExt);
                buffer.writeShort((short)bytes.Length);
                buffer.writeBytes(bytes);
                return;
            }
            buffer.writeByte(ListExt);
            buffer.writeInt(bytes.Length);
            for (int i = 0; i < bytes.Length; i++)
            {
                buffer.writeByte(SmallIntegerExt);
                buffer.writeByte(bytes[i]);
            }
            buffer.writeByte(NilExt);
        }
    }
}
