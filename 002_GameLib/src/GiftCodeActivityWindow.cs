/*
 * Runs a gift-code redemption panel: Start finds the input field and button children and wires the
 * button to send the typed code through ActivityNet, then shows the parsed award reply in an
 * auto-closing window.
 */
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using UnityEngine;
using HonorFore.App;

namespace GameLib
{
	internal class GiftCodeActivityWindow : MonoBehaviour
	{
		private void Awake()
		{
			// SetParent uses this cached transform, so it must not be called before Awake has run.
			this.m_Transform = base.transform;
		}

		private void Start()
		{
			this.m_InputField = this.m_Transform.Find("InputField").GetComponent<AorInputField>();
			this.m_getGiftBtn = this.m_Transform.Find("Btn").GetComponent<AorButton>();
			UIUtils.JustAddOneButtonEvent(this.m_getGiftBtn, delegate()
			{
				// An empty code only shows a short floating message and sends no request.
				if (string.IsNullOrEmpty(this.m_InputField.text))
				{
					PopViewManager.Instance.ShowFloatView(Lang.get("GiftCodeActivityWindow_1", new object[0]), 0.5f, 0f, false);
					return;
				}
				GameNetBase.getNet<ActivityNet>().GetGiftPack(this.m_InputField.text, delegate(ErlArray erlArray)
				{
					GetAwardManager.Instance.ShowGetAwardWindow(PlayerModel.Inst.ParseAward(erlArray, 2), AwardCloseType.AutoClose, null, null, false);
				});
			});
		}

		public void SetActivityShortInfo(ActivityShortInfo info)
		{
			this.m_ActivityShortInfo = info;
			// For example, scriptName "gift" and sid 7 give the object name "gift$7".
			base.gameObject.name = this.m_ActivityShortInfo.scriptName + "$" + this.m_ActivityShortInfo.sid;
		}

		public void SetParent(Transform parent)
		{
			this.m_parent = parent;
			// Passing false keeps local position and rotation rather than world placement.
			this.m_Transform.SetParent(this.m_parent, false);
			this.m_Transform.localScale = Vector3.one;
		}

		private AorButton m_getGiftBtn;

		private AorInputField m_InputField;

		private Transform m_parent;

		private Transform m_Transform;

		private ActivityShortInfo m_ActivityShortInfo;
	}
}
