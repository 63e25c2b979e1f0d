// Stand-in for Unity's CanvasGroup (UnityEngine): alpha and input settings for a UI subtree.
namespace UnityEngine
{
    public sealed partial class CanvasGroup : Behaviour
    {
        /// <summary>
        /// Values are only stored, unlike Unity, where the group also filters raycasts and fades
        /// rendering.
        /// </summary>
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }

        public bool ignoreParentGroups
        {
            get { return m_IgnoreParentGroups; }
            set { m_IgnoreParentGroups = value; }
        }
    }
}
