// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): the UI input dispatcher; there is no
// input here, so it only holds the selected object.
namespace UnityEngine.EventSystems
{
    public partial class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        /// <summary>The last enabled event system (none until one is added to an object).</summary>
        public static EventSystem current
        {
            get { return s_Current; }
            set { s_Current = value; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Current = this;
        }

        protected override void OnDisable()
        {
            if (s_Current == this)
            {
                s_Current = null;
            }
            base.OnDisable();
        }
    }
}
