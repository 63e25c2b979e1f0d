// Stand-in for Unity's ContentSizeFitter (UnityEngine.UI): sizes its element to the preferred
// size of what it holds (a Text's text) on the axes set to PreferredSize.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public partial class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained = 0,
            MinSize = 1,
            PreferredSize = 2
        }

        [SerializeField] private FitMode m_HorizontalFit;
        [SerializeField] private FitMode m_VerticalFit;

        public FitMode horizontalFit
        {
            get { return m_HorizontalFit; }
            set { m_HorizontalFit = value; }
        }

        public FitMode verticalFit
        {
            get { return m_VerticalFit; }
            set { m_VerticalFit = value; }
        }

        public virtual void SetLayoutHorizontal()
        {
            Fit(0, m_HorizontalFit);
        }

        public virtual void SetLayoutVertical()
        {
            Fit(1, m_VerticalFit);
        }

        private void Fit(int axis, FitMode mode)
        {
            Text text = GetComponent<Text>();
            if (mode != FitMode.PreferredSize || text == null)
            {
                return;
            }
            RectTransform rect = (RectTransform)transform;
            rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, axis == 0 ? text.preferredWidth : text.preferredHeight);
        }
    }
}
