// Replacement of the HonorCore byte buffer (outside framework): big-endian reading and writing of values.
using System;
using System.Text;

namespace HonorCore.IO
{
    /// <summary>
    /// A growable byte buffer with a write position (the end of the data) and a read position.
    /// Numbers are big-endian. A text (readUTF/readString) is an unsigned 16-bit byte count
    /// followed by that many UTF-8 bytes.
    /// </summary>
    public partial class ByteBuffer
    {
        private byte[] _data;
        private int _length;
        private int _position;

        public ByteBuffer()
        {
            _data = new byte[64];
        }

        /// <summary>A buffer holding the bytes, read from the start.</summary>
        public ByteBuffer(byte[] bytes)
        {
            _data = bytes == null ? new byte[0] : (byte[])bytes.Clone();
            _length = _data.Length;
        }


        /// <summary>Bytes left to read.</summary>
        internal int Available
        {
            get { return _length - _position; }
        }

        /// <summary>A copy of all bytes held.</summary>
        public byte[] ToArray()
        {
            byte[] result = new byte[_length];
            Array.Copy(_data, result, _length);
            return result;
        }

        #region Write

        private void Ensure(int more)
        {
            if (_length + more <= _data.Length)
            {
                return;
            }
            int size = Math.Max(_data.Length * 2, _length + more);
            byte[] grown = new byte[Math.Max(size, 16)];
            Array.Copy(_data, grown, _length);
            _data = grown;
        }

        internal void writeByte(byte value)
        {
            Ensure(1);
            _data[_length++] = value;
        }

        public void writeShort(short value)
        {
            Ensure(2);
            _data[_length++] = (byte)(value >> 8);
            _data[_length++] = (byte)value;
        }

        internal void writeInt(int value)
        {
            Ensure(4);
            _data[_length++] = (byte)(value >> 24);
            _data[_length++] = (byte)(value >> 16);
            _data[_length++] = (byte)(value >> 8);
            _data[_length++] = (byte)value;
        }

        internal void writeBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                return;
            }
            Ensure(bytes.Length);
            Array.Copy(bytes, 0, _data, _length, bytes.Length);
            _length += bytes.Length;
        }

        /// <summary>Writes a text as a 16-bit byte count and its UTF-8 bytes (read back by readString or readUTF).</summary>
        public void writeString(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            if (bytes.Length > ushort.MaxValue)
            {
                throw new ArgumentException("ByteBuffer: text longer than 65535 bytes");
            }
            writeShort((short)bytes.Length);
            writeBytes(bytes);
        }

        #endregion

        #region Read

        private void Need(int count)
        {
            if (_position + count > _length)
            {
                throw new IndexOutOfRangeException("ByteBuffer: reading past the end (" + _position + "+" + count + " > " + _length + ")");
            }
        }

        internal byte readByte()
        {
            Need(1);
            return _data[_position++];
        }

        public short readShort()
        {
            Need(2);
            short value = (short)((_data[_position] << 8) | _data[_position + 1]);
            _position += 2;
            return value;
        }

        internal int readInt()
        {
            Need(4);
            int value = (_data[_position] << 24) | (_data[_position + 1] << 16) | (_data[_position + 2] << 8) | _data[_position + 3];
            _position += 4;
            return value;
        }

        internal byte[] readBytes(int count)
        {
            Need(count);
            byte[] result = new byte[count];
            Array.Copy(_data, _position, result, 0, count);
            _position += count;
            return result;
        }

        /// <summary>Reads a text written by writeString.</summary>
        public string readUTF()
        {
            int count = (ushort)readShort();
            return Encoding.UTF8.GetString(readBytes(count));
        }

        /// <summary>Reads a text written by writeString.</summary>
        public string readString()
        {
            return readUTF();
        }

        #endregion
    }
}
