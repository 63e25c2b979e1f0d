/*
 * Hides a UI particle object while other windows cover the window named by rootName. It does this
 * either by deactivating the object, when m_activeHandle is set, or by moving it to y =
 * short.MaxValue. The global UI opened and closed events drive a counter of covering windows that
 * is hidden while above zero. When rootName is set, Update also recomputes visibility each frame
 * from the current window. Start subscribes to both events and OnDestroy removes them.
 */
using UnityEngine;
using HonorCore.Enent;
using HonorFore.App;
using HonorFore.Game;

namespace GameLib
{
    public class ParticleHideController : MonoSwitch
    {
        private const string FLOATTIP_WINDOW = "FloatTipWindow";
        private const string MASK_WINDOW = "MaskWindow";
        private const string ITEMINFOWINDOW = "ItemInfoWindow";

        public string rootName;

        /// <summary>
        /// (32767, 32767, 32767) is a marker meaning no position has been captured yet, and
        /// OnUIClosed restores the position only once it differs from this marker.
        /// </summary>
        private Vector3 m_oldPostion = new Vector3(32767, 32767, 32767);
        private const short m_positionY = short.MaxValue;
        public bool m_activeHandle = false;
        /// <summary>
        /// Number of qualifying windows opened after this object and not yet closed.
        /// </summary>
        private int count;
        public bool forbidenCount;


        void Start()
        {
            Main.Inst.GlobalEvent.AddEvent(GameEvent.SG_OnUIClosed, OnUIClosed);
            Main.Inst.GlobalEvent.AddEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
            if(LoadingWindow.IsShowLoading)
            {
                // If a loading screen is up at Start, the object starts hidden with a count of 2,
                // so two qualifying close events are needed before it is restored.
                count = 2;
            }
            // The position is captured before any hiding move, so a restore returns the object to
            // where it was placed.
            m_oldPostion = transform.localPosition;
            if(count >= 1)
            {
                if(m_activeHandle)
                {
                    this.gameObject.SetActive(false);
                }
                else
                {
                    this.transform.localPosition = new Vector3(0, m_positionY, 0);
                }
            }
        }

        void Update()
        {
            if(!string.IsNullOrEmpty(rootName))
            {
                string currentWindow = ShowWindowManager.Instance.CurrentWindow.ToString();
                bool flag;
                // Over a tip, item-info or mask window, the object stays visible if rootName is
                // still shown anywhere; otherwise it is visible only when rootName is the current
                // window.
                if(currentWindow == FLOATTIP_WINDOW || currentWindow == ITEMINFOWINDOW || currentWindow == MASK_WINDOW)
                {
                    flag = ShowWindowManager.Instance.InShowUI(rootName);
                }
                else
                {
                    flag = rootName == ShowWindowManager.Instance.CurrentWindow.ToString();
                }
                if(flag)
                {
                    this.transform.localPosition = m_oldPostion;
                }
                else
                {
                    this.transform.localPosition = new Vector3(0, m_positionY, 0);
                }
            }
        }

        public void UseActiveHandle()
        {
            m_activeHandle = true;
        }

        private void OnUIOpened(params object[] args)
        {
            // Unity's overloaded == makes a destroyed component compare equal to null, so a
            // handler that outlives the object exits here.
            if(null == this || forbidenCount)
            {
                return;
            }
            string key = args[0] as string;
            // Events for the object's own window and the three overlay windows never change the
            // count.
            if(key == rootName || key == FLOATTIP_WINDOW || key == ITEMINFOWINDOW || key == MASK_WINDOW)
            {
                return;
            }
            // Example: count 0, open A makes 1 and hides; open B makes 2; close B makes 1 and
            // stays hidden; close A makes 0 and restores.
            count++;
            if(count >= 1)
            {
                if(m_activeHandle)
                {
                    this.gameObject.SetActive(false);
                }
                else
                {
                    this.transform.localPosition = new Vector3(0, m_positionY, 0);
                }
            }
        }

        private void OnUIClosed(params object[] args)
        {
            if(null == this || forbidenCount)
            {
                return;
            }
            string key = args[0] as string;
            if(key == rootName || key == FLOATTIP_WINDOW || key == ITEMINFOWINDOW || key == MASK_WINDOW)
            {
                return;
            }
            // A close with no matching open leaves the count at 0 instead of going negative.
            if(count > 0)
            {
                count--;
                if(count <= 0)
                {
                    if(m_activeHandle)
                    {
                        this.gameObject.SetActive(true);
                    }
                    else
                    {
                        if(m_oldPostion != new Vector3(32767, 32767, 32767))
                        {
                            this.transform.localPosition = m_oldPostion;
                        }
                    }
                }
            }
        }

        void OnDestroy()
        {
            // Both handlers are removed so the global event no longer calls this destroyed object.
            Main.Inst.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIClosed, OnUIClosed);
            Main.Inst.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
        }
    }
}
