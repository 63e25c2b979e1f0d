// Replacement of the HonorCore config manager (outside framework): loads the text tables and hands out configs.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace HonorCore.Config
{
    /// <summary>
    /// Holds the config tables. A table is imported from its text form (see TABLES.md beside
    /// this file): a header of member names, then one row a config. Rows are kept as text and
    /// made into config objects on first use, once per id and VaryingExtension; references to
    /// other tables are resolved then, so tables may be imported in any order.
    /// </summary>
    public partial class ConfigManager
    {
        public delegate void LangCallBack(ref string data);

        /// <summary>
        /// Translates the text of string members marked [LangAsset] when a config is built
        /// (unset: the text stays as written).
        /// </summary>
        public static LangCallBack GetLang;

        private static ConfigManager _instance;

        public static ConfigManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ConfigManager();
                }
                return _instance;
            }
        }

        /// <summary>One imported row: its concrete type and its cells by column.</summary>
        internal sealed class Row
        {
            public Type type;
            public long id;
            public string[] header;
            public string[] cells;
        }

        /// <summary>The rows of one table, in file order.</summary>
        private sealed class Table
        {
            public readonly List<long> order = new List<long>();
            public readonly Dictionary<long, Row> rows = new Dictionary<long, Row>();
        }

        private readonly Dictionary<Type, Table> _tables = new Dictionary<Type, Table>();

        /// <summary>Built configs by row and variant key.</summary>
        private readonly Dictionary<Row, Dictionary<string, Config>> _built = new Dictionary<Row, Dictionary<string, Config>>();

        /// <summary>Every config built from a table row (DeepCopy keeps these shared).</summary>
        private readonly ConditionalWeakTable<Config, Row> _tableConfigs = new ConditionalWeakTable<Config, Row>();

        private int _buildDepth;
        private readonly List<object> _pendingRefs = new List<object>();

        #region Import

        public void ImportStrInfo<T>(string text) where T : Config
        {
            Import(typeof(T), typeof(T), text, false);
        }

        /// <summary>Rows are made as TSub and stored in the table of TBase (and of TSub).</summary>
        public void ImportStrInfo<TBase, TSub>(string text) where TBase : Config where TSub : TBase
        {
            Import(typeof(TBase), typeof(TSub), text, false);
        }

        /// <summary>The binary form is the same text as UTF-8 bytes.</summary>
        public void ImportBinaryInfo<T>(byte[] bytes) where T : Config
        {
            Import(typeof(T), typeof(T), DecodeBytes(bytes), false);
        }

        public void ImportBinaryInfo<TBase, TSub>(byte[] bytes) where TBase : Config where TSub : TBase
        {
            Import(typeof(TBase), typeof(TSub), DecodeBytes(bytes), false);
        }

        /// <summary>Drops the rows of T's table (and the configs built from them), then imports.</summary>
        public void ReplaceStrInfo<T>(string text) where T : Config
        {
            Import(typeof(T), typeof(T), text, true);
        }

        public void ReplaceBinaryInfo<T>(byte[] bytes) where T : Config
        {
            Import(typeof(T), typeof(T), DecodeBytes(bytes), true);
        }

        private static string DecodeBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                return string.Empty;
            }
            return new UTF8Encoding(false).GetString(bytes);
        }

        private void Import(Type tableType, Type rowType, string text, bool replace)
        {
            if (rowType.IsAbstract)
            {
                throw new ArgumentException("ConfigManager: rows of " + tableType.Name + " can't be made as abstract " + rowType.Name);
            }
            if (replace)
            {
                ClearTable(tableType);
            }
            if (text == null)
            {
                return;
            }
            if (text.Length > 0 && text[0] == '\uFEFF')
            {
                text = text.Substring(1);
            }
            string[] lines = text.Split('\n');
            string[] header = null;
            int idColumn = -1;
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n].TrimEnd('\r');
                if (line.Trim().Length == 0 || line[0] == '#')
                {
                    continue;
                }
                string[] cells = line.Split('\t');
                if (header == null)
                {
                    header = new string[cells.Length];
                    for (int i = 0; i < cells.Length; i++)
                    {
                        header[i] = cells[i].Trim();
                        if (header[i] == "id")
                        {
                            idColumn = i;
                        }
                    }
                    if (idColumn < 0)
                    {
                        throw new FormatException("ConfigManager: table " + rowType.Name + " has no id column");
                    }
                    continue;
                }
                string idText = idColumn < cells.Length ? cells[idColumn].Trim() : string.Empty;
                if (idText.Length == 0)
                {
                    continue;
                }
                long id;
                if (!long.TryParse(idText, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out id))
                {
                    throw new FormatException("ConfigManager: table " + rowType.Name + " line " + (n + 1) + ": bad id '" + idText + "'");
                }
                Row row = new Row { type = rowType, id = id, header = header, cells = cells };
                AddRow(tableType, row);
                if (rowType != tableType)
                {
                    AddRow(rowType, row);
                }
            }
        }

        private void AddRow(Type tableType, Row row)
        {
            Table table;
            if (!_tables.TryGetValue(tableType, out table))
            {
                table = new Table();
                _tables[tableType] = table;
            }
            Row old;
            if (table.rows.TryGetValue(row.id, out old))
            {
                Log.Warning("ConfigManager: " + tableType.Name + " id " + row.id + " is given twice; the later row is used");
                _built.Remove(old);
            }
            else
            {
                table.order.Add(row.id);
            }
            table.rows[row.id] = row;
        }

        private void ClearTable(Type tableType)
        {
            Table table;
            if (!_tables.TryGetValue(tableType, out table))
            {
                return;
            }
            foreach (Row row in table.rows.Values)
            {
                _built.Remove(row);
                foreach (Table other in _tables.Values)
                {
                    Row same;
                    if (other != table && other.rows.TryGetValue(row.id, out same) && same == row)
                    {
                        other.rows.Remove(row.id);
                        other.order.Remove(row.id);
                    }
                }
            }
            table.rows.Clear();
            table.order.Clear();
        }

        #endregion

        #region Lookup

        /// <summary>
        /// The config of T with the id, built for the extension (null: level 1); null when the
        /// table holds no such id.
        /// </summary>
        public T GetConfigFromDic<T>(long id, VaryingExtension ex = null) where T : Config
        {
            return (T)GetConfig(typeof(T), id, ex);
        }

        public bool IsExistConfigFromDic<T>(long id, VaryingExtension ex = null) where T : Config
        {
            return FindRow(typeof(T), id) != null;
        }

        public bool Contains<T>(long id) where T : Config
        {
            return FindRow(typeof(T), id) != null;
        }

        public int GetConfigCount<T>() where T : Config
        {
            Table table = FindTable(typeof(T));
            return table == null ? 0 : table.order.Count;
        }

        /// <summary>The ids of T's table in table order.</summary>
        public long[] GetConfigSidDic<T>() where T : Config
        {
            Table table = FindTable(typeof(T));
            return table == null ? new long[0] : table.order.ToArray();
        }

        /// <summary>Adds every config of T's table to the list, in table order.</summary>
        public void GetConfigDic<T>(List<T> list) where T : Config
        {
            Table table = FindTable(typeof(T));
            if (table == null || list == null)
            {
                return;
            }
            long[] ids = table.order.ToArray();
            for (int i = 0; i < ids.Length; i++)
            {
                list.Add((T)Build(table.rows[ids[i]], null));
            }
        }

        /// <summary>Every config of T's table by id.</summary>
        public Dictionary<long, T> GetConfigDictionary<T>() where T : Config
        {
            Dictionary<long, T> result = new Dictionary<long, T>();
            List<T> list = new List<T>();
            GetConfigDic(list);
            for (int i = 0; i < list.Count; i++)
            {
                result[list[i].id] = list[i];
            }
            return result;
        }

        /// <summary>Every config of T's table, in table order.</summary>
        public T[] GetEditorConfigDic<T>() where T : Config
        {
            List<T> list = new List<T>();
            GetConfigDic(list);
            return list.ToArray();
        }

        /// <summary>
        /// Parses one cell text into the type by the table rules (level-varying values by the
        /// extension). The config names the owner in error messages.
        /// </summary>
        public static object ParseConfigField(Config config, string value, Type type, VaryingExtension ex)
        {
            return ConfigValueParser.ParseCell(value, type, ex, config == null ? "ParseConfigField" : config.GetType().Name + " id " + config.id);
        }

        #endregion

        #region Building

        internal object GetConfig(Type type, long id, VaryingExtension ex)
        {
            Row row = FindRow(type, id);
            if (row == null)
            {
                return null;
            }
            return Build(row, ex);
        }

        internal bool IsTableConfig(Config config)
        {
            Row row;
            return config != null && _tableConfigs.TryGetValue(config, out row);
        }

        private Table FindTable(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                Table table;
                if (_tables.TryGetValue(t, out table))
                {
                    return table;
                }
            }
            return null;
        }

        private Row FindRow(Type type, long id)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                Table table;
                Row row;
                if (_tables.TryGetValue(t, out table) && table.rows.TryGetValue(id, out row) && type.IsAssignableFrom(row.type))
                {
                    return row;
                }
            }
            return null;
        }

        private Config Build(Row row, VaryingExtension ex)
        {
            string key = ex == null ? string.Empty : ex.Key;
            Dictionary<string, Config> variants;
            if (!_built.TryGetValue(row, out variants))
            {
                variants = new Dictionary<string, Config>();
                _built[row] = variants;
            }
            Config config;
            if (variants.TryGetValue(key, out config))
            {
                return config;
            }
            config = (Config)ConfigValueParser.CreateInstance(row.type);
            config.id = row.id;
            // Kept before filling, so references that lead back here get this same object.
            variants[key] = config;
            _tableConfigs.AddOrUpdate(config, row);
            _buildDepth++;
            try
            {
                string owner = row.type.Name + " id " + row.id;
                for (int i = 0; i < row.header.Length && i < row.cells.Length; i++)
                {
                    string name = row.header[i];
                    if (name.Length == 0 || name == "id")
                    {
                        continue;
                    }
                    MemberInfo member = ConfigValueParser.FindMember(row.type, name);
                    if (member == null)
                    {
                        continue;
                    }
                    string cell = row.cells[i];
                    if (cell.Trim().Length == 0)
                    {
                        continue;
                    }
                    Type memberType = ConfigValueParser.MemberType(member);
                    object value = ConfigValueParser.ParseCell(cell, memberType, ex, owner + " " + name);
                    if (GetLang != null && member.IsDefined(typeof(LangAssetAttribute), true))
                    {
                        value = ConfigValueParser.Translate(value);
                    }
                    ConfigValueParser.SetMember(config, member, value);
                }
                IVaryingExtensionRef varying = config as IVaryingExtensionRef;
                if (varying != null)
                {
                    varying.VaryingExtension = ex;
                }
                QueueConfigRef(config);
            }
            catch
            {
                variants.Remove(key);
                throw;
            }
            finally
            {
                _buildDepth--;
                if (_buildDepth == 0)
                {
                    FlushConfigRefs();
                }
            }
            return config;
        }

        /// <summary>
        /// Fills the reference list of an IConfigRef config once every config reached from it is
        /// complete (at once when no table build is under way).
        /// </summary>
        internal void QueueConfigRef(object config)
        {
            if (!(config is IConfigRef))
            {
                return;
            }
            _pendingRefs.Add(config);
            if (_buildDepth == 0)
            {
                FlushConfigRefs();
            }
        }

        private void FlushConfigRefs()
        {
            object[] pending = _pendingRefs.ToArray();
            _pendingRefs.Clear();
            for (int i = 0; i < pending.Length; i++)
            {
                ConfigValueParser.FillConfigRef(pending[i]);
            }
        }

        #endregion
    }
}
