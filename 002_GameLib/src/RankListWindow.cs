/*
 * Runs the leaderboard window. A right tab strip picks the category (personal or guild), a top
 * strip picks the metric, and each change requests that ranking from RankModel for a recycling
 * scroll list of RankListItem rows. OnAwake caches widgets; OnStart wires buttons and the
 * RankModelRefresh event, builds both strips, then does the first refresh. Every reply starts with
 * the viewer's own rank record, which is split off into mSelfData and the static SelfRank before
 * the rest becomes mCurRankData. The jump-to-self button scrolls to that rank, first fetching more
 * rows when it lies beyond those loaded.
 */
using System;
using System.Collections.Generic;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using HonorFore.Pool;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib {

	public class RankListWindow : AorWindowBase
	{
		#region  激活页签
		/// <summary>
		/// Kept index-aligned with personTagNmes and armyTagNmes, so a top tab index picks both its
		/// label and its metric.
		/// </summary>
		private List<RankPersonalReferType> personTypeList = new List<RankPersonalReferType>();
		private List<RankArmyGroupReferType> armyTypeList = new List<RankArmyGroupReferType>();
		#endregion
		#region 刷新页面参数
		/// <summary>
		/// Stays true until InitTabS has built both strips, so any RefreshView reached during setup
		/// returns without a request. OnStart's own RefreshView then performs the first load.
		/// </summary>
		private bool mIsFirst = true;
		#endregion
		#region 需要展示的头页签
		private List<string> personTagNmes = new List<string>();
		private List<string> armyTagNmes = new List<string>();
		#endregion
		#region 页面组件
		Text mSelfRankInfo;
		AorButton mSelfGotoBtn;

		Transform mLeftTabS;
		GameObject mLeftTabItemPref;

		PageTagManager mRightPTM;
		PageTagManager mTopPTM;

		GameObject mPersonalHeader;
		Text mPersonTitleRefer;

		GameObject mSociatyHeader;
		Text mSociatyTitleRefer;

		AorButton mRankReferHelpBtn;
		AorButton mRankHelpCloseBtn;
		Text mRankHelpContent;

		Transform mRankContent;

		AorScrollRect mRankViewScrollRect;
		MyScrollList mRankList;

		GameObject mPersonalItemPref;

		GameObject mSociatyItemPref;

		AorButton mCloseBtn;
		#endregion
		#region 数据
		private List<RankType> mALLShowRankType;
		private RankPersonalReferType mSelectPersonalReferType;
		private RankArmyGroupReferType mSelectArmyGroupReferType;
		private int mSelectReferType;
		//说明：mIsParentChangeRefer是一个只能副页面有变化情况下使用的参数
		//描述了父页面切换导致副页面切换造成的副页面数据刷新请求
		/**这个变量的作用场景：
			现在TopTagS的回调函数对于正真执行刷新页面的判断是index的变化，但是在当父页面切换的情况下，如果子页面的之前的index和
			本次要切到的index是一样的话就不会造成回调函数的执行，没有回调函数页面就不会刷新，但是还是需要刷新的，所以用这个变量
			来辅助控制，在父页面切换激活回调函数的情况下回使这个变量为true，回调函数执行到刷新页面的判断是首先判断这个变量如果为true
			则一定执行刷新页面；在当前的选中index发生变化的情况下回使这个变量为false。保证了返回到父页面页面可以重新刷新*/
		private bool mIsParentChangeRefer;
		private RankType mSelectRankType;
		#endregion

		#region 搜索时的 数据
		private SelfRankData mSelfData;
		private List<RankData> mCurRankData;
		#endregion

		//如果列表存在则与index的关系为Rank=index + 1
		// 最大支持300
		public static int SelfRank;
		#region Unity周期
				Transform wind;
		public override void OnAwake ()
		{
			base.OnAwake();
			wind = this.transform.Find("Window#");
			mSelfRankInfo = wind.Find("SelfRankInfo").GetComponent<Text>();
			mSelfGotoBtn = wind.Find("SelfGotoBtn").GetComponent<AorButton>();
			mLeftTabS = wind.Find("LeftTabS").transform;
			mLeftTabItemPref = wind.Find("LeftTabItemPref").gameObject;
			mRightPTM = wind.Find("RightPageTagPref").GetComponent<PageTagManager>();
			mTopPTM = wind.Find("TopPageTagPref").GetComponent<PageTagManager>();
			mPersonalHeader =  wind.Find("GridViewNode/PersonalHeader").gameObject;
			mPersonTitleRefer = mPersonalHeader.transform.Find("Title5").GetComponent<Text>();
			mSociatyHeader =  wind.Find("GridViewNode/SociatyHeader").gameObject;
			mSociatyTitleRefer = mSociatyHeader.transform.Find("Title5").GetComponent<Text>();
			mRankReferHelpBtn = wind.Find("GridViewNode/InfoBtn").GetComponent<AorButton>();
			mRankHelpCloseBtn = base.transform.Find("HelpDesc").GetComponent<AorButton>();
			mRankHelpContent = mRankHelpCloseBtn.transform.Find("View/Content").GetComponent<Text>();
			mRankList = wind.Find("GridViewNode/RankView").GetComponent<MyScrollList>();
			mCloseBtn = wind.Find("Background/closeBtn/close").GetComponent<AorButton>();
		}

		protected override void OnStart ()
		{
			base.OnStart ();
			mCloseBtn.onClick.AddListener (OnCloseClick);
			mRankReferHelpBtn.onClick.AddListener(OnHelpClick);
			mRankHelpCloseBtn.onClick.AddListener(OnHelpCloseBtn);
			mSelfGotoBtn.onClick.AddListener(OnSelfGoToBtn);

			// Paired with RemoveEvent in OnDestroy so the handler does not outlive the window.
			AppMain.Instance.GlobalEvent.AddEvent(eName.RankModelRefresh, RankModelRefresh);

			// InitTabS must come first: it clears mIsFirst and sets the default metrics that
			// RefreshView uses to build the request.
			InitTabS();
			RefreshView();
		}

		void OnCloseClick()
		{
			ShowWindowManager.Instance.CloseUI (Def.eWindowType.RankListWindow);
		}

		void OnHelpClick()
		{
			GameAudioManager.Inst.PlayAudioByID (113);
			string typeStr = "";
			// The help text key is built from the selected metric's enum name, so
			// RankPersonalReferType.Feats reads RankHelpInfo_Feats.
			switch(this.mSelectRankType)
			{
			case RankType.Personal:
				typeStr = Lang.get("RankHelpInfo_" + this.mSelectPersonalReferType.ToString());
				break;
			case RankType.ArmyGroup:
				typeStr = Lang.get("RankHelpInfo_" + this.mSelectArmyGroupReferType.ToString());
				break;
			}
			this.mRankHelpContent.text = typeStr;
			this.mRankHelpCloseBtn.gameObject.SetActive(true);
		}

		void OnHelpCloseBtn()
		{
			GameAudioManager.Inst.PlayAudioByID (102);
			this.mRankHelpCloseBtn.gameObject.SetActive(false);	
		}

		void OnSelfGoToBtn()
		{
			GameAudioManager.Inst.PlayAudioByID (113);
			//实现方法都是先查看自己的排名，
			//如果自己的排名在现有list之外则请求到自己的页面排名
			//然后 设置显示的container为自己的排名
			//self不用是真实的排名
			//首先比较自己的排名 和 当前list数量如果大于则调用函数请求更新页面
			int listCount = this.mCurRankData.Count;
			// mSelfData and mCurRankData are only assigned in RefreshRankContent's reply, which
			// also decides whether this button is shown. For example, with 100 rows loaded and own
			// rank 157, the branch below fetches more rows first.
			if (mSelfData.CurrentRanking > listCount) 
			{
				//计算初断页签再调用对应的区分排名类型
				int serverType = 0;
				string item_path = "";
				switch(this.mSelectRankType)
				{
				case RankType.Personal:

					serverType = GameUtils.RankTypeSConvertToServerType(this.mSelectRankType, this.mSelectPersonalReferType);
					item_path = "TSUprefabs/RankListWindow/PersonalItemPref";
					break;
				case RankType.ArmyGroup:
					serverType = GameUtils.RankTypeSConvertToServerType(this.mSelectRankType, this.mSelectArmyGroupReferType);
					item_path = "TSUprefabs/RankListWindow/SociatyItemPref";
					break;
				}
				// Requests rows starting right after the last loaded one (101 in the example). The
				// rows are appended, the scroll list is rebuilt for the new total, and the view
				// jumps to index 156.
				RankModel.Inst.GetRankListData (serverType, (listCount + 1), 300, (List<RankData> getRankData) => {
					// An empty reply leaves the list and scroll position untouched.
					if (getRankData.Count > 0) {
						this.mCurRankData.AddRange (getRankData);
						this.mRankList.StartUpdataDragInfo (this.mCurRankData.Count, RefreshItem, item_path, 0);
						//设置list的SetItemsShow的开始显示的index为自己要显示的位置
						//排名 -1 = list的第几项
						this.mRankList.ResetItemListShow (this.mSelfData.CurrentRanking - 1, 0f, 0f);
					}
                        
				});
			} else {
				//直接设置SetItemsShow显示的index
				//排名 -1 = list的第几项
				this.mRankList.ResetItemListShow (this.mSelfData.CurrentRanking - 1, 0f, 0f);
			}
		}
		#endregion

		#region 左侧的排行榜页签逻辑
		private void InitTabS()
		{
			InitTopTabS();
			InitRightTabS();
			mIsFirst = false;
		}

		/// <summary>
		/// 初始化按钮对应的集合
		/// </summary>
		private void InitTopTabS()
		{
			// Labels and types are added in the order Enum.GetValues returns, keeping both lists
			// aligned by index.
			foreach(RankPersonalReferType refer in Enum.GetValues(typeof(RankPersonalReferType)))
			{
				if(this.IsNeedShowPersonalType(refer))
				{
					this.personTagNmes.Add(Lang.get("RankPersonalReferType_" + refer.ToString()));
					this.personTypeList.Add(refer);
				}
			}

			foreach(RankArmyGroupReferType refer in Enum.GetValues(typeof(RankArmyGroupReferType)))
			{
				if(this.IsNeedShowSociatyType(refer))
				{
					this.armyTagNmes.Add(Lang.get("RankArmyGroupReferType_" + refer.ToString()));
					this.armyTypeList.Add(refer);
				}
			}
			// Defaults to the first shown metric of each category, so both lists must end up
			// non-empty.
			mSelectPersonalReferType = personTypeList[0];
			mSelectArmyGroupReferType = armyTypeList[0];
		}
		/// <summary>
		/// 根据RankType的类型刷新左侧的排行榜页签
		/// </summary>
		private void RefreshLeftTabS()
		{
			switch(this.mSelectRankType)
			{
			case RankType.Personal:
				// Rebuilding the strip fires OnPersonTopTagChang or OnArmyTopTagChang. That is why
				// OnTagChang sets mIsParentChangeRefer before calling this method.
				this.mTopPTM.needInitCallBack = true;
				this.mTopPTM.InitData (this.personTagNmes, OnPersonTopTagChang,null,new Vector2(160, 1f),0,false, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");
				break;
			case RankType.ArmyGroup:
				this.mTopPTM.needInitCallBack = true;
				this.mTopPTM.InitData (this.armyTagNmes, OnArmyTopTagChang,null,new Vector2(160, 1f),0,false, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");
				break;
			}
		}
		/// <summary>
		/// 个人
		/// </summary>
		/// <param name="index"></param>
		private void OnPersonTopTagChang(int index,GameObject newobj, GameObject old)
		{
			// The index comes from the strip built with personTagNmes, which shares its order with
			// personTypeList.
			this.mSelectPersonalReferType = personTypeList[index];
			this.mSelectReferType = (int)personTypeList[index];
			//说明:如果不是父页面传来传来的切换请求则执行页面刷新请求
			if(!this.mIsParentChangeRefer)
			{
				RefreshView();
			}
			// Clearing the flag after the check suppresses only the one callback caused by a
			// category switch. Later taps on a top tab refresh normally.
			this.mIsParentChangeRefer = false;
		}
		/// <summary>
		/// 军团
		/// </summary>
		/// <param name="index"></param>
		private void OnArmyTopTagChang(int index,GameObject newobj, GameObject old)
		{
			this.mSelectArmyGroupReferType = armyTypeList[index];
			this.mSelectReferType = (int)armyTypeList[index];
			if(!this.mIsParentChangeRefer)
			{
				RefreshView();
			}
			this.mIsParentChangeRefer = false;
		}

		private bool IsNeedShowSociatyType(RankArmyGroupReferType _Type)
		{
			switch(_Type)
			{
			case RankArmyGroupReferType.LV:
			case RankArmyGroupReferType.Power:
            case RankArmyGroupReferType.TotalFightCapacity:
                return true;
			}
			return false;
		}

		private bool IsNeedShowPersonalType(RankPersonalReferType _Type)
		{

			switch(_Type)
			{
			case RankPersonalReferType.Feats:
			case RankPersonalReferType.MaxFightCapacity:
			case RankPersonalReferType.TotalSoldierCapacity:
				return true;
			}
			return false;
		}
			#endregion

			#region 右侧的排行榜页签逻辑

		private void InitRightTabS()
		{
			mALLShowRankType = new List<RankType>();
			System.Array array = System.Enum.GetValues(typeof(RankType));
			for (int i = 0; i < array.Length; i++)
			{
				RankType rankType = (RankType)array.GetValue(i);
				if (IsNeedShowType(rankType))
				{
					mALLShowRankType.Add(rankType);
				}
			}
			List<string> tagsName = new List<string>();
			for (int i = 0; i < mALLShowRankType.Count; i++)
			{
				tagsName.Add(Lang.get("RankType_" + mALLShowRankType[i].ToString()));
			}
			// Icon lists are positional: entry 0 is the personal icon and entry 1 the guild icon.
			// They match the tabs only while mALLShowRankType holds Personal before ArmyGroup.
			List<string> unselect = new List<string>() {
				GameUtils.GetTagIconName(NewTagIconType.Personal, TagState.UnSelect),
				GameUtils.GetTagIconName(NewTagIconType.Guild, TagState.UnSelect)
        };
			List<string> unselect_en = unselect;
			List<string> selected = new List<string>() {
				GameUtils.GetTagIconName(NewTagIconType.Personal, TagState.Select),
				GameUtils.GetTagIconName(NewTagIconType.Guild, TagState.Select)
        };
			List<string> selected_en = selected;
			int findIndex = mALLShowRankType.FindIndex((RankType type) => {
				return type == mSelectRankType;
			});
			// If the current category is not among the shown tabs, the first tab is selected.
			if (findIndex<0)
			{
				findIndex = 0;
			}
			mRightPTM.needInitCallBack = true;
			mRightPTM.IconAtlasPath = "Atlas/NewTagIcon/NewTagIconAtlas_RGB";

			mRightPTM.IconAtlasMatPath = "Atlas/NewTagIcon/NewTagIconMat";
			mRightPTM.InitData(tagsName, unselect_en, selected_en, OnTagChang, null, new Vector2(-1, -117.0f), findIndex,false, "Atlas/NewTagIcon/NewTagIconAtlas_RGB",null);
		}

		void OnTagChang(int index, GameObject newobj, GameObject old)
		{
			mSelectRankType = mALLShowRankType[index];
			// Order matters. Setting the flag first stops the top strip's rebuild callback from
			// refreshing, so the RefreshView below is the single request and uses the new
			// category.
			mIsParentChangeRefer = true;
			RefreshLeftTabS();
			RefreshView();
		}

		bool IsNeedShowType(RankType _Type)
		{
			if (_Type == RankType.Personal || _Type == RankType.ArmyGroup)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 刷新页面
		/// </summary>
		private void RefreshView()
		{
			if (mIsFirst) {
				return;
			}

			RefreshRankTitle();
			RefreshRankContent();
		}

		/// <summary>
		/// 刷新显示自己的排名数据,是否设置激活搜索本人的按钮
		/// </summary>
		private void RefreshSelfRankInfo(SelfRankData _selfData)
		{
			string labelStr = "";
			string countStr = "";
			switch(mSelectRankType)
			{
			case RankType.Personal:
				labelStr = Lang.get("RankList_My") + Lang.get("RankList_Rank");
				// A CurrentRanking of 0 means the viewer is not on this ranking, so the jump
				// button is hidden.
				if (_selfData.CurrentRanking == 0) {
					countStr = Lang.get ("RankList_NotInRank");
					this.mSelfGotoBtn.gameObject.SetActive (false);
				} else {
					countStr = ColorTools.HandlerTextAddColor (ColorTools.Color_NewGreen, _selfData.CurrentRanking.ToString ());
					this.mSelfGotoBtn.gameObject.SetActive (true);
				}
				break;
			case RankType.ArmyGroup:
				labelStr = Lang.get("RankType_ArmyGroup") + Lang.get("RankList_Rank");
				// Guild membership is checked before the ranking value, so a player without a
				// guild always sees the not-in-guild text.
				if (!SociatySystemModel.Inst.HasSociaty ()) {
					countStr = Lang.get ("RankList_NotInSociaty");
					this.mSelfGotoBtn.gameObject.SetActive (false);
				} else if (_selfData.CurrentRanking == 0) {
					countStr = Lang.get ("RankList_NotInRank");
					this.mSelfGotoBtn.gameObject.SetActive (false);
				} else {
					
					countStr = ColorTools.HandlerTextAddColor (ColorTools.Color_NewGreen, _selfData.CurrentRanking.ToString ());
					this.mSelfGotoBtn.gameObject.SetActive (true);

				}
				break;
			}
			this.mSelfRankInfo.text = labelStr + countStr;
		}

		private void RefreshRankTitle()
		{
			if(this.mSelectRankType == RankType.Personal)
			{
				this.mPersonalHeader.SetActive(true);
                this.mSociatyHeader.SetActive(false);
                this.mPersonTitleRefer.text = Lang.get("RankPersonalReferType_" + mSelectPersonalReferType.ToString());
			} else
			{
				this.mPersonalHeader.SetActive(false);
				this.mSociatyHeader.SetActive(true);
				this.mSociatyTitleRefer.text = Lang.get("RankArmyGroupReferType_" + mSelectArmyGroupReferType.ToString());
            }
        }

		void RefreshRankContent()
		{
			int referType = 0;
			string item_path = "";
			switch (mSelectRankType)
			{
			case RankType.Personal:

				referType = GameUtils.RankTypeSConvertToServerType(mSelectRankType, mSelectPersonalReferType);
				item_path = "TSUprefabs/RankListWindow/PersonalItemPref";

				break;
			case RankType.ArmyGroup:
				referType = GameUtils.RankTypeSConvertToServerType(mSelectRankType, mSelectArmyGroupReferType);
				item_path = "TSUprefabs/RankListWindow/SociatyItemPref";

				break;
			}
			// Offset 0 requests a fresh list. The reply's first element is the viewer's own
			// record; a reply of 101 records yields the self record plus 100 rows.
			RankModel.Inst.GetRankListData(referType, 0, 300, (List<RankData> getRankData) => {
				//是查看自己的信息
				mSelfData = getRankData[0] as SelfRankData;
				SelfRank = mSelfData.CurrentRanking;
				RefreshSelfRankInfo(mSelfData);
				// Removing the self record makes index i hold rank i + 1, which OnSelfGoToBtn and
				// RefreshItem both depend on.
				getRankData.RemoveAt(0);
				mCurRankData = getRankData;
					mRankList.StartUpdataDragInfo(mCurRankData.Count, RefreshItem, item_path,0);
			});

		}

		void RefreshItem (Transform Trns, int index)
		{
			// Called by the scroll list for each visible slot with an index below the count passed
			// to StartUpdataDragInfo. A reused slot re-runs Init with its new entry.
			Trns.GetComponent<RankListItem> ().Init (mCurRankData [index]);
		}
		#endregion
		#region unity Panle要处理的事件
		void RankModelRefresh(params object[] _Args)
		{
			// Reloads only the list for the current category and metric; tab selections are kept.
			PopViewManager.Instance.ShowFloatView(Lang.get("RankList_Tip1"), 0.5f, 0f, false);
			RefreshRankContent();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy ();
			AppMain.Instance.GlobalEvent.RemoveEvent(eName.RankModelRefresh, RankModelRefresh);
		}
		#endregion
	}
}
