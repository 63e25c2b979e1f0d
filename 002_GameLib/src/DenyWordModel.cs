using System.Collections.Generic;
using System.Text;

namespace GameLib
{
    /// <summary>
    /// Words that names, titles and chat must not contain, read from the DenyWordConfig text
    /// (one word a line). Matching ignores case and the special characters put between letters to
    /// slip a word through ("b.a.d" matches "bad").
    /// </summary>
    public class DenyWordModel
    {
        private static DenyWordModel _instance;
        public static DenyWordModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DenyWordModel();
                }
                return _instance;
            }
        }

        private List<string> m_Words = new List<string>();

        public void Init(string text)
        {
            m_Words.Clear();
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            foreach (string line in text.Split('\n'))
            {
                string word = ReplaceSpecialCharcter(line).ToLowerInvariant();
                if (word.Length > 0 && !m_Words.Contains(word))
                {
                    m_Words.Add(word);
                }
            }
        }

        /// <summary>
        /// Letters, digits and CJK characters are normal; everything else (spaces included) is special.
        /// </summary>
        private static bool IsNormalChar(char c)
        {
            return char.IsLetterOrDigit(c) || IsChinese(c);
        }

        private static bool IsChinese(char c)
        {
            return c >= 0x4e00 && c <= 0x9fa5;
        }

        public bool HasSpecialCharcter(string str)
        {
            foreach (char c in str)
            {
                if (!IsNormalChar(c))
                {
                    return true;
                }
            }
            return false;
        }

        public string ReplaceSpecialCharcter(string str)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                if (IsNormalChar(c))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        public bool IsExistSpace(string str)
        {
            foreach (char c in str)
            {
                if (char.IsWhiteSpace(c))
                {
                    return true;
                }
            }
            return false;
        }

        public string ReplaceSpace(string str)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                if (!char.IsWhiteSpace(c))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// True when str is not empty and every character is Chinese.
        /// </summary>
        public bool CheckIsAllChienseName(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            foreach (char c in str)
            {
                if (!IsChinese(c))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when str is not empty and holds only ASCII letters and digits.
        /// </summary>
        public bool IsDigitOrNumber(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            foreach (char c in str)
            {
                if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')))
                {
                    return false;
                }
            }
            return true;
        }

        public bool HasDenyWordIgnoreSpecialCharacter(string str)
        {
            return FindDenyChars(str, null) != null;
        }

        /// <summary>
        /// Key: str with each character of a deny word (special characters between them
        /// included) turned into '*'. Value: the deny words found, joined by ','.
        /// </summary>
        public KeyValuePair<string, string> ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(string str)
        {
            List<string> found = new List<string>();
            bool[] mask = FindDenyChars(str, found);
            if (mask == null)
            {
                return new KeyValuePair<string, string>(str, "");
            }
            char[] chars = str.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (mask[i])
                {
                    chars[i] = '*';
                }
            }
            return new KeyValuePair<string, string>(new string(chars), string.Join(",", found));
        }

        /// <summary>
        /// Marks the characters of str that belong to a deny word; null when there is none. The
        /// words found go into found when given.
        /// </summary>
        private bool[] FindDenyChars(string str, List<string> found)
        {
            if (string.IsNullOrEmpty(str) || m_Words.Count == 0)
            {
                return null;
            }
            // The normal characters of str, lower-cased, and where each one sits in str.
            StringBuilder plain = new StringBuilder();
            List<int> index = new List<int>();
            for (int i = 0; i < str.Length; i++)
            {
                if (IsNormalChar(str[i]))
                {
                    plain.Append(char.ToLowerInvariant(str[i]));
                    index.Add(i);
                }
            }
            string text = plain.ToString();
            bool[] mask = null;
            foreach (string word in m_Words)
            {
                int at = text.IndexOf(word, System.StringComparison.Ordinal);
                if (at >= 0 && found != null)
                {
                    found.Add(word);
                }
                while (at >= 0)
                {
                    if (mask == null)
                    {
                        mask = new bool[str.Length];
                    }
                    for (int i = index[at]; i <= index[at + word.Length - 1]; i++)
                    {
                        mask[i] = true;
                    }
                    at = text.IndexOf(word, at + 1, System.StringComparison.Ordinal);
                }
            }
            return mask;
        }
    }
}
