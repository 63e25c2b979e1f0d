// Stand-in for Unity's MaskableGraphic (UnityEngine.UI): a graphic that a Mask can clip.
namespace UnityEngine.UI
{
    public abstract partial class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;

        public bool maskable
        {
            get { return m_Maskable; }
            set { m_Maskable = value; }
        }
    }
}
