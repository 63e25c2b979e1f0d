// Replacement of the HonorCore Erlang atom (outside framework).
using System;
using System.Text;
using HonorCore.IO;

namespace HonorCore.Net.Erl
{
    /// <summary>An atom (written as SMALL_ATOM_UTF8_EXT, or ATOM_UTF8_EXT when longer than 255 bytes).</summary>
    public partial class ErlAtom : ErlType
    {
        public readonly string Value;

        public ErlAtom(string value)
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
            if (bytes.Length <= 255)
            {
                buffer.writeByte(SmallAtomUtf8Ext);
                buffer.writeByte((byte)bytes.Length);
            }
            else if (bytes.Length <= ushort.MaxValue)
            {
                buffer.writeByte(AtomUtf8Ext);
                buffer.writeShort((short)bytes.Length);
            }
            else
            {
                throw new ArgumentException("Erlang term: atom longer than 65535 bytes");
            }
            buffer.writeBytes(bytes);
        }
    }
}
