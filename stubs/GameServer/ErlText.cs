// Stand-in of the game's server: reads the Erlang terms of the reply file, written as in Erlang's
// own syntax: {a, b} a tuple, [a, b] a list, "text" a string, 12 an integer, word an atom,
// <<0, 2, "ab">> a binary (bytes and the UTF-8 bytes of texts), and $key the value that the
// request holds under key ($now: the server's time in seconds; $now-60: a minute before, $now+60: a minute after;
// $now_day6: noon of the next Saturday, or today's when it is one, as $now_dayD for the days 0 Sunday to 6).
using System;
using System.Collections.Generic;
using System.Globalization;
using HonorCore.Net.Erl;

namespace GameServer
{
    public class ErlText
    {
        private readonly string text;
        private readonly ErlKVMessage request;
        private int pos;

        private ErlText(string text, ErlKVMessage request)
        {
            this.text = text;
            this.request = request;
        }

        public static ErlType Parse(string text, ErlKVMessage request)
        {
            ErlText parser = new ErlText(text, request);
            ErlType term = parser.Term();
            parser.SkipBlanks();
            if (parser.pos != text.Length)
            {
                throw new FormatException("Text after the term at " + parser.pos + ": " + text);
            }
            return term;
        }

        private void SkipBlanks()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
        }

        private ErlType Term()
        {
            SkipBlanks();
            if (pos >= text.Length)
            {
                throw new FormatException("A term is missing: " + text);
            }
            char c = text[pos];
            if (c == '<' && pos + 1 < text.Length && text[pos + 1] == '<')
            {
                return Binary();
            }
            if (c == '{' || c == '[')
            {
                List<ErlType> items = Items(c == '{' ? '}' : ']');
                if (c == '{')
                {
                    return new ErlArray(items.ToArray());
                }
                return items.Count == 0 ? (ErlType)new ErlNullList() : new ErlList(items.ToArray());
            }
            if (c == '"')
            {
                int end = text.IndexOf('"', pos + 1);
                if (end < 0)
                {
                    throw new FormatException("A string is not closed: " + text);
                }
                string value = text.Substring(pos + 1, end - pos - 1);
                pos = end + 1;
                return new ErlString(value);
            }
            int start = pos;
            if (c == '-' || c == '$')
            {
                pos++;
            }
            while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_'))
            {
                pos++;
            }
            string word = text.Substring(start, pos - start);
            if (word.Length == 0)
            {
                throw new FormatException("Unexpected '" + c + "' at " + pos + ": " + text);
            }
            if (word[0] == '$')
            {
                return Variable(word.Substring(1));
            }
            long number;
            if (long.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number >= int.MinValue && number <= int.MaxValue ? (ErlType)new ErlInt((int)number) : new ErlLong(number);
            }
            return new ErlAtom(word);
        }

        /// <summary>A binary: its segments are bytes (0 to 255) and texts (their UTF-8 bytes).</summary>
        private ErlType Binary()
        {
            List<byte> bytes = new List<byte>();
            pos += 2;
            SkipBlanks();
            while (!text.Substring(pos).StartsWith(">>"))
            {
                ErlType segment = Term();
                if (segment is ErlString)
                {
                    bytes.AddRange(System.Text.Encoding.UTF8.GetBytes(((ErlString)segment).Value));
                }
                else
                {
                    bytes.Add(byte.Parse(segment.GetValueString(), CultureInfo.InvariantCulture));
                }
                SkipBlanks();
                if (pos < text.Length && text[pos] == ',')
                {
                    pos++;
                    SkipBlanks();
                }
                else if (!text.Substring(pos).StartsWith(">>"))
                {
                    throw new FormatException("Expected ',' or '>>' at " + pos + ": " + text);
                }
            }
            pos += 2;
            return new ErlByteArray(bytes.ToArray());
        }

        private List<ErlType> Items(char close)
        {
            List<ErlType> items = new List<ErlType>();
            pos++;
            SkipBlanks();
            if (pos < text.Length && text[pos] == close)
            {
                pos++;
                return items;
            }
            while (true)
            {
                items.Add(Term());
                SkipBlanks();
                if (pos < text.Length && text[pos] == ',')
                {
                    pos++;
                }
                else if (pos < text.Length && text[pos] == close)
                {
                    pos++;
                    return items;
                }
                else
                {
                    throw new FormatException("Expected ',' or '" + close + "' at " + pos + ": " + text);
                }
            }
        }

        private ErlType Variable(string key)
        {
            if (key == "now" || key.StartsWith("now_day"))
            {
                int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                if (key != "now")
                {
                    // $now_dayN: noon of the next day of the week N (0 Sunday to 6 Saturday; today's when it is one).
                    DateTime today = DateTimeOffset.FromUnixTimeSeconds(now).LocalDateTime.Date;
                    int days = (int.Parse(key.Substring(7), CultureInfo.InvariantCulture) - (int)today.DayOfWeek + 7) % 7;
                    now = (int)new DateTimeOffset(DateTime.SpecifyKind(today.AddDays(days).AddHours(12), DateTimeKind.Local)).ToUnixTimeSeconds();
                }
                if (pos + 1 < text.Length && (text[pos] == '-' || text[pos] == '+') && char.IsDigit(text[pos + 1]))
                {
                    int sign = text[pos] == '-' ? -1 : 1;
                    int start = ++pos;
                    while (pos < text.Length && char.IsDigit(text[pos]))
                    {
                        pos++;
                    }
                    now += sign * int.Parse(text.Substring(start, pos - start), CultureInfo.InvariantCulture);
                }
                return new ErlInt(now);
            }
            ErlType value = request == null ? null : request.GetValue(key);
            if (value == null)
            {
                throw new FormatException("The request holds no value " + key);
            }
            return value;
        }
    }
}
