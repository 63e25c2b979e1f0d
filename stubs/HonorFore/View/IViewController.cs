// Stand-in for HonorFore's IViewController (HonorFore.View): what drives an ObjectView. The view
// enables one of its controllers at a time and steps that one each frame.
namespace HonorFore.View
{
    public partial interface IViewController
    {
        ObjectView View { get; set; }

        /// <summary>Called each frame while the controller is the view's active one.</summary>
        void Update();

        /// <summary>Called when the view makes this its active controller.</summary>
        void OnEnable();

        /// <summary>Called when the view stops using this as its active controller.</summary>
        void OnDisable();

        /// <summary>Called when the view is destroyed.</summary>
        void OnDestroy();
    }
}
