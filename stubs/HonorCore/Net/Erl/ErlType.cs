// Replacement of the HonorCore Erlang term base (outside framework): a term of the Erlang external term format.
using System;
using HonorCore.IO;

namespace HonorCore.Net.Erl
{
    /// <summary>
    /// Base of the Erlang terms carried over the connection. ToBytes/FromBytes write and read the
    /// Erlang external term format (version byte 131): ErlByte is SMALL_INTEGER_EXT, ErlInt
    /// INTEGER_EXT, ErlLong SMALL_BIG_EXT, ErlAtom SMALL_ATOM_UTF8_EXT (ATOM_EXT and the other atom
    /// forms are read too), ErlString STRING_EXT (its UTF-8 bytes), ErlByteArray BINARY_EXT,
    /// ErlArray a tuple, ErlList a proper list, ErlNullList the empty list.
    /// </summary>
    public abstract partial class ErlType
    {
        public const byte VersionTag = 131;
        internal const byte SmallIntegerExt = 97;
        internal const byte IntegerExt = 98;
        internal const byte AtomExt = 100;
        internal const byte SmallTupleExt = 104;
        internal const byte LargeTupleExt = 105;
        internal const byte NilExt = 106;
        internal const byte StringExt = 107;
        internal const byte ListExt = 108;
        internal const byte BinaryExt = 109;
        internal const byte SmallBigExt = 110;
        internal const byte LargeBigExt = 111;
        internal const byte SmallAtomExt = 115;
        internal const byte AtomUtf8Ext = 118;
        internal const byte SmallAtomUtf8Ext = 119;

        /// <summary>The term as text (numbers in invariant form, atoms and strings as they are).</summary>
        public abstract string GetValueString();

        /// <summary>Writes the term's tag and body (without the version byte).</summary>
        internal abstract void WriteTo(ByteBuffer buffer);

        public override string ToString()
        {
            return GetValueString();
        }

        /// <summary>The term in the external term format, starting with the version byte 131.</summary>
        public byte[] ToBytes()
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.writeByte(VersionTag);
            WriteTo(buffer);
            return buffer.ToArray();
        }

        /// <summary>Reads one term in the external term format (with the version byte 131).</summary>
        public static ErlType FromBytes(byte[] bytes)
        {
            ByteBuffer buffer = new ByteBuffer(bytes);
            byte version = buffer.readByte();
            if (version != VersionTag)
            {
                throw new FormatException("Erlang term: version byte " + version + ", expected 131");
            }
            ErlType term = ReadFrom(buffer);
            if (buffer.Available != 0)
            {
                throw new FormatException("Erlang term: " + buffer.Available + " bytes left after the term");
            }
            return term;
        }

        /// <summary>Reads the tag and body of one term.</summary>
        internal static ErlType ReadFrom(ByteBuffer buffer)
        {
            byte tag = buffer.readByte();
            switch (tag)
            {
                case SmallIntegerExt:
                    return new ErlByte(buffer.readByte());
                case IntegerExt:
                    return new ErlInt(buffer.readInt());
                case SmallBigExt:
                    return ErlLong.ReadBig(buffer, buffer.readByte());
                case LargeBigExt:
                    return ErlLong.ReadBig(buffer, buffer.readInt());
                case AtomExt:
                case AtomUtf8Ext:
                    return new ErlAtom(System.Text.Encoding.UTF8.GetString(buffer.readBytes((ushort)buffer.readShort())));
                case SmallAtomExt:
                case SmallAtomUtf8Ext:
                    return new ErlAtom(System.Text.Encoding.UTF8.GetString(buffer.readBytes(buffer.readByte())));
                case SmallTupleExt:
                    return ErlArray.ReadElements(buffer, buffer.readByte());
                case LargeTupleExt:
                    return ErlArray.ReadElements(buffer, buffer.readInt());
                case NilExt:
                    return new ErlNullList();
                case StringExt:
                    return new ErlString(System.Text.Encoding.UTF8.GetString(buffer.readBytes((ushort)buffer.readShort())));
                case ListExt:
                    return ErlList.ReadElements(buffer, buffer.readInt());
                case BinaryExt:
                    return new ErlByteArray(buffer.readBytes(buffer.readInt()));
                default:
                    throw new FormatException("Erlang term: tag " + tag + " is not supported");
            }
        }
    }
}
