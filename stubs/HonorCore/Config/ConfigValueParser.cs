// Replacement of the HonorCore config value parsing (outside framework): turns table cell text into member values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using HonorCore.Mathlib;

namespace HonorCore.Config
{
    /// <summary>
    /// The cell rules of the table text form (TABLES.md): scalars, JSON arrays and objects,
    /// sub-configs by "$type", references by id and level-varying values.
    /// </summary>
    internal static partial class ConfigValueParser
    {
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, Dictionary<string, MemberInfo>> _members = new Dictionary<Type, Dictionary<string, MemberInfo>>();
        private static readonly Dictionary<Type, List<FieldInfo>> _fields = new Dictionary<Type, List<FieldInfo>>();
        private static readonly Dictionary<string, Type> _namedTypes = new Dictionary<string, Type>();

        #region Members

        /// <summary>The field or property of the type (or a base type) with the name; exact case first.</summary>
        public static MemberInfo FindMember(Type type, string name)
        {
            Dictionary<string, MemberInfo> members;
            lock (_members)
            {
                if (!_members.TryGetValue(type, out members))
                {
                    members = new Dictionary<string, MemberInfo>();
                    for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    {
                        foreach (FieldInfo f in t.GetFields(InstanceMembers))
                        {
                            if (!f.Name.StartsWith("<") && !members.ContainsKey(f.Name))
                            {
                                members[f.Name] = f;
                            }
                        }
                        foreach (PropertyInfo p in t.GetProperties(InstanceMembers))
                        {
                            if (p.GetIndexParameters().Length == 0 && !members.ContainsKey(p.Name)
                                && (p.GetSetMethod(true) != null || BackingField(p) != null))
                            {
                                members[p.Name] = p;
                            }
                        }
                    }
                    _members[type] = members;
                }
            }
            MemberInfo member;
            if (members.TryGetValue(name, out member))
            {
                return member;
            }
            foreach (KeyValuePair<string, MemberInfo> pair in members)
            {
                if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Value;
                }
            }
            return null;
        }

        public static Type MemberType(MemberInfo member)
        {
            FieldInfo f = member as FieldInfo;
            return f != null ? f.FieldType : ((PropertyInfo)member).PropertyType;
        }

        public static object GetMember(object target, MemberInfo member)
        {
            FieldInfo f = member as FieldInfo;
            if (f != null)
            {
                return f.GetValue(target);
            }
            PropertyInfo p = (PropertyInfo)member;
            if (p.GetGetMethod(true) != null)
            {
                return p.GetValue(target);
            }
            FieldInfo backing = BackingField(p);
            return backing == null ? null : backing.GetValue(target);
        }

        /// <summary>Sets a field (readonly ones too) or a property (through its backing field when it has no setter).</summary>
        public static void SetMember(object target, MemberInfo member, object value)
        {
            FieldInfo f = member as FieldInfo;
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
            PropertyInfo p = (PropertyInfo)member;
            if (p.GetSetMethod(true) != null)
            {
                p.SetValue(target, value);
                return;
            }
            FieldInfo backing = BackingField(p);
            if (backing != null)
            {
                backing.SetValue(target, value);
            }
        }

        private static FieldInfo BackingField(PropertyInfo p)
        {
            return p.DeclaringType.GetField("<" + p.Name + ">k__BackingField", InstanceMembers);
        }

        /// <summary>Every instance field of the type and its base types.</summary>
        public static List<FieldInfo> AllFields(Type type)
        {
            List<FieldInfo> fields;
            lock (_fields)
            {
                if (!_fields.TryGetValue(type, out fields))
                {
                    fields = new List<FieldInfo>();
                    for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    {
                        fields.AddRange(t.GetFields(InstanceMembers));
                    }
                    _fields[type] = fields;
                }
            }
            return fields;
        }

