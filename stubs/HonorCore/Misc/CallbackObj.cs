// Replacement of HonorCore's CallbackObj (HonorCore.Misc, outside framework): a callback that gives back a value of the
// type it takes.
namespace HonorCore.Misc
{
    public delegate T CallbackObj<T>(T value);
}
