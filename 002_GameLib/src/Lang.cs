using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorFore.GUI.AorUI;

namespace GameLib
{
    /// <summary>
    /// Language text of the chosen language (LangConfig row of the saved ISOLanguage, else row 1).
    /// Two tables: the language (LanguagePath, read by getLang) and the language package
    /// (LangPackagePath, read by get). Text form of both: one line a key, `key&lt;TAB&gt;text`;
    /// `\n` and `\t` in the text stand for a line break and a tab; lines without a tab are skipped.
    /// A key found nowhere gives the key itself; args fill {0}, {1}... as string.Format does.
    /// </summary>
    public static class Lang
    {
        private static readonly Dictionary<string, string> language = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> package = new Dictionary<string, string>();
        private static List<char> symbols;

        public static AorFormat keyFormat = new AorFormat();

        private static LangConfig CurConfig
        {
            get
            {
                LangConfig config = ConfigManager.Instance.GetConfigFromDic<LangConfig>((long)(int)PlayerPrefsManager.Instance.GetPlayerPrefSystemLang(), null);
                return config ?? ConfigManager.Instance.GetConfigFromDic<LangConfig>(1L, null);
            }
        }

        public static bool isRTL
        {
            get { LangConfig config = CurConfig; return config != null && config.RTL; }
        }

        /// <summary>Every symbol of the LangSymbolConfig rows: kept in place by the RTL digit fix.</summary>
        public static List<char> symbolIntArray
        {
            get
            {
                if (symbols == null)
                {
                    symbols = new List<char>();
                    foreach (long id in ConfigManager.Instance.GetConfigSidDic<LangSymbolConfig>())
                    {
                        LangSymbolConfig config = ConfigManager.Instance.GetConfigFromDic<LangSymbolConfig>(id, null);
                        if (config != null && config.symbol != null) symbols.AddRange(config.symbol);
                    }
                }
                return symbols;
            }
        }

        public static string GetLanguagePath()
        {
            LangConfig config = CurConfig;
            return config != null ? config.LanguagePath : "Game/Language/en";
        }

        public static string GetLanguagePackagePath()
        {
            LangConfig config = CurConfig;
            return config != null ? config.LangPackagePath : "Game/Language/en_package";
        }

        public static void InitLanguage(string text)
        {
            symbols = null;
            Parse(text, language);
        }

        public static void InitLanguagePackage(string text)
        {
            Parse(text, package);
        }

        private static void Parse(string text, Dictionary<string, string> table)
        {
            table.Clear();
            if (string.IsNullOrEmpty(text)) return;
            foreach (string line in text.Split('\n'))
            {
                int tab = line.IndexOf('\t');
                if (tab <= 0) continue;
                table[line.Substring(0, tab).Trim()] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n").Replace("\\t", "\t");
            }
        }

        public static bool IsExistLanguageKey(string key)
        {
            return key != null && language.ContainsKey(key);
        }

        public static bool IsExistLanguagePackageKey(string key)
        {
            return key != null && package.ContainsKey(key);
        }

        /// <summary>Text of the language package.</summary>
        public static string get(string key, params object[] args)
        {
            string text;
            return Format(key != null && package.TryGetValue(key, out text) ? text : key, args);
        }

        /// <summary>Text of the language table.</summary>
        public static string getLang(string key, params object[] args)
        {
            string text;
            return Format(key != null && language.TryGetValue(key, out text) ? text : key, args);
        }

        /// <summary>Text of the package, else of the language table.</summary>
        public static string GetLangAndLangPackage(string key, params object[] args)
        {
            return IsExistLanguagePackageKey(key) ? get(key, args) : getLang(key, args);
        }

        public static string Get(string key, params object[] args)
        {
            return GetLangAndLangPackage(key, args);
        }

        /// <summary>A config text: the language text when it is a key, else the text itself.</summary>
        public static string getLangValue(string data)
        {
            string text;
            if (data == null) return null;
            return package.TryGetValue(data, out text) || language.TryGetValue(data, out text) ? text : data;
        }

        /// <summary>A name in a battle: a language key (monsters, towns) or a player's own name.</summary>
        public static string GetInBattle(string name)
        {
            return getLangValue(name);
        }

        private static string Format(string text, object[] args)
        {
            if (text == null || args == null || args.Length == 0) return text;
            try { return string.Format(text, args); }
            catch (FormatException) { return text; }
        }
    }
}
