// Stand-in for Unity's ContentSizeFitter (UnityEngine.UI): sizes its element's height to the
// preferred height of its Text when verticalFit is PreferredSize.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public partial class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained = 0,
            PreferredSize = 2
        }

        [SerializeField] private FitMode m_VerticalFit;

        public FitMode verticalFit
        {
            get { return m_VerticalFit; }
            set { m_VerticalFit = value; }
        }

        /// <summary>The width is left as it is (no horizontal fit is set here).</summary>
        public virtual void SetLayoutHorizontal()
        {
        }

        public virtual void SetLayoutVertical()
        {
            Text text = GetComponent<Text>();
            if (m_VerticalFit == FitMode.PreferredSize && text != null)
            {
                ((RectTransform)transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, text.preferredHeight);
            }
        }
    }
}
