// Replacement of the HonorCore byte array helpers (outside framework): big-endian numbers at a position.
namespace HonorCore.IO
{
    /// <summary>Reads and writes big-endian numbers in a byte array at a given position.</summary>
    public static partial class ByteUtil
    {
        public static int ReadInt(byte[] data, int pos)
        {
            return (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
        }

        public static int ReadUnsignedShort(byte[] data, int pos)
        {
            return (data[pos] << 8) | data[pos + 1];
        }

        public static void WriteInt(int value, byte[] data, int pos)
        {
            data[pos] = (byte)(value >> 24);
            data[pos + 1] = (byte)(value >> 16);
            data[pos + 2] = (byte)(value >> 8);
            data[pos + 3] = (byte)value;
        }

        public static void WriteShort(short value, byte[] data, int pos)
        {
            data[pos] = (byte)(value >> 8);
            data[pos + 1] = (byte)value;
        }
    }
}
