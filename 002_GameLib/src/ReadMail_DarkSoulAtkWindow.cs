/*
 * Shows a mail with a DarkSoul ranking result: the player's own rank rows, any extra box rewards,
 * and a full ranking table. OnAwake caches widgets. OnStart takes MailData from StartArgs[0] and
 * builds the view, reading the mail's ErlArray content at fixed indices. Delete is refused while
 * AttachmentState is 1. Otherwise MailModel deletes the mail, DeletMail is broadcast with it, and
 * the window closes.
 */
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
	public class ReadMail_DarkSoulAtkWindow : AorWindowBase
	{
		private AorButton m_BtnDelet;
		private MailData m_currentMailData;
		private Transform m_Transform;
		private AorText m_AttackTitle;

		#region MyScrollList
		private MyScrollList m_MyScrollRank;
		private List<string> m_MyAttackStrList = new List<string>();
		//人物主角战斗力
		private string MyAttackItemPath = "TSUprefabs/MailView/MyAttackItem";

		//奖励界面
		private Transform myKillAwardGrid;
		#endregion

		#region 暗启活动战斗力排行
		//暗骑启动战斗力排行列表
		private Transform darkSoulRankGrid;
		/// <summary>
		/// Template row in the rank grid, cloned once for the header and once per ranker.
		/// </summary>
		private GameObject darkSoulRankItem;
		#endregion
		// Use this for initialization
		public override void OnAwake()
		{
			base.OnAwake();
			m_Transform = transform;
			m_AttackTitle = m_Transform.Find("Window#/Panel/Content/text_MailTitle").GetComponent<AorText>();
			m_MyScrollRank = m_Transform.Find("Window#/Panel/Content/MyAttackRank/ScrollList").GetComponent<MyScrollList>();
			myKillAwardGrid = m_Transform.Find("Window#/Panel/Content/MyAwardItems/Panel");
			darkSoulRankGrid = m_Transform.transform.Find("Window#/Panel/Content/AllAttackRank/ScrollList/Panel");
			darkSoulRankItem = darkSoulRankGrid.Find("DarkSoulRankItem").gameObject;
			m_BtnDelet = m_Transform.Find("Window#/UpTitle/BtnDelet").GetComponent<AorButton>();
		}

		protected override void OnStart()
		{
			base.OnStart();
			AorButton CloseBtn = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
			CloseBtn.onClick.AddListener(Close);

			// StartArgs[0] has to be a MailData; the as cast yields null for anything else, and
			// InitView reads from it immediately.
			m_currentMailData = GetComponent<AorWindowBase>().StartArgs[0] as MailData;
			InitView();
		}

		private void Close()
		{
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.ReadMail_DarkSoulAtkWindow);
		}

		private void InitView()
		{
			Text sendTime = m_Transform.Find("Window#/UpTitle/SendTime").GetComponent<Text>();
			Text senderName = m_Transform.Find("Window#/UpTitle/SenderNameBack/SenderName").GetComponent<Text>();
			sendTime.text = TimeUtils.GetTimeDescExtra(m_currentMailData.StartTime);
			senderName.text = ColorTools.HandlerTextAddColor(Color.red, Lang.get("System"));
			//删除
			m_BtnDelet.onClick.RemoveAllListeners();
			m_BtnDelet.onClick.AddListener(delegate
			{
				// AttachmentState 1 blocks deletion and shows a short float hint instead.
				if (m_currentMailData.AttachmentState.Equals(1))
				{
					PopViewManager.Instance.ShowFloatView(Lang.get("MailItem_1"), 0.5f);
				}
				else
				{
					List<MailData> _list = new List<MailData>();
					_list.Add(m_currentMailData);
					MailModel.Instance.Delet(_list, delegate
					{
						// The deleted list is broadcast before the window closes, so listeners
						// receive the same list that was passed to Delet.
						Main.Inst.GlobalEvent.DispatchEvent(eName.DeletMail, _list);
						Close();
					});
				}
			});
			InitRankPanel();
		}

		private void OnJumpClick(string link)
		{
			ChatModel.Instance.OnClickSpecFuntion(link);
			Close();
		}

		/// <summary>
		/// 战斗力排行
		/// </summary>
		private void InitRankPanel()
		{
			m_AttackTitle.text=m_currentMailData.GetMailTitle(true);
			m_MyAttackStrList = new List<string> { Lang.get("MyAttackRank_5"),
													Lang.get("MyAttackRank_6"),
												   Lang.get("MyAttackRank_7") };
			// Expected content layout: Content[1] is the data array and its [3] is the rank block.
			// Rank block [0] is the player's own entry, with the rank at [0] and a second value at
			// [1]. Rank block [1] is the ranker list, each entry holding a name at [0] and a score
			// at [1].
			ErlArray _data = (m_currentMailData.Content as ErlArray).Value[1] as ErlArray;
			ErlArray _myRank = _data.Value[3] as ErlArray;
			int rankNum = StringUtils.Str2Int((_myRank.Value[0] as ErlArray).Value[0].GetValueString());

			//额外箱子奖励加载
			var awardItem = myKillAwardGrid.Find("BagItem").gameObject;
			// The BagItem template stays hidden; only its clones appear as reward items.
			awardItem.SetActive(false);
		    
			List<AwardData> extAwardList = ActivityModel.Inst.GetDarkSoulAwardBoxNum(false);
			string title;
			// When Result is 1 or there are no extra boxes, no items are added and the title gets
			// an extra appended string. Otherwise one ItemPref is cloned per award.
			if (m_currentMailData.Result == 1 || extAwardList == null || extAwardList.Count==0)//如果是击败
			{
				title = Lang.get("KillAward")+Lang.get("BattleReportView_42");
			}
			else
			{
				for (int i = 0; i < extAwardList.Count; i++)
				{
					ItemPref get = UIUtils.AddChild(awardItem, myKillAwardGrid, true).GetComponent<ItemPref>();
					get.SetData(extAwardList[i], false);
					get.SetSelect(false, false);
				}

				title = Lang.get("KillAward");
			}
			m_Transform.Find("Window#/Panel/Content/MyAwardItems/titleText").GetComponent<AorText>().text = title;


			// The list always has three rows: row 0 shows rankNum, row 1 the second value of the
			// player's own entry, and row 2 the first box count GetDarkSoulAwardBoxNum returns for
			// rankNum.
			m_MyScrollRank.StartUpdataDragInfo(m_MyAttackStrList.Count, delegate (Transform _trs, int _num)
			{
				AorText itemTitle = _trs.Find("Title").GetComponent<AorText>();
				itemTitle.text = m_MyAttackStrList[_num];
				AorText num = _trs.Find("Num").GetComponent<AorText>();
				switch (_num)
				{
					case 0:
						num.text = rankNum.ToString();
						break;
					case 1:
						num.text = (_myRank.Value[0] as ErlArray).Value[1].GetValueString();
						break;
					case 2:
						//奖励箱子数量
						num.text = ActivityModel.Inst.GetDarkSoulAwardBoxNum(true, rankNum)[0].num.ToString();
						break;
					default:
						break;
				}
			}, MyAttackItemPath, 0);


			ErlType[] _rankers = (_myRank.Value[1] as ErlArray).Value;
			// Runs one more time than there are rankers: i 0 is the header, and each i ≥ 1 shows
			// ranker i − 1 with displayed rank i. Example: 3 rankers give 4 rows, the header plus
			// ranks 1–3, each with its box count looked up by rank.
			for (int i =0 ;i<_rankers.Length+1;i++)
			{
				GameObject item = UIUtils.AddChild(darkSoulRankItem, darkSoulRankGrid);
				item.transform.SetParent(darkSoulRankGrid);
				AorText rank = item.transform.Find("Rank").GetComponent<AorText>();
				AorText name = item.transform.Find("Name").GetComponent<AorText>();
				AorText score = item.transform.Find("Score").GetComponent<AorText>();
				AorText awardNum = item.transform.Find("AwardBoxNum").GetComponent<AorText>();
				if (i == 0)
				{
					rank.text = Lang.get("RankTitle_2");
					name.text = Lang.get("RankTitle_3");
					score.text = Lang.get("RankTitle_4");
					awardNum.text = Lang.get("RankTitle_5");
				}
				else
				{
					ErlArray rankerData = _rankers[i-1] as ErlArray;
					rank.text = i.ToString();
					name.text = rankerData.Value[0].GetValueString();
					score.text = rankerData.Value[1].GetValueString();
					awardNum.text = ActivityModel.Inst.GetDarkSoulAwardBoxNum(true, i)[0].num.ToString();
				}
			}
		}


	}
}
