using System.Reflection;

namespace GameLib
{
    /// <summary>
    /// Calls by name on an object whose type the caller doesn't know (launcher and SDK components).
    /// A missing method or field does nothing.
    /// </summary>
    public static class ReflectionExtends
    {
        public static object ref_InvokeMethod_Inst_Public(this object obj, string name, object[] args)
        {
            if (obj == null) return null;
            int count = args == null ? 0 : args.Length;
            foreach (MethodInfo method in obj.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (method.Name == name && method.GetParameters().Length == count)
                {
                    return method.Invoke(obj, args);
                }
            }
            return null;
        }

        public static void ref_SetField_Inst_Public(this object obj, string name, object value)
        {
            FieldInfo field = obj == null ? null : obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
            if (field != null) field.SetValue(obj, value);
        }
    }
}
