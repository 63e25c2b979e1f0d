// Replacement of the HonorCore Erlang binary (outside framework): raw bytes.
using System.Text;
using HonorCore.IO;

namespace HonorCore.Net.Erl
{
    /// <summary>Raw bytes (BINARY_EXT). Value is a buffer over them, read from the start.</summary>
    public partial class ErlByteArray : ErlType
    {
        private readonly byte[] _bytes;

        public ErlByteArray(byte[] bytes)
        {
            _bytes = bytes == null ? new byte[0] : (byte[])bytes.Clone();
        }

        /// <summary>The bytes held by the buffer.</summary>
        public ErlByteArray(ByteBuffer buffer)
        {
            _bytes = buffer == null ? new byte[0] : buffer.ToArray();
        }

        /// <summary>A new buffer over the bytes, read from the start.</summary>
        public ByteBuffer Value
        {
            get { return new ByteBuffer(_bytes); }
        }

        /// <summary>The bytes read as UTF-8 text.</summary>
        public override string GetValueString()
        {
            return Encoding.UTF8.GetString(_bytes);
        }

        internal override void WriteTo(ByteBuffer buffer)
        {
            buffer.writeByte(BinaryExt);
            buffer.writeInt(_bytes.Length);
            buffer.writeBytes(_bytes);
        }
    }
}
