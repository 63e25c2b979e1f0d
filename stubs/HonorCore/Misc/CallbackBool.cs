// Replacement of the HonorCore yes/no query delegates (outside framework).
namespace HonorCore.Misc
{
    public delegate bool CallbackBool();

    public delegate bool CallbackBool<T1, T2>(T1 arg1, T2 arg2);
}
