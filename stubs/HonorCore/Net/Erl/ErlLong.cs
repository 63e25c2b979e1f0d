// Replacement of the HonorCore Erlang long integer (outside framework): a 64-bit integer as a bignum.
using System;
using System.Globalization;
using HonorCore.IO;

namespace HonorCore.Net.Erl
{
    /// <summary>A 64-bit integer (SMALL_BIG_EXT: sign byte, then the magnitude little-endian).</summary>
    public partial class ErlLong : ErlType
    {
        public readonly long Value;

        public ErlLong(long value)
        {
            Value = value;
        }

        public override string GetValueString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        internal override void WriteTo(ByteBuffer buffer)
        {
            ulong magnitude = Value < 0 ? (ulong)(-(Value + 1)) + 1 : (ulong)Value;
            byte[] digits = new byte[8];
            int n = 0;
            while (magnitude != 0)
            {
                digits[n++] = (byte)magnitude;
                magnitude >>= 8;
            }
            buffer.writeByte(SmallBigExt);
            buffer.writeByte((byte)n);
            buffer.writeByte(Value < 0 ? (byte)1 : (byte)0);
            for (int i = 0; i < n; i++)
            {
                buffer.writeByte(digits[i]);
            }
        }

        internal static ErlLong ReadBig(ByteBuffer buffer, int count)
        {
            byte sign = buffer.readByte();
            byte[] digits = buffer.readBytes(count);
            ulong magnitude = 0;
            for (int i = count - 1; i >= 0; i--)
            {
                if (i >= 8 && digits[i] != 0)
                {
                    throw new FormatException("Erlang term: integer too large for 64 bits");
                }
                if (i < 8)
                {
                    magnitude = (magnitude << 8) | digits[i];
                }
            }
            if (sign == 0)
            {
                if (magnitude > long.MaxValue)
                {
                    throw new FormatException("Erlang term: integer too large for 64 bits");
                }
                return new ErlLong((long)magnitude);
            }
            if (magnitude > (ulong)long.MaxValue + 1)
            {
                throw new FormatException("Erlang term: integer too small for 64 bits");
            }
            return new ErlLong(magnitude == (ulong)long.MaxValue + 1 ? long.MinValue : -(long)magnitude);
        }
    }
}
