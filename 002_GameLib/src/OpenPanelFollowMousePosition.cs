/*
 * Places a panel at a screen point. Setting MousePosition chooses the panel's pivot corner from
 * the screen half the point lies in, converts the point to world space through the UI camera, and
 * moves the transform there. The panel therefore extends from the point toward the screen centre.
 */
using UnityEngine;

using HonorFore.GUI.AorUI;
using HonorFore.App;
namespace GameLib
{
    public class OpenPanelFollowMousePosition : HonorFore.App.MonoSwitch
    {
        private int m_ScreenWidth;
        private int m_ScreenHeight;
        private RectTransform m_RectTran;
        private Vector3 m_MousePosition;
        public Vector3 MousePosition
        {
            get { return m_MousePosition; }
            set
            {
                m_MousePosition = value;
                UpdataPosition();
            }
        }

        /// <summary>
        /// Unity SDK: Awake is called when the script instance is being loaded.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            // The screen size is captured once here; a later resize is not seen by UpdataPosition.
            m_ScreenWidth = Screen.width;
            m_ScreenHeight = Screen.height;
        }

        private float m_VerticalNormalized = 0.5f;//方向的缩放支点
        private float m_HorizontalNormalized = 0.5f;//方向的缩放支点
        private void UpdataPosition()
        {
            // Integer halves of the screen choose the pivot. On a 1080-wide screen, x = 300 is
            // below 540, so pivot x is 0 and the panel extends to the right of the point.
            if (m_MousePosition.x < m_ScreenWidth / 2)
            {
                m_VerticalNormalized = 0;
            }
            else
            {
                m_VerticalNormalized = 1;
            }
            if (m_MousePosition.y < m_ScreenHeight / 2)
            {
                m_HorizontalNormalized = 0;
            }
            else
            {
                m_HorizontalNormalized = 1;
            }
            // The point is converted at a depth of 50 in front of the UI camera, and the result
            // overwrites the stored value. After setting, the getter returns world coordinates,
            // not the screen position that was set.
            m_MousePosition = AppMain.Instance.GetManager<AorUIManager>().UICamera.ScreenToWorldPoint(new Vector3(m_MousePosition.x, m_MousePosition.y, 50f));
            transform.GetComponent<RectTransform>().pivot = new Vector2(m_VerticalNormalized, m_HorizontalNormalized);
            // Only x and y are applied, so the panel's z becomes 0.
            transform.position = new Vector3(m_MousePosition.x, m_MousePosition.y);
        }
    }
}
