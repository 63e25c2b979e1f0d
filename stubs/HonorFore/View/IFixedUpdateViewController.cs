// Stand-in for HonorFore's IFixedUpdateViewController (HonorFore.View): a view controller that its
// view steps on each fixed frame.
namespace HonorFore.View
{
    public partial interface IFixedUpdateViewController : IViewController
    {
        void OnFixedUpdate();
    }
}
