// Stand-in for HonorFore's reflection extension methods (declared in namespace UnityEngine, where
// their callers find them): call a public instance method or set a public instance field by name.
using System;
using System.Reflection;

namespace UnityEngine
{
    public static partial class ReflectionExtends
    {
        private const BindingFlags PublicInstance = BindingFlags.Instance | BindingFlags.Public;

        /// <summary>
        /// Calls the object's public instance method of that name that takes the arguments; returns
        /// what it returned. Nothing is called for a null object or when no such method exists.
        /// </summary>
        public static object ref_InvokeMethod_Inst_Public(this object obj, string methodName, params object[] args)
        {
            if (obj == null)
            {
                return null;
            }
            args = args ?? new object[0];
            foreach (MethodInfo method in obj.GetType().GetMethods(PublicInstance))
            {
                if (method.Name == methodName && !method.ContainsGenericParameters && Fits(method.GetParameters(), args))
                {
                    return method.Invoke(obj, args);
                }
            }
            Debug.LogError(obj.GetType().Name + " has no public method " + methodName + " taking " + args.Length + " argument(s)");
            return null;
        }

        /// <summary>Sets the object's public instance field of that name (nothing for a null object).</summary>
        public static void ref_SetField_Inst_Public(this object obj, string fieldName, object value)
        {
            if (obj == null)
            {
                return;
            }
            FieldInfo field = obj.GetType().GetField(fieldName, PublicInstance);
            if (field == null)
            {
                Debug.LogError(obj.GetType().Name + " has no public field " + fieldName);
                return;
            }
            field.SetValue(obj, value);
        }

        private static bool Fits(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length)
            {
                return false;
            }
            for (int i = 0; i < args.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (args[i] == null ? type.IsValueType && Nullable.GetUnderlyingType(type) == null : !type.IsInstanceOfType(args[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
