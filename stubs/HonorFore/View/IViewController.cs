// Stand-in for HonorFore's IViewController (HonorFore.View): what drives an ObjectView.
namespace HonorFore.View
{
    public partial interface IViewController
    {
        ObjectView View { get; set; }
    }
}
