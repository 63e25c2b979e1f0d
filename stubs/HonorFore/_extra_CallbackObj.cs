// Stand-in for HonorCore's CallbackObj (HonorCore.Misc): a callback that gives back a value of the
// type it takes.
namespace HonorCore.Misc
{
    public delegate T CallbackObj<T>(T value);
}
