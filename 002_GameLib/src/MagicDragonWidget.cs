/*
 * Keeps one static current widget shared by all MagicDragonWidget instances. Show hides whichever
 * widget was current and activates this one, while Hide, OnDestroy and CurrentHide all clear the
 * slot.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Net;

namespace GameLib
{
    public class MagicDragonWidget
    {
        // 当前界面控件
        private static MagicDragonWidget m_CurrentWidget;
        // 控件的根对象
        protected GameObject m_Obj;

        public static MagicDragonWidget CurrentWidget
        {
            get { return m_CurrentWidget; }
        }

        // 打开界面显示子控件
        public virtual void Show()
        {
            // Showing the widget that is already current does nothing.
            if (m_CurrentWidget != null && m_CurrentWidget == this)
                return;

            if (m_CurrentWidget != null)
                m_CurrentWidget.Hide();

            m_CurrentWidget = this;

            if (m_Obj != null)
                m_Obj.SetActive(true);
        }

        // 关闭界面隐藏子控件
        public virtual void Hide()
        {
            if (m_Obj != null)
                m_Obj.SetActive(false);

            // The slot is cleared regardless of which widget was current.
            m_CurrentWidget = null;
        }

        // 界面销毁后清除子控件
        public virtual void OnDestroy()
        {
            if (m_Obj != null)
                Object.Destroy(m_Obj);
 
            m_CurrentWidget = null;
        }

        // 特殊处理在关闭界面之前需要隐藏当前界面
        public static void CurrentHide()
        {
            if (m_CurrentWidget != null)
                m_CurrentWidget.Hide();

            m_CurrentWidget = null;
        }
    }
}
