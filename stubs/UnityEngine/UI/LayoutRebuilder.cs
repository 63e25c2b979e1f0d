// Stand-in for Unity's LayoutRebuilder (UnityEngine.UI): lays out a UI element at once.
namespace UnityEngine.UI
{
    public partial class LayoutRebuilder
    {
        /// <summary>Runs the size fitters and layout groups on the element and below it.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null)
            {
                return;
            }
            foreach (ContentSizeFitter fitter in layoutRoot.GetComponentsInChildren<ContentSizeFitter>())
            {
                fitter.SetLayoutHorizontal();
                fitter.SetLayoutVertical();
            }
            foreach (LayoutGroup group in layoutRoot.GetComponentsInChildren<LayoutGroup>())
            {
                group.SetLayoutHorizontal();
                group.SetLayoutVertical();
            }
        }
    }
}
