// Replacement of the HonorCore Erlang tuple (outside framework).
using System.Text;
using HonorCore.IO;

namespace HonorCore.Net.Erl
{
    /// <summary>A tuple of terms (SMALL_TUPLE_EXT, or LARGE_TUPLE_EXT past 255 elements).</summary>
    public partial class ErlArray : ErlType
    {
        public readonly ErlType[] Value;

        public ErlArray(ErlType[] value)
        {
            Value = value ?? new ErlType[0];
        }

        /// <summary>The elements as Erlang writes a tuple: {a,b,c}.</summary>
        public override string GetValueString()
        {
            StringBuilder sb = new StringBuilder("{");
            for (int i = 0; i < Value.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                sb.Append(Value[i] == null ? "undefined" : Value[i].GetValueString());
            }
            return sb.Append('}').ToString();
        }

        internal override void WriteTo(ByteBuffer buffer)
        {
            if (Value.Length <= 255)
            {
                buffer.writeByte(SmallTupleExt);
                buffer.writeByte((byte)Value.Length);
            }
            else
            {
                buffer.writeByte(LargeTupleExt);
                buffer.writeInt(Value.Length);
            }
            for (int i = 0; i < Value.Length; i++)
            {
                (Value[i] ?? new ErlAtom("undefined")).WriteTo(buffer);
            }
        }

        internal static ErlArray ReadElements(ByteBuffer buffer, int count)
        {
            ErlType[] items = new ErlType[count];
            for (int i = 0; i < count; i++)
            {
                items[i] = ReadFrom(buffer);
            }
            return new ErlArray(items);
        }
    }
}
