// Replacement of the HonorCore reflection data (outside framework): a type to make and the data to give it.
using System;

namespace HonorCore.Ref
{
    /// <summary>
    /// What ReflectionUtils.Create needs to make an object: the concrete type (T or a subclass)
    /// and the first arguments for its SetData.
    /// </summary>
    public partial class ReflectionData<T>
    {
        public readonly Type type;
        public readonly object[] args;

        public ReflectionData(Type type, object[] args)
        {
            if (type == null || !typeof(T).IsAssignableFrom(type))
            {
                throw new ArgumentException("ReflectionData<" + typeof(T).Name + ">: " + type + " is not a " + typeof(T).Name);
            }
            this.type = type;
            this.args = args ?? new object[0];
        }
    }
}
