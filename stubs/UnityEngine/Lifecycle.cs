// Stand-in for Unity's script calls (UnityEngine): finds a behaviour's message methods (Awake,
// Start, Update ... or any named method) by reflection, whatever their access, and calls them;
// an exception thrown by a script is logged and kept for EngineLoop.Exceptions, as Unity logs it
// and goes on with the frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static partial class Lifecycle
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>The most derived method of that name taking no parameter (or, when allowed, one).</summary>
        internal static MethodInfo FindMethod(Type type, string name, bool allowArgument)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, allowArgument ? name + "(arg)" : name);
            MethodInfo method;
            if (!s_Methods.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        int count = m.GetParameters().Length;
                        if (m.Name == name && !m.ContainsGenericParameters && (count == 0 || (allowArgument && count == 1)))
                        {
                            if (method == null || count == 0)
                            {
                                method = m;
                            }
                        }
                    }
                }
                s_Methods[key] = method;
            }
            return method;
        }

        internal static bool Has(MonoBehaviour behaviour, string name)
        {
            return FindMethod(behaviour.GetType(), name, false) != null;
        }

        /// <summary>Calls the message method if the behaviour has one; returns what it returned.</summary>
        internal static object Call(MonoBehaviour behaviour, string name)
        {
            return Invoke(behaviour, FindMethod(behaviour.GetType(), name, false), null);
        }

        /// <summary>Calls a named method that takes no parameter or one (given argument).</summary>
        internal static object CallByName(MonoBehaviour behaviour, string name, object argument)
        {
            return Invoke(behaviour, FindMethod(behaviour.GetType(), name, true), argument);
        }

        private static object Invoke(MonoBehaviour behaviour, MethodInfo method, object argument)
        {
            if (method == null)
            {
                return null;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new object[] { argument };
            try
            {
                return method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return null;
            }
            catch (ArgumentException e)
            {
                // The value does not fit the method's parameter: logged, as Unity logs it.
                Report(e);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            EngineLoop.s_Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void Reset()
        {
            s_Methods.Clear();
        }
    }
}
