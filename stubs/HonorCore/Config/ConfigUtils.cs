// Replacement of the HonorCore config helpers (outside framework): copies configs and reads, writes and combines member values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using HonorCore.Misc;

namespace HonorCore.Config
{
    public static partial class ConfigUtils
    {
        /// <summary>
        /// Copies configs and reads, writes and combines their members by reflection. DeepCopy
        /// clones each object with MemberwiseClone and then replaces every non-primitive,
        /// non-string field through CopyValue, with a reference-keyed map so an object reached
        /// twice is copied once; configs that ConfigManager built from table rows are returned as
        /// they are. SetConfigValue and ConfigOperator both finish through ConvertTo, which parses
        /// text by the table rules, rebuilds arrays and lists element by element, and otherwise
        /// uses Enum.ToObject or Convert.ChangeType. ConfigOperator computes in double and rounds
        /// for non-floating types: an int 7 divided by 2 gives 3.5, stored as 4.
        /// </summary>
        private static readonly MethodInfo MemberwiseCloneMethod =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// A copy of the config whose arrays, lists and inline sub-configs are copies too, so
        /// changing the copy leaves the original alone. Configs from tables that it references
        /// stay shared (the copy's reference list is a new list of the same configs).
        /// </summary>
        public static T DeepCopy<T>(T config) where T : class
        {
            if (config == null)
            {
                return null;
            }
            return (T)CopyObject(config, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        private static object CopyObject(object source, Dictionary<object, object> copies)
        {
            object done;
            if (copies.TryGetValue(source, out done))
            {
                return done;
            }
            object copy = MemberwiseCloneMethod.Invoke(source, null);
            copies[source] = copy;
            foreach (FieldInfo f in ConfigValueParser.AllFields(source.GetType()))
            {
                if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string))
                {
                    continue;
                }
                object value = f.GetValue(source);
                if (value == null)
                {
                    continue;
                }
                f.SetValue(copy, CopyValue(value, copies));
            }
            return copy;
        }

