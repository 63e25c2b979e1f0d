using HonorCore.Time;
using UnityEngine;
using System.Text;
using System;
using HonorCore;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine.UI;

namespace GameLib
{
    public static class StringUtils
    {
        /// <summary>
        /// Builds the key from the number itself, so 7 looks up "Num_7". The key is built for any
        /// value, including values outside 0 to 9.
        /// </summary>
        public static string GetChineseNumDesc(int num)
        {
            return Lang.get("Num_" + num);
        }

        /// <summary>
        /// Spells the number digit by digit, with no place-value units: 105 becomes the Num_1,
        /// Num_0 and Num_5 texts joined. num must be non-negative, since a minus sign has no entry
        /// in the table.
        /// </summary>
        public static string ConverArabToChinese(int num)
        {
            string[] numText = new string[10];
            numText[0] = Lang.get("Num_0");
            numText[1] = Lang.get("Num_1");
            numText[2] = Lang.get("Num_2");
            numText[3] = Lang.get("Num_3");
            numText[4] = Lang.get("Num_4");
            numText[5] = Lang.get("Num_5");
            numText[6] = Lang.get("Num_6");
            numText[7] = Lang.get("Num_7");
            numText[8] = Lang.get("Num_8");
            numText[9] = Lang.get("Num_9");

            string numString = num.ToString();
            char[] chars = numString.ToCharArray();

            StringBuilder str = new StringBuilder();
            for (int i = 0; i < chars.Length; i++)
            {
                // Subtracting 48, the code of '0', maps each digit character '0' to '9' onto index
                // 0 to 9.
                int asc = chars[i] - 48;
                string text = numText[asc];
                str.Append(text);
            }
            return str.ToString();
        }

        public static string GetCrossShowTime(int _Data)
        {
            // The DateTime from TimeKit is written as two-digit month/day followed by 24-hour
            // hour:minute.
            return TimeKit.GetDateTime(_Data).ToString("MM/dd HH:mm");
        }
        /// <summary>
        /// The width of the text in half-width units: a character beyond Latin-1 (such as a
        /// Chinese one) counts 2, any other 1.
        /// </summary>
        public static int GetUWidthLength(this string str)
        {
            int length = 0;
            for (int i = 0; i < str.Length; i++)
            {
                // Each UTF-16 unit is weighed on its own, so "a中" measures 3. A character stored
                // as a surrogate pair measures 4.
                length += str[i] > 0xFF ? 2 : 1;
            }
            return length;
        }
        public static int Str2Int(this string str)
        {
            // Only null or empty is caught, logged and turned into 0; text that is not a whole
            // number in range makes Convert.ToInt32 throw FormatException or OverflowException.
            if (string.IsNullOrEmpty(str))
            {
                Log.Error("Error: Str2Int@ string is null..." + str);
                return 0;
            }
            return System.Convert.ToInt32(str);
        }
        public static int[] Str2IntArray(this string str, char symbol = ',')
        {
            if (string.IsNullOrEmpty(str))
            {
                Log.Error("Error: Str2IntArray@ string is null...");
                return new int[0];
            }

            // Each piece goes to Convert.ToInt32, so "1,2,3" gives [1,2,3], while an empty piece,
            // as in "1,,3", throws instead of giving 0.
            string[] strs = str.Split(symbol);

            if (strs.Length < 1)
            {
                Log.Error("Error: " + str + " Str2IntArray@ string format is error");
                return new int[0];
            }

            int[] arr = new int[strs.Length];
            for (int i = 0; i < strs.Length; i++)
            {
                arr[i] = System.Convert.ToInt32(strs[i]);
            }
            return arr;
        }

        public static float[] Str2FloatArray(this string str, char symbol = ',')
        {
            if (string.IsNullOrEmpty(str))
            {
                Log.Error("Error: Str2IntArray@ string is null...");
                return new float[0];
            }

            string[] strs = str.Split(symbol);

            if (strs.Length < 1)
            {
                Log.Error("Error: " + str + " Str2IntArray@ string format is error");
                return new float[0];
            }

            float[] arr = new float[strs.Length];
            for (int i = 0; i < strs.Length; i++)
            {
                // Unlike the int and long versions, each piece goes through Str2Float, so the
                // empty piece in "1,,2.5" is logged and becomes 0, giving [1, 0, 2.5].
                arr[i] = Str2Float(strs[i]);
            }
            return arr;
        }
        public static float Str2Float(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                Log.Error("Error: Str2Float@ string is null..." + str);
                return 0f;
            }
            // Parsing uses the invariant culture, so "1.5" parses as 1.5 under any device culture.
            return System.Convert.ToSingle(str, System.Globalization.CultureInfo.InvariantCulture);
        }
        public static double Str2Double(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                Log.Error("Error: Str2Float@ string is null..." + str);
                return 0.0;
            }
            // Same contract as Str2Float, read with the invariant culture into a double.
            return System.Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static bool Str2Bool(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                Log.Error("Error: Str2Bool@ string is null..." + str);
                return false;
            }
            // Only "0" and "false" in any letter case give false; any other non-empty text, such
            // as "no" or "2", gives true.
            if (str == "0" || str.ToLower() == "false")
            {
                return false;
            }

