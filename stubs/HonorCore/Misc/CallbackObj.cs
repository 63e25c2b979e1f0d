// Replacement of HonorCore's CallbackObj (HonorCore.Misc, outside framework): a callback that takes a value
// and gives back a value made from it, as an object.
namespace HonorCore.Misc
{
    public delegate object CallbackObj<T>(T value);
}
