/*
 * Entry window whose buttons are found under the child "Panel" and wired in OnStart. The
 * single-player button opens ARSingleWindow through ShowWindowManager. The close button asks the
 * same manager to close this window by its type. The event and game handlers are empty, so those
 * buttons do nothing.
 */
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
	public class AREnterWindow : AorWindowBase
	{
		//按钮
		private AorButton mBtnSingle;
		private AorButton mBtnEvent;
		private AorButton mBtnGame;
		private AorButton mBtnClose;

		/// <summary>
		/// 窗口加载完成回调
		/// </summary>
		protected override void OnStart()
		{
			base.OnStart();

			var panel = transform.Find("Panel");

			// Listeners are attached only in OnStart, so no click is handled until the window has
			// finished loading.
			mBtnSingle = UIUtils.GetChild<AorButton>(panel, "btn_single", true);
			mBtnSingle.onClick.AddListener(OnClickSingleBtn);

			mBtnEvent = UIUtils.GetChild<AorButton>(panel, "btn_event", true);
			mBtnEvent.onClick.AddListener(OnClickEventBtn);

            mBtnGame = UIUtils.GetChild<AorButton>(panel, "btn_game", true);
            mBtnGame.onClick.AddListener(OnClickGameBtn);
            
            mBtnClose = UIUtils.GetChild<AorButton>(panel, "btn_close", true);
            mBtnClose.onClick.AddListener(OnClickCloseBtn);
		}
		
		/// <summary>
		/// 单人游戏事件
		/// </summary>
		private void OnClickSingleBtn()
		{
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.ARSingleWindow,ELoadType.Default);
		}
		
		/// <summary>
		/// 活动游戏事件
		/// </summary>
		private void OnClickEventBtn()
		{
			
		}
        /// <summary>
        /// 游戏事件
        /// </summary>
        private void OnClickGameBtn()
        {
           
        }
        /// <summary>
        /// 关闭窗口事件
        /// </summary>
        private void OnClickCloseBtn()
        {
            // Closes through the manager using the same window-type key that is used to open
            // windows.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.AREnterWindow);
        }

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}