        private static object CopyValue(object value, Dictionary<object, object> copies)
        {
            if (value == null || value is string || value is Delegate || value is Type || value is VaryingExtension)
            {
                return value;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            Config config = value as Config;
            if (config != null)
            {
                // Table configs are shared; inline sub-configs are copied.
                return ConfigManager.Instance.IsTableConfig(config) ? value : CopyObject(value, copies);
            }
            object done;
            if (!type.IsValueType && copies.TryGetValue(value, out done))
            {
                return done;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array newArray = (Array)array.Clone();
                copies[value] = newArray;
                if (!type.GetElementType().IsPrimitive && type.GetElementType() != typeof(string))
                {
                    for (int i = 0; i < newArray.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), copies), i);
                    }
                }
                return newArray;
            }
            if (value is IList && !type.IsArray && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IList source = (IList)value;
                IList newList = (IList)Activator.CreateInstance(type);
                copies[value] = newList;
                for (int i = 0; i < source.Count; i++)
                {
                    newList.Add(CopyValue(source[i], copies));
                }
                return newList;
            }
            if (value is IDictionary && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary source = (IDictionary)value;
                IDictionary newDict = (IDictionary)Activator.CreateInstance(type);
                copies[value] = newDict;
                foreach (DictionaryEntry entry in source)
                {
                    newDict[entry.Key] = CopyValue(entry.Value, copies);
                }
                return newDict;
            }
            if (type.IsValueType || ConfigValueParser.IsDataObject(type))
            {
                return CopyObject(value, copies);
            }
            return value;
        }

        /// <summary>The value of the field or property with the name.</summary>
        public static object GetConfigValue(object config, string name)
        {
            MemberInfo member = FindMember(config, name);
            return ConfigValueParser.GetMember(config, member);
        }

        /// <summary>
        /// Sets the field or property with the name (readonly fields too). A value of another
        /// type is converted: a list or array into the member's array or list type, a number
        /// into the member's number type, a text by the table rules.
        /// </summary>
        public static void SetConfigValue(object config, string name, object value)
        {
            MemberInfo member = FindMember(config, name);
            ConfigValueParser.SetMember(config, member, ConvertTo(value, ConfigValueParser.MemberType(member)));
        }

        private static MemberInfo FindMember(object config, string name)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }
            MemberInfo member = ConfigValueParser.FindMember(config.GetType(), name);
            if (member == null)
            {
                throw new ArgumentException(config.GetType().Name + " has no member " + name);
            }
            return member;
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            string text = value as string;
            if (text != null)
            {
                return ConfigValueParser.ParseCell(text, type, null, "SetConfigValue");
            }
            Type element = ConfigValueParser.ElementType(type);
            IEnumerable items = value as IEnumerable;
            if (element != null && items != null)
            {
                List<object> all = new List<object>();
                foreach (object item in items)
                {
                    all.Add(ConvertTo(item, element));
                }
                IList result;
                if (type.IsArray)
                {
                    result = Array.CreateInstance(element, all.Count);
                    for (int i = 0; i < all.Count; i++)
                    {
                        result[i] = all[i];
                    }
                }
                else
                {
                    result = (IList)Activator.CreateInstance(type.IsInterface ? typeof(List<>).MakeGenericType(element) : type);
                    for (int i = 0; i < all.Count; i++)
                    {
                        result.Add(all[i]);
                    }
                }
                return result;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }
            return Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The current value combined with the change by the operator, as the current value's
        /// type. Numbers: Replace, Add, Sub, Mul, Div. Strings: Replace, Add (appended). Arrays
        /// and lists: numbers element by element (a one-element change applies to every
        /// element), other elements appended by Add.
        /// </summary>
        public static object ConfigOperator(object current, object change, OperatorUtils.OperatorCode code)
        {
            if (code == OperatorUtils.OperatorCode.Replace || current == null)
            {
                return current == null ? change : ConvertTo(change, current.GetType());
            }
            Type type = current.GetType();
            if (ConfigValueParser.IsNumeric(type))
            {
                double a = Convert.ToDouble(current, CultureInfo.InvariantCulture);
                double b = Convert.ToDouble(change, CultureInfo.InvariantCulture);
                double r = Apply(a, b, code);
                if (type != typeof(double) && type != typeof(float) && type != typeof(decimal))
                {
                    r = Math.Round(r);
                }
                return Convert.ChangeType(r, type, CultureInfo.InvariantCulture);
            }
            if (current is string)
            {
                if (code == OperatorUtils.OperatorCode.Add)
                {
                    return (string)current + change;
                }
                throw new ArgumentException("ConfigOperator: " + code + " can't be applied to text");
            }
            Type element = ConfigValueParser.ElementType(type);
            if (element != null && current is IEnumerable)
            {
                List<object> a = new List<object>();
                foreach (object item in (IEnumerable)current)
                {
                    a.Add(item);
                }
                List<object> b = new List<object>();
                if (change is IEnumerable && !(change is string))
                {
                    foreach (object item in (IEnumerable)change)
                    {
                        b.Add(item);
                    }
                }
                else
                {
                    b.Add(change);
                }
                List<object> result = new List<object>();
                if (ConfigValueParser.IsNumeric(element))
                {
                    for (int i = 0; i < a.Count; i++)
                    {
                        object c = b.Count == 1 ? b[0] : (i < b.Count ? b[i] : null);
                        result.Add(c == null ? a[i] : ConfigOperator(a[i], c, code));
                    }
                }
                else if (code == OperatorUtils.OperatorCode.Add)
                {
                    result.AddRange(a);
                    result.AddRange(b);
                }
                else
                {
                    throw new ArgumentException("ConfigOperator: " + code + " can't be applied to a list of " + element.Name);
                }
                return ConvertTo(result, type);
            }
            throw new ArgumentException("ConfigOperator: " + code + " can't be applied to " + type.Name);
        }

        private static double Apply(double a, double b, OperatorUtils.OperatorCode code)
        {
            switch (code)
            {
                case OperatorUtils.OperatorCode.Add:
                    return a + b;
                case OperatorUtils.OperatorCode.Sub:
                    return a - b;
                case OperatorUtils.OperatorCode.Mul:
                    return a * b;
                case OperatorUtils.OperatorCode.Div:
                    return a / b;
                default:
                    return b;
            }
        }
    }
}