            return true;
        }
        public static bool[] StrArray2Bool(this string[] strs)
        {
            // Returns null rather than an empty array for a null or empty input; each element is
            // read by Str2Bool, so a null or empty element is logged and becomes false.
            if (strs == null || strs.Length < 1)
            {
                return null;
            }

            bool[] arr = new bool[strs.Length];
            for (int i = 0; i < strs.Length; i++)
            {
                arr[i] = Str2Bool(strs[i]);
            }
            return arr;
        }

        public static long Str2Long(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                Log.Error("Error: Str2Long@ string is null..." + str);
                return 0;
            }
            // Same contract as Str2Int with a 64-bit result; unlike Str2IntArray, the array
            // version below takes no default separator.
            return System.Convert.ToInt64(str);
        }

        public static long[] Str2LongArray(this string str, char symbol)
        {
            if (string.IsNullOrEmpty(str))
            {
                Log.Error("Error: Str2IntArray@ string is null...");
                return new long[0];
            }

            string[] strs = str.Split(symbol);

            if (strs.Length < 1)
            {
                Log.Error("Error: " + str + " Str2IntArray@ string format is error");
                return new long[0];
            }

            long[] arr = new long[strs.Length];
            for (int i = 0; i < strs.Length; i++)
            {
                arr[i] = System.Convert.ToInt64(strs[i]);
            }
            return arr;
        }

        public static string[] Str2StrArray(string str, char symbol)
        {
            // Unlike the number parsers this logs nothing: null or empty yields an empty array,
            // and empty pieces are kept, so "a,,b" gives "a", "" and "b".
            if (string.IsNullOrEmpty(str))
            {
                return new string[0];
            }
            return str.Split(symbol);
        }

        public static string StrArray2Str(string[] strList, char symbol)
        {
            // Inverse of Str2StrArray: {"a","b"} with ',' gives "a,b", with the separator only
            // between items. A null or empty array gives "", and a null item adds nothing but
            // still gets its separator.
            if (strList != null && strList.Length > 0)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < strList.Length; i++)
                {
                    sb.Append(strList[i]);
                    if (i != strList.Length - 1)
                    {
                        sb.Append(symbol);
                    }
                }
                return sb.ToString();
            }

            return "";
        }

        public static Vector2 Str2Vector2(this string str, char symbol)
        {
            if (string.IsNullOrEmpty(str))
            {
                Log.Error("Error: Str2Vector2@ string is null...");
                return Vector2.zero;
            }

            string[] strs = str.Split(symbol);

            // Needs exactly two pieces: "1,2" gives (1,2), while "1" or "1,2,3" is logged and
            // gives Vector2.zero. Convert.ToSingle is called without a culture here, so the device
            // culture decides the decimal separator.
            if (strs.Length == 2)
            {
                return new Vector2(System.Convert.ToSingle(strs[0]), System.Convert.ToSingle(strs[1]));
            }
            else
            {
                Log.Error("Error: " + str + " Str2Vector2@ string format is error");
                return Vector2.zero;
            }
        }

        public static Vector2 Int2Vector2(int[] intArr, float size = 1f)
        {
            // Divides the integers by size with float division: [150, 30] with size 100 gives
            // (1.5, 0.3), and [150] gives (1.5, 0). Any other length gives zero, and intArr must
            // not be null.
            if (intArr.Length == 2)
            {
                return new Vector2(intArr[0] / size, intArr[1] / size);
            }
            else if (intArr.Length == 1)
            {
                return new Vector2(intArr[0] / size, 0);
            }
            return Vector2.zero;
        }

        public static Vector3 Str2Vector3(this string str, char symbol)
        {
            if (string.IsNullOrEmpty(str))
            {
                Log.Error("Error: Str2Vector2@ string is null...");
                return Vector3.zero;
            }

            string[] strs = str.Split(symbol);

            // Same rules as Str2Vector2, but exactly three pieces are required.
            if (strs.Length == 3)
            {
                return new Vector3(System.Convert.ToSingle(strs[0]), System.Convert.ToSingle(strs[1]), System.Convert.ToSingle(strs[2]));
            }
            else
            {
                Log.Error("Error: " + str + " Str2Vector3@ string format is error");
                return Vector3.zero;
            }
        }

        public static Vector3[] StrArray2Vector3(this string[] strs, char symbol)
        {
            if (strs == null || strs.Length < 1)
            {
                return null;
            }

            // Each element goes through Str2Vector3, so a bad element becomes Vector3.zero in its
            // slot rather than being dropped.
            Vector3[] arr = new Vector3[strs.Length];
            for (int i = 0; i < strs.Length; i++)
            {
                arr[i] = Str2Vector3(strs[i], symbol);
            }
            return arr;
        }

        public static int ToInt(this string value)
        {
            return Str2Int(value);
        }

        public static long ToLong(this string value)
        {
            return Str2Long(value);
        }

        public static float ToFloat(this string value)
        {
            return Str2Float(value);
        }

        public static double ToDouble(this string value)
        {
            return Str2Double(value);
        }

        public static string Vector2ToString(Vector2 vec)
        {
            // Writes "x,y" in the current culture's number format, the layout Str2Vector2 reads
            // back with ',' as separator.
            return string.Format("{0},{1}", vec.x, vec.y);
        }

        /// <summary>
        /// string double 类型加法
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static double DoubleAdd(double x, double y)
        {
            // Both doubles go through decimal, whose conversion from double keeps at most 15
            // significant digits, so 0.1 + 0.2 returns 0.3 rather than 0.30000000000000004. NaN,
            // infinity or a magnitude beyond decimal's range throws OverflowException.
            decimal a = new decimal(x);
            decimal b = new decimal(y);
            decimal c = decimal.Add(a, b);
            return decimal.ToDouble(c);
        }

        /// <summary>
        /// string double 类型减法
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static double DoubleSub(double x, double y)
        {
            decimal a = new decimal(x);
            decimal b = new decimal(y);
            // Done in decimal as well, so 0.3 - 0.1 returns 0.2 instead of 0.19999999999999998.
            decimal c = decimal.Subtract(a, b);
            return decimal.ToDouble(c);
        }

        /// <summary>
        /// string double 类型乘法
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static double DoubleMul(double x, double y)
        {
            decimal a = new decimal(x);
            decimal b = new decimal(y);
            // 1.1 * 3 returns 3.3 here, where plain double arithmetic gives 3.3000000000000003.
            decimal c = decimal.Multiply(a, b);
            return decimal.ToDouble(c);
        }

        /// <summary>
        /// string double 类型除法
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static double DoubleDiv(double x, double y)
        {
            decimal a = new decimal(x);
            decimal b = new decimal(y);
            // decimal.Divide throws DivideByZeroException when y is 0, where plain double division
            // would give infinity.
            decimal c = decimal.Divide(a, b);
            return decimal.ToDouble(c);
        }

        /// <summary>
        /// 半角转全角
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string SpaceToSBC(string input)
        {
            char[] charArray = input.ToCharArray();
            for (int i = 0; i < charArray.Length; i++)
            {
                // Only the ASCII space (32) changes, to the ideographic space U+3000; every other
                // half-width character is left as it is.
                if (charArray[i] == 32)
                {
                    charArray[i] = (char)12288;
                }
            }
            return new string(charArray);
        }

        /// <summary>
        /// 计算长度
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static int CharacterLength(string content)
        {
            // Question marks become 'a' first because the ASCII encoder replaces each non-ASCII
            // character with '?' (63). After that, each 63 byte marks a wide character and counts
            // 2, so "a?中" measures 1 + 1 + 2 = 4.
            content = content.Replace('?', 'a');
            byte[] ss = Encoding.ASCII.GetBytes(content);
            int length = 0;
            for (int i = 0; i < ss.Length; i++)
            {
                if (63 == ss[i])
                {
                    length = length + 2;
                }
                else
                {
                    length++;
                }
            }
            return length;
        }

        /// <summary>
        /// 转成unicode编码  
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string String2Unicode(string source)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(source);
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < bytes.Length; i += 2)
            {
                stringBuilder.AppendFormat("\\u{0}{1}", bytes[i + 1].ToString("x").PadLeft(2, '0'), bytes[i].ToString("x").PadLeft(2, '0'));
            }
            return stringBuilder.ToString();
        }


        /// <summary>
        /// Collects each span that runs from a begin character to the next end character, both
        /// included: with '{' and '}', "a{b}c{d" gives only "{b}", since an unclosed span is
        /// dropped. A begin character inside an open span is kept as plain text. Because the begin
        /// character is not tested against end in the same step, begin and end may be the same
        /// character.
        /// </summary>
        public static List<string> TargetStirngList(char begin, char end, string resource)
        {
            List<string> result = new List<string>();
            bool enable = false;
            string targetStr = "";

            for (int i = 0; i < resource.Length; i++)
            {
                if (enable == false)
                {
                    if (resource[i].Equals(begin) == true)
                    {
                        // 开始
                        enable = true;
                        targetStr = targetStr + resource[i].ToString();
                    }
                }
                else
                {
                    targetStr = targetStr + resource[i].ToString();
                    if (resource[i].Equals(end) == true)
                    {
                        // 结束
                        enable = false;
                        result.Add(targetStr);
                        targetStr = "";
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 删除富文本标记
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string DeleteRichTextSymbolInText(string text)
        {
            // Each pass removes one tag kind on its own, so "<b><color=#ff0000>Hi</color></b>"
            // ends as "Hi".
            text = DeleteRichText_Boldface(text);
            text = DeleteRichText_Italics(text);
            text = DeleteRichText_Size(text);
            text = DeleteRichText_Color(text);
            text = DeleteRichText_Material(text);
            text = DeleteRichText_quad(text);
            return text;
        }

        public static string DeleteRichText_Boldface(string text)
        {
            Regex openTagReg = new Regex("<b>", RegexOptions.IgnoreCase);
            text = openTagReg.Replace(text, "");
            Regex closeTagReg = new Regex("</b>", RegexOptions.IgnoreCase);
            text = closeTagReg.Replace(text, "");
            return text;
        }

        public static string DeleteRichText_Italics(string text)
        {
            Regex openTagReg = new Regex("<i>", RegexOptions.IgnoreCase);
            text = openTagReg.Replace(text, "");
            Regex closeTagReg = new Regex("</i>", RegexOptions.IgnoreCase);
            text = closeTagReg.Replace(text, "");
            return text;
        }

        public static string DeleteRichText_Size(string text)
        {
            // Only whole-number sizes match, so "<size=20>" is removed while "<size=1.5>" stays.
            // Unlike the closing tags, the opening patterns for size, color and material are
            // case-sensitive.
            Regex openTagReg = new Regex("<size=[0-9]+?>");
            text = openTagReg.Replace(text, "");
            Regex closeTagReg = new Regex("</size>", RegexOptions.IgnoreCase);
            text = closeTagReg.Replace(text, "");
            return text;
        }

        public static string DeleteRichText_Color(string text)
        {
            // The lazy ".+?" stops at the first '>', so the colour value may be anything without
            // '>', such as a name or a hex code.
            Regex openTagReg = new Regex("<color=.+?>");
            text = openTagReg.Replace(text, "");
            Regex closeTagReg = new Regex("</color>", RegexOptions.IgnoreCase);
            text = closeTagReg.Replace(text, "");
            return text;
        }

        public static string DeleteRichText_Material(string text)
        {
            Regex openTagReg = new Regex("<material=.+?>");
            text = openTagReg.Replace(text, "");
            Regex closeTagReg = new Regex("</material>", RegexOptions.IgnoreCase);
            text = closeTagReg.Replace(text, "");
            return text;
        }

        public static string DeleteRichText_quad(string text)
        {
            // Removes each tag starting with "<quad" up to the next '>'; there is no closing tag
            // to remove.
            Regex reg = new Regex("<quad.+?>");
            text = reg.Replace(text, "");
            return text;
        }

        /// <summary>
        /// 如果需要把空格替换为富文本运行下略过空格，则必须设置text的supportRichText = true 否则UGUI会尝试去解析空格
        /// </summary>
        /// <param name="text"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ReplaceSpace(Text text, string str)
        {
            if (text.supportRichText == false)
            {
                text.supportRichText = true;
            }
            // Each space becomes a '?' in the colour #00000000, whose alpha is 0, so it still
            // takes a glyph's width but draws nothing.
            return str.Replace(" ", "<color=#00000000>?</color>");
        }

        public static List<string> RegexStringInStartAndEnd(string text, string starSymbol, string endSymbol)
        {
            List<string> list = new List<string>();
            // Both symbols are regex text used without escaping, and endSymbol also sits inside a
            // [^...] class, so the capture stops at any of its characters: with "<" and ">",
            // "<a><b>" gives "a" and "b".
            Regex reg = new Regex(starSymbol + "([^" + endSymbol + "]*)" + endSymbol, RegexOptions.IgnoreCase);
            MatchCollection matchCollection = reg.Matches(text);
            foreach (Match match in matchCollection)
            {
                list.Add(match.Groups[1].Value);
            }
            return list;
        }

        public static List<string> GetStringBySymbol(string text, string starSymbol, string endSymbol)
        {
            List<string> list = new List<string>();
            // Splits on the start pattern, then keeps from each piece the text before its first
            // end match. The piece before the first start is tested too, so with "\\(" and "\\)"
            // the text "q)x(a)" gives "q" and "a".
            string[] pieces = Regex.Split(text, starSymbol);
            foreach (string piece in pieces)
            {
                string[] parts = Regex.Split(piece, endSymbol);
                if (parts.Length > 1)
                {
                    list.Add(parts[0]);
                }
            }
            return list;
        }
    }
}
