/*
 * Keeps a "Mask" child visible while a reference count is above zero. OpenUIMask, and StartOpenUI
 * for windows whose configured type is not TopWindow, raise m_count. CloseUIMask, and OnUIOpened
 * for those same windows, lower it. The count is clamped at 0, so extra decrements never push it
 * negative. StartOpenUI and OnUIOpened pair up through the window name in args[0], looked up in
 * ShowWindowManager's StageConfigDic. All four handlers are subscribed in OnAwake and removed in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorCore;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorFore.Game;
using HonorFore.App;

namespace GameLib
{
	public class UIMaskView : AorWindowBase
	{
		private Transform m_Mask;
		private Transform m_Transform;
		/// <summary>
		/// Outstanding mask requests; it never drops below 0.
		/// </summary>
		private int m_count;

		public override void OnAwake()
		{
			base.OnAwake();

			m_Transform = transform;
			m_Mask = m_Transform.Find("Mask");

			Main.Inst.GlobalEvent.AddEvent(eNameUI.StartOpenUI, StartOpenUI);
			AppMain.Instance.GlobalEvent.AddEvent(GameEvent.SG_OnUIOpened, OnUIOpened, false);

            Main.Inst.GlobalEvent.AddEvent(eNameUI.OpenUIMask, OpenUIMask);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.CloseUIMask, CloseUIMask);
        }

        private void OpenUIMask(params object[] args)
        {
            m_count++;

            if (m_count > 0)
            {
                m_Mask.gameObject.SetActive(true);
            }
        }

        private void CloseUIMask(params object[] args)
        {
            // Example: two opens then three closes give 1, then 0, then -1, which is clamped back
            // to 0 with the mask hidden.
            m_count--;
            if (m_count <= 0)
            {
                m_count = 0;
                m_Mask.gameObject.SetActive(false);
            }
        }

        private void StartOpenUI(params object[] args)
		{
            StageConfig stage = null;

            // Unknown names and TopWindow windows leave the count unchanged, but the mask is still
            // shown if the count is already above zero.
            if (ShowWindowManager.Instance.StageConfigDic.TryGetValue(args[0] as string, out stage))
            {
                // An enum's GetHashCode returns its underlying integer, which is what gets
                // compared with stage.UIViewType.
                if (UIViewType.TopWindow.GetHashCode() != stage.UIViewType)
                {
                    m_count++;
                }
            }
			
			
			if(m_count>0)
			{
				m_Mask.gameObject.SetActive(true);
			}
		}

        private void OnUIOpened(params object[] args)
        {
            StageConfig stage = null;
            if (ShowWindowManager.Instance.StageConfigDic.TryGetValue(args[0] as string, out stage))
            {
                if (UIViewType.TopWindow.GetHashCode() != stage.UIViewType)
                {
                    m_count--;
                }
            }

            // The mask is hidden whenever the count is at or below zero, even if the window just
            // opened was not counted.
            if (m_count <= 0)
            {
                m_count = 0;
                m_Mask.gameObject.SetActive(false);
            }
        }

        protected override void OnDestroy()
		{
            base.OnDestroy();

			Main.Inst.GlobalEvent.RemoveEvent(eNameUI.StartOpenUI, StartOpenUI);
            AppMain.Instance.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIOpened, OnUIOpened);

            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OpenUIMask, OpenUIMask);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CloseUIMask, CloseUIMask);
        }
    }
}
