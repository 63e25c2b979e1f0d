// Replacement of the HonorCore reflection helpers (outside framework): makes objects from ReflectionData.
using System;

namespace HonorCore.Ref
{
    public static partial class ReflectionUtils
    {
        /// <summary>
        /// Makes an object of data.type with its parameterless constructor (public or not) and
        /// calls SetData with data.args followed by the extra argument.
        /// </summary>
        public static T Create<T>(ReflectionData<T> data, object extra) where T : IReflectionCreatable
        {
            T obj = (T)Activator.CreateInstance(data.type, true);
            object[] all = new object[data.args.Length + 1];
            Array.Copy(data.args, all, data.args.Length);
            all[data.args.Length] = extra;
            obj.SetData(all);
            return obj;
        }
    }
}
