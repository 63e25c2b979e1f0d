// Replacement of the HonorCore Erlang list (outside framework).
using System;
using System.Text;
using HonorCore.IO;

namespace HonorCore.Net.Erl
{
    /// <summary>A proper list of terms (LIST_EXT ending in NIL_EXT; the empty list is NIL_EXT).</summary>
    public partial class ErlList : ErlType
    {
        public readonly ErlType[] Value;

        public ErlList(ErlType[] value)
        {
            Value = value ?? new ErlType[0];
        }

        /// <summary>The elements as Erlang writes a list: [a,b,c].</summary>
        public override string GetValueString()
        {
            StringBuilder sb = new StringBuilder("[");
            for (int i = 0; i < Value.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                sb.Append(Value[i] == null ? "undefined" : Value[i].GetValueString());
            }
            return sb.Append(']').ToString();
        }

        internal override void WriteTo(ByteBuffer buffer)
        {
            if (Value.Length == 0)
            {
                buffer.writeByte(NilExt);
                return;
            }
            buffer.writeByte(ListExt);
            buffer.writeInt(Value.Length);
            for (int i = 0; i < Value.Length; i++)
            {
                (Value[i] ?? new ErlAtom("undefined")).WriteTo(buffer);
            }
            buffer.writeByte(NilExt);
        }

        internal static ErlList ReadElements(ByteBuffer buffer, int count)
        {
            ErlType[] items = new ErlType[count];
            for (int i = 0; i < count; i++)
            {
                items[i] = ReadFrom(buffer);
            }
            ErlType tail = ReadFrom(buffer);
            if (!(tail is ErlNullList))
            {
                throw new FormatException("Erlang term: improper lists are not supported");
            }
            return new ErlList(items);
        }
    }
}
