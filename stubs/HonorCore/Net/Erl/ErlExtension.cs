// Replacement of the HonorCore Erlang term helpers (outside framework): typed reads of tuple and list elements.
using System;
using System.Globalization;

namespace HonorCore.Net.Erl
{
    /// <summary>
    /// Reads element i of a tuple's or list's Value as a given kind. Numbers are taken from any
    /// integer term, or parsed from a string or atom.
    /// </summary>
    public static partial class ErlExtension
    {
        private static ErlType At(ErlType[] values, int index)
        {
            if (values == null || index < 0 || index >= values.Length)
            {
                throw new IndexOutOfRangeException("Erlang term: no element " + index);
            }
            return values[index];
        }

        public static int GetInt(this ErlType[] values, int index)
        {
            return checked((int)GetLong(values, index));
        }

        public static long GetLong(this ErlType[] values, int index)
        {
            ErlType term = At(values, index);
            if (term is ErlInt)
            {
                return ((ErlInt)term).Value;
            }
            if (term is ErlByte)
            {
                return ((ErlByte)term).Value;
            }
            if (term is ErlLong)
            {
                return ((ErlLong)term).Value;
            }
            if (term == null)
            {
                throw new FormatException("Erlang term: element " + index + " is missing");
            }
            return long.Parse(term.GetValueString(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public static string GetString(this ErlType[] values, int index)
        {
            ErlType term = At(values, index);
            return term == null ? null : term.GetValueString();
        }

        /// <summary>The atom's name (other terms: their text).</summary>
        public static string GetAtom(this ErlType[] values, int index)
        {
            ErlType term = At(values, index);
            if (term is ErlAtom)
            {
                return ((ErlAtom)term).Value;
            }
            return term == null ? null : term.GetValueString();
        }

        /// <summary>The tuple at the index (null when it is another term).</summary>
        public static ErlArray GetErlArray(this ErlType[] values, int index)
        {
            return At(values, index) as ErlArray;
        }

        /// <summary>The list at the index; the empty list gives an ErlList of no elements.</summary>
        public static ErlList GetErlList(this ErlType[] values, int index)
        {
            ErlType term = At(values, index);
            if (term is ErlNullList)
            {
                return new ErlList(new ErlType[0]);
            }
            return term as ErlList;
        }
    }
}
