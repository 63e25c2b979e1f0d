/*
 * Shows the strings passed in as this window's first start argument as one block of text, one
 * entry per line, and closes the window through the window manager when its close button is
 * clicked.
 */
using System.Collections.Generic;
using HonorFore.GUI.AorUI.layout;
using Main = GameLib.Main;
using UnityAction = UnityEngine.Events.UnityAction;
using HonorFore.App;

namespace GameLib
{
	/// <summary>
	/// 遍历地图上的 任务点之间 任务点与任务奖励城镇间 逐条提示未完成的任务
	/// </summary>
	class MapTownTaskInfoWindow : AorWindowBase
	{
		private AorWindowBase m_AorWindowBase;

		/// <summary>
		/// The m info list.
		/// </summary>
		private List<string> m_infoList;

		protected override void OnStart()
		{
			base.OnStart();

			m_AorWindowBase = transform.GetComponent<AorWindowBase>();
			// The first start argument is cast directly to a list of strings, so the caller must
			// pass a List<string> in that slot.
			m_infoList = (List<string>)ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapTownTaskInfoWindow)[0];
			InitView();
			var m_CloseBtn = transform.Find("Window#/closeBtn").GetComponent<AorButton>();
			m_CloseBtn.onClick.AddListener(OnClickCloseBtn);
		}

		/// <summary>
		/// Inits the view.
		/// </summary>
		void InitView()
		{
			var mInfo = transform.Find("Window#/Panel/TextPrefab").GetComponent<AorText>();

			string info = "";
			// Joins entries with a newline between them and none after the last: ["a","b","c"]
			// becomes "a\nb\nc", and an empty list gives empty text.
			for (int i = 0; i < m_infoList.Count; ++i)
			{
				info += m_infoList[i];
				if(i != m_infoList.Count-1)
					info += "\n";
			}

			mInfo.text = info;
		}

		/// <summary>
		/// 关闭界面
		/// </summary>
		public void OnClickCloseBtn()
		{
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownTaskInfoWindow);
		}
	}
}