        /// <summary>A new object of the type: its parameterless constructor (public or not), or a blank one.</summary>
        public static object CreateInstance(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                return ctor.Invoke(null);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        #endregion

        #region Cells

        /// <summary>Parses one cell text into the type.</summary>
        public static object ParseCell(string text, Type type, VaryingExtension ex, string owner)
        {
            if (text == null)
            {
                return DefaultOf(type);
            }
            if (type == typeof(string))
            {
                return Unescape(text);
            }
            string trimmed = text.Trim();
            if (trimmed.Length == 0)
            {
                return DefaultOf(type);
            }
            if (trimmed[0] == '[' || trimmed[0] == '{')
            {
                try
                {
                    using (JsonDocument doc = JsonDocument.Parse(trimmed))
                    {
                        return FromJson(doc.RootElement, type, ex, owner);
                    }
                }
                catch (JsonException e)
                {
                    throw new FormatException("Config " + owner + ": bad JSON '" + trimmed + "': " + e.Message);
                }
            }
            return FromText(trimmed, type, ex, owner);
        }

        /// <summary>A cell that is not JSON: a scalar, an id, or a one-element array or list.</summary>
        private static object FromText(string text, Type type, VaryingExtension ex, string owner)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string) || target == typeof(object))
            {
                return Unescape(text);
            }
            if (target == typeof(bool))
            {
                return ParseBool(text, owner);
            }
            if (target.IsEnum)
            {
                return ParseEnum(text, target, owner);
            }
            if (IsNumeric(target))
            {
                return ParseNumber(text, target, owner);
            }
            if (typeof(Config).IsAssignableFrom(target))
            {
                return Reference(ParseId(text, owner), target, ex, owner);
            }
            Type element = ElementType(target);
            if (element != null)
            {
                IList list = NewList(target, element, 1);
                AddItem(list, target, 0, FromText(text, element, ex, owner));
                return list;
            }
            throw new FormatException("Config " + owner + ": '" + text + "' can't be read as " + type.Name);
        }

        private static object FromJson(JsonElement e, Type type, VaryingExtension ex, string owner)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (e.ValueKind == JsonValueKind.Null || e.ValueKind == JsonValueKind.Undefined)
            {
                return DefaultOf(type);
            }
            if (e.ValueKind == JsonValueKind.Object && IsLevelValue(e))
            {
                double v = LevelValue(e, ex, owner);
                if (target == typeof(object))
                {
                    return v;
                }
                return ParseNumber(v.ToString("R", CultureInfo.InvariantCulture), target, owner);
            }
            if (target == typeof(string))
            {
                if (e.ValueKind == JsonValueKind.String)
                {
                    return e.GetString();
                }
                return e.GetRawText();
            }
            if (target == typeof(bool))
            {
                if (e.ValueKind == JsonValueKind.True)
                {
                    return true;
                }
                if (e.ValueKind == JsonValueKind.False)
                {
                    return false;
                }
                return ParseBool(ScalarText(e), owner);
            }
            if (target.IsEnum)
            {
                return ParseEnum(ScalarText(e), target, owner);
            }
            if (IsNumeric(target))
            {
                return ParseNumber(ScalarText(e), target, owner);
            }
            if (target == typeof(object))
            {
                return PlainJson(e);
            }
            if (target == typeof(Vector2d) && e.ValueKind == JsonValueKind.Array)
            {
                return new Vector2d(Coordinate(e, 0, ex, owner), Coordinate(e, 1, ex, owner));
            }
            if (target == typeof(Vector3d) && e.ValueKind == JsonValueKind.Array)
            {
                return new Vector3d(Coordinate(e, 0, ex, owner), Coordinate(e, 1, ex, owner), Coordinate(e, 2, ex, owner));
            }
            if (IsDictionary(target))
            {
                return ToDictionary(e, target, ex, owner);
            }
            Type element = ElementType(target);
            if (element != null)
            {
                if (e.ValueKind != JsonValueKind.Array)
                {
                    IList single = NewList(target, element, 1);
                    AddItem(single, target, 0, FromJson(e, element, ex, owner));
                    return single;
                }
                int count = e.GetArrayLength();
                IList list = NewList(target, element, count);
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    AddItem(list, target, i, FromJson(item, element, ex, owner + "[" + i + "]"));
                    i++;
                }
                return list;
            }
            if (typeof(Config).IsAssignableFrom(target) && e.ValueKind != JsonValueKind.Object)
            {
                return Reference(ParseId(ScalarText(e), owner), target, ex, owner);
            }
            if (e.ValueKind == JsonValueKind.Object)
            {
                return ToObject(e, target, ex, owner);
            }
            throw new FormatException("Config " + owner + ": " + e.GetRawText() + " can't be read as " + type.Name);
        }

        private static double Coordinate(JsonElement array, int index, VaryingExtension ex, string owner)
        {
            if (index >= array.GetArrayLength())
            {
                return 0;
            }
            return (double)FromJson(array[index], typeof(double), ex, owner);
        }

        /// <summary>A sub-config or other object: "$type" (or the declared type) filled by member names.</summary>
        private static object ToObject(JsonElement e, Type declared, VaryingExtension ex, string owner)
        {
            Type type = declared;
            JsonElement typeName;
            if (e.TryGetProperty("$type", out typeName) && typeName.ValueKind == JsonValueKind.String)
            {
                type = NamedType(typeName.GetString(), declared, owner);
            }
            if (type.IsAbstract || type.IsInterface)
            {
                throw new FormatException("Config " + owner + ": " + declared.Name + " is abstract; give \"$type\"");
            }
            object obj = CreateInstance(type);
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (p.Name == "$type")
                {
                    continue;
                }
                MemberInfo member = FindMember(type, p.Name);
                if (member == null)
                {
                    continue;
                }
                Type memberType = MemberType(member);
                object value;
                if (memberType == typeof(string) && p.Value.ValueKind == JsonValueKind.String)
                {
                    value = Unescape(p.Value.GetString());
                }
                else
                {
                    value = FromJson(p.Value, memberType, ex, owner + "." + p.Name);
                }
                if (ConfigManager.GetLang != null && member.IsDefined(typeof(LangAssetAttribute), true))
                {
                    value = Translate(value);
                }
                SetMember(obj, member, value);
            }
            IVaryingExtensionRef varying = obj as IVaryingExtensionRef;
            if (varying != null)
            {
                varying.VaryingExtension = ex;
            }
            ConfigManager.Instance.QueueConfigRef(obj);
            return obj;
        }

        /// <summary>
        /// A [LangAsset] value with each text (a string, or the strings of arrays and lists of
        /// them) passed through ConfigManager.GetLang.
        /// </summary>
        public static object Translate(object value)
        {
            string text = value as string;
            if (text != null)
            {
                ConfigManager.GetLang(ref text);
                return text;
            }
            IList list = value as IList;
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] is string || list[i] is IList)
                    {
                        list[i] = Translate(list[i]);
                    }
                }
            }
            return value;
        }

        /// <summary>The class named by "$type": a NamedSubConfig name, else a class name, assignable to the declared type.</summary>
        private static Type NamedType(string name, Type declared, string owner)
        {
            string key = declared.FullName + "|" + name;
            Type found;
            lock (_namedTypes)
            {
                if (_namedTypes.TryGetValue(key, out found))
                {
                    return found;
                }
            }
            Type byName = null;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t == null || t.IsAbstract || !declared.IsAssignableFrom(t))
                    {
                        continue;
                    }
                    NamedSubConfigAttribute named = t.GetCustomAttribute<NamedSubConfigAttribute>(false);
                    if (named != null && (named.Name ?? t.Name) == name)
                    {
                        found = t;
                        break;
                    }
                    if (byName == null && t.Name == name)
                    {
                        byName = t;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            found = found ?? byName;
            if (found == null)
            {
                throw new FormatException("Config " + owner + ": no " + declared.Name + " named \"" + name + "\"");
            }
            lock (_namedTypes)
            {
                _namedTypes[key] = found;
            }
            return found;
        }

        private static object Reference(long id, Type type, VaryingExtension ex, string owner)
        {
            object config = ConfigManager.Instance.GetConfig(type, id, ex);
            if (config == null)
            {
                Log.Error("Config " + owner + ": no " + type.Name + " with id " + id);
            }
            return config;
        }

        private static long ParseId(string text, string owner)
        {
            return (long)ParseNumber(text, typeof(long), owner);
        }

        #endregion

        #region Level-varying values

        private static bool IsLevelValue(JsonElement e)
        {
            JsonElement unused;
            return e.TryGetProperty("$lv", out unused) || e.TryGetProperty("$var", out unused);
        }

        /// <summary>
        /// {"$lv":[v1,v2,...]}, {"$lv":{"base":b,"step":s}} or {"$var":id}, with an optional
        /// "dim" naming the entry of LevelVaryingExtension.Lv that holds the level.
        /// </summary>
        private static double LevelValue(JsonElement e, VaryingExtension ex, string owner)
        {
            int dim = 0;
            JsonElement dimElement;
            if (e.TryGetProperty("dim", out dimElement))
            {
                dim = (int)(long)ParseNumber(ScalarText(dimElement), typeof(long), owner);
            }
            int level = 1;
            LevelVaryingExtension lv = ex as LevelVaryingExtension;
            if (lv != null)
            {
                level = lv.GetLevel(dim);
            }
            JsonElement values;
            if (e.TryGetProperty("$lv", out values))
            {
                if (values.ValueKind == JsonValueKind.Array)
                {
                    double[] list = new double[values.GetArrayLength()];
                    int i = 0;
                    foreach (JsonElement item in values.EnumerateArray())
                    {
                        list[i++] = (double)ParseNumber(ScalarText(item), typeof(double), owner);
                    }
                    return ByLevel(list, level, owner);
                }
                if (values.ValueKind == JsonValueKind.Object)
                {
                    double baseValue = 0, step = 0;
                    JsonElement part;
                    if (values.TryGetProperty("base", out part))
                    {
                        baseValue = (double)ParseNumber(ScalarText(part), typeof(double), owner);
                    }
                    if (values.TryGetProperty("step", out part))
                    {
                        step = (double)ParseNumber(ScalarText(part), typeof(double), owner);
                    }
                    return baseValue + step * (level - 1);
                }
                throw new FormatException("Config " + owner + ": bad $lv " + values.GetRawText());
            }
            JsonElement varId = e.GetProperty("$var");
            long id = ParseId(ScalarText(varId), owner);
            ConfigLevelVar levelVar = ConfigManager.Instance.GetConfigFromDic<ConfigLevelVar>(id, null);
            if (levelVar == null)
            {
                throw new FormatException("Config " + owner + ": no ConfigLevelVar with id " + id);
            }
            return ByLevel(levelVar.values, level, owner);
        }

        private static double ByLevel(double[] values, int level, string owner)
        {
            if (values == null || values.Length == 0)
            {
                throw new FormatException("Config " + owner + ": a level-varying value has no values");
            }
            int index = level - 1;
            if (index < 0)
            {
                index = 0;
            }
            if (index >= values.Length)
            {
                index = values.Length - 1;
            }
            return values[index];
        }

        #endregion

        #region Scalars

        private static string ScalarText(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.True:
                    return "true";
                case JsonValueKind.False:
                    return "false";
                default:
                    return e.GetRawText();
            }
        }

        public static bool IsNumeric(Type t)
        {
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return !t.IsEnum;
                default:
                    return false;
            }
        }

        /// <summary>An invariant-culture number as the numeric type (a fraction into a whole type is truncated).</summary>
        public static object ParseNumber(string text, Type type, string owner)
        {
            text = text.Trim();
            NumberStyles whole = NumberStyles.Integer;
            NumberStyles real = NumberStyles.Float;
            CultureInfo c = CultureInfo.InvariantCulture;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Double:
                    double d;
                    if (double.TryParse(text, real, c, out d)) return d;
                    break;
                case TypeCode.Single:
                    float f;
                    if (float.TryParse(text, real, c, out f)) return f;
                    break;
                case TypeCode.Decimal:
                    decimal m;
                    if (decimal.TryParse(text, real, c, out m)) return m;
                    break;
                case TypeCode.UInt64:
                    ulong u;
                    if (ulong.TryParse(text, whole, c, out u)) return u;
                    break;
                default:
                    long l;
                    if (!long.TryParse(text, whole, c, out l))
                    {
                        double realNumber;
                        if (!double.TryParse(text, real, c, out realNumber))
                        {
                            break;
                        }
                        l = (long)realNumber;
                    }
                    return Convert.ChangeType(l, type, c);
            }
            double any;
            if (double.TryParse(text, real, c, out any))
            {
                return Convert.ChangeType(Math.Truncate(any), type, c);
            }
            throw new FormatException("Config " + owner + ": '" + text + "' is not a number");
        }

        private static bool ParseBool(string text, string owner)
        {
            string t = text.Trim();
            if (t == "1" || t.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (t == "0" || t.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            throw new FormatException("Config " + owner + ": '" + text + "' is not a bool");
        }

        private static object ParseEnum(string text, Type type, string owner)
        {
            string t = text.Trim();
            long number;
            if (long.TryParse(t, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return Enum.ToObject(type, number);
            }
            try
            {
                return Enum.Parse(type, t.Replace('|', ','));
            }
            catch (ArgumentException)
            {
                throw new FormatException("Config " + owner + ": '" + text + "' is not a member of " + type.Name);
            }
        }

        /// <summary>Turns the escapes \n, \t, \r and \\ into their characters.</summary>
        public static string Unescape(string text)
        {
            if (text.IndexOf('\\') < 0)
            {
                return text;
            }
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (ch == '\\' && i + 1 < text.Length)
                {
                    char next = text[i + 1];
                    if (next == 'n') { sb.Append('\n'); i++; continue; }
                    if (next == 't') { sb.Append('\t'); i++; continue; }
                    if (next == 'r') { sb.Append('\r'); i++; continue; }
                    if (next == '\\') { sb.Append('\\'); i++; continue; }
                }
                sb.Append(ch);
            }
            return sb.ToString();
        }

        private static object PlainJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return e.GetRawText();
            }
        }

        public static object DefaultOf(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        #endregion

        #region Collections

        /// <summary>The element type of an array or list type; null for other types.</summary>
        public static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType)
            {
                Type def = type.GetGenericTypeDefinition();
                if (def == typeof(List<>) || def == typeof(IList<>) || def == typeof(ICollection<>) || def == typeof(IEnumerable<>) || def == typeof(IReadOnlyList<>))
                {
                    return type.GetGenericArguments()[0];
                }
            }
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return t.GetGenericArguments()[0];
                }
            }
            return null;
        }

        private static IList NewList(Type target, Type element, int count)
        {
            if (target.IsArray)
            {
                return Array.CreateInstance(element, count);
            }
            if (target.IsInterface)
            {
                return (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            }
            return (IList)CreateInstance(target);
        }

        private static void AddItem(IList list, Type target, int index, object item)
        {
            if (target.IsArray)
            {
                list[index] = item;
            }
            else
            {
                list.Add(item);
            }
        }

        private static bool IsDictionary(Type type)
        {
            return type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Dictionary<,>) || type.GetGenericTypeDefinition() == typeof(IDictionary<,>));
        }

        private static object ToDictionary(JsonElement e, Type target, VaryingExtension ex, string owner)
        {
            Type[] args = target.GetGenericArguments();
            IDictionary dict = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(args));
            if (e.ValueKind != JsonValueKind.Object)
            {
                throw new FormatException("Config " + owner + ": " + e.GetRawText() + " is not a JSON object");
            }
            foreach (JsonProperty p in e.EnumerateObject())
            {
                object key = FromText(p.Name, args[0], ex, owner);
                dict[key] = FromJson(p.Value, args[1], ex, owner + "." + p.Name);
            }
            return dict;
        }

        #endregion

        #region References

        /// <summary>
        /// Fills the reference list (a List&lt;Config&gt; field) of an IConfigRef object with every
        /// config reached through its members, depth-first, each once.
        /// </summary>
        public static void FillConfigRef(object owner)
        {
            FieldInfo listField = null;
            foreach (FieldInfo f in AllFields(owner.GetType()))
            {
                if (f.FieldType == typeof(List<Config>))
                {
                    listField = f;
                    break;
                }
            }
            if (listField == null)
            {
                return;
            }
            List<Config> list = listField.GetValue(owner) as List<Config>;
            if (list == null)
            {
                list = new List<Config>();
                listField.SetValue(owner, list);
            }
            list.Clear();
            HashSet<object> visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
            visited.Add(owner);
            CollectRefs(owner, list, visited);
        }

        private static void CollectRefs(object obj, List<Config> list, HashSet<object> visited)
        {
            foreach (FieldInfo f in AllFields(obj.GetType()))
            {
                Type ft = f.FieldType;
                if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || ft == typeof(List<Config>)
                    || typeof(VaryingExtension).IsAssignableFrom(ft) || typeof(Delegate).IsAssignableFrom(ft) || ft == typeof(Type))
                {
                    continue;
                }
                CollectValue(f.GetValue(obj), list, visited);
            }
        }

        private static void CollectValue(object value, List<Config> list, HashSet<object> visited)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return;
            }
            if (!value.GetType().IsValueType && !visited.Add(value))
            {
                return;
            }
            Config config = value as Config;
            if (config != null)
            {
                list.Add(config);
                CollectRefs(config, list, visited);
                return;
            }
            IDictionary dict = value as IDictionary;
            if (dict != null)
            {
                foreach (object item in dict.Values)
                {
                    CollectValue(item, list, visited);
                }
                return;
            }
            IEnumerable items = value as IEnumerable;
            if (items != null)
            {
                foreach (object item in items)
                {
                    CollectValue(item, list, visited);
                }
                return;
            }
            if (IsDataObject(value.GetType()))
            {
                CollectRefs(value, list, visited);
            }
        }

        /// <summary>Objects of the project's own types (sub-configs); framework types are not walked.</summary>
        public static bool IsDataObject(Type type)
        {
            string ns = type.Namespace ?? string.Empty;
            return !type.IsPrimitive && !ns.StartsWith("System") && !ns.StartsWith("Microsoft");
        }

        #endregion
    }
}
