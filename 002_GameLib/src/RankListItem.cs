/*
 * Fills one row of the rank list from a RankData entry and opens a detail window when the row is
 * tapped. Init looks up the child widgets, stores the entry and draws it. Drawing sets the order
 * cell and its icon, then tints the row whose Order equals the static RankListWindow.SelfRank. It
 * then fills the text columns along a guild (sociaty) branch or a personal branch, depending on
 * the entry's type. Names containing the configured marker string are split onto two lines. A tap
 * asks the server for guild or user details by UID and opens the matching window from the reply.
 */
using System;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;

namespace GameLib
{
	public class RankListItem : MonoSwitch
	{
		AorImage mRankOrderIcon;
		Text mFirstWriting;
		Text mSecondWriting;
		Text mFourthWriting;
		Text mFIfthWriting;

		RankData mRankItemData;
		Image mBG;

		private AorButton mBtn;

		public void Init(RankData data)
		{
			// The marker is read before drawListItem runs because every name-splitting step in
			// both parse methods searches for it.
			mMergeJudgeString = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(0x45L).value;
			mBG = this.transform.Find("BG").GetComponent<Image>();
			mRankOrderIcon = this.transform.Find("Rank123").GetComponent<AorImage>();
			mFirstWriting = this.transform.Find("FirstWriting").GetComponent<Text>();
			mSecondWriting = this.transform.Find("SecondWriting").GetComponent<Text>();
			mFourthWriting = this.transform.Find("FourthWriting").GetComponent<Text>();
			mFIfthWriting = this.transform.Find("FifthWriting").GetComponent<Text>();
			// The button sits on the BG image, so the whole row background is the tap target.
			mBtn = mBG.GetComponent<AorButton>();

			mRankItemData = data;

			UIUtils.JustAddOneButtonEvent(mBtn, OnListItemClick);
			
			drawListItem ();
		}

		protected void drawListItem()
		{
			this.SetRank();
			// SelfRank is set by RankListWindow from the first record of each ranking reply. The
			// row matching the viewer's own rank gets the coloured background, and every other row
			// is reset to white, so a reused row that changes entry does not keep the highlight.
			if(mRankItemData.Order == RankListWindow.SelfRank)
			{
				mBG.color = new Color(0.5f, 0.1f, 1f, 1f);
			}
			else
			{
				mBG.color = new Color(1f, 1f, 1f, 1f);
			}

			if(RankModel.Inst.IsSociatyType(mRankItemData.Type))
			{
				ParseSociatyItemData();
			}
			else
			{
				ParsePersonalItemData();
			}
		}

		private void ParseSociatyItemData()
		{
			SociatyRankData sociatyRankData = mRankItemData as SociatyRankData;

			// Overwrites ReferCount so the value column shows Level for the guild-level ranking
			// and Power for every other guild ranking.
			sociatyRankData.ReferCount = RankModel.Inst.IsSociatyLVType(sociatyRankData.Type) ? sociatyRankData.Level : sociatyRankData.Power;

			int chineseCount = sociatyRankData.Name.IndexOf(mMergeJudgeString);
			string nameStr = sociatyRankData.Name;
			// Inserts a newline right after the first character of the marker's first occurrence.
			// No occurrence (-1) or one at position 0 leaves the name on one line; a marker found
			// at index 4 puts the newline at index 5.
			if(chineseCount > 0)
			{
				nameStr = sociatyRankData.Name.Insert(chineseCount + 1, "\n");
			}

			chineseCount = sociatyRankData.CommanderName.IndexOf(mMergeJudgeString);
			string commanderNameStr = sociatyRankData.CommanderName;
			if(chineseCount > 0)
			{
				commanderNameStr = sociatyRankData.CommanderName.Insert(chineseCount + 1, "\n");
			}

			mFourthWriting.text = commanderNameStr;
			mSecondWriting.text = nameStr;
			mFIfthWriting.text = sociatyRankData.ReferCount.ToString();
		}

		private void ParsePersonalItemData()
		{
			PersonalRankData personalRankData = mRankItemData as PersonalRankData;
			int chineseCount = personalRankData.Name.IndexOf(mMergeJudgeString);
			string nameStr = personalRankData.Name;
			if(chineseCount > 0)
			{
				nameStr = personalRankData.Name.Insert(chineseCount + 1, "\n");
			}
			mSecondWriting.text = nameStr;
			// A personal entry without a guild flag shows the localised not-in-guild text in the
			// fourth column instead of a guild name.
			if(personalRankData.Flag.IsNull())
			{
				mFourthWriting.text = Lang.get("RankList_NotInSociaty");
			}
			else
			{
				chineseCount = personalRankData.SociatyName.IndexOf(mMergeJudgeString);
				string sociatyNameStr = personalRankData.SociatyName;
				if(chineseCount > 0)
				{
					sociatyNameStr = personalRankData.SociatyName.Insert(chineseCount + 1, "\n");
				}
				mFourthWriting.text = sociatyNameStr;
			}
			
			// Unlike the guild branch, the personal branch shows ReferCount exactly as received.
			mFIfthWriting.text = personalRankData.ReferCount.ToString();
		}

		private void SetRank()
		{
			// Orders 1 to 3 load per-rank icons named RankOrder_1 to RankOrder_3 with white text.
			// Any other order, including 0, loads the generic RankOrder icon and uses the muted
			// colour field.
			if(mRankItemData.Order == 1 || mRankItemData.Order == 2 || mRankItemData.Order == 3 )
			{
				mFirstWriting.text = mRankItemData.Order.ToString();
				mFirstWriting.color = Color.white;
				mRankOrderIcon.LoadImage ("Atlas/NewTagIcon/NewTagIconAtlas_RGB", "RankOrder_" + mRankItemData.Order);
			}
			else
			{
				mFirstWriting.text = mRankItemData.Order.ToString();
				mFirstWriting.color = color;
				mRankOrderIcon.LoadImage("Atlas/NewTagIcon/NewTagIconAtlas_RGB", "RankOrder");
			}
			// Resizes the image to whichever sprite was just loaded.
			mRankOrderIcon.SetNativeSize();
		}

		void OnListItemClick()
		{
			if(RankModel.Inst.IsSociatyType(mRankItemData.Type))
			{
				// Guild rows request details by UID as a string. The reply is parsed into a
				// SociatyData built with true and handed to the army group window as its argument.
				GameNetBase.getNet<SociatySystemNet>().GetSociatyOther (mRankItemData.UID.ToString (), (ErlArray erlArray) => {
					
					SociatyData data = new SociatyData (true);
					
					data.ParseOtherData (erlArray);
					
					ShowWindowManager.Instance.OpenUI (Def.eWindowType.ArmyGroupInfoWindow, ELoadType.Default, data);
				});
			}
			else
			{
				CommonModel.Inst.SendFindUserData(mRankItemData.UID, (UserData data) => {
					// The user info window receives the reply plus three false flags packed into
					// one object array.
					ShowWindowManager.Instance.OpenUI (Def.eWindowType.OtherUserInfoView, ELoadType.Default, new object[] {data, false, false, false});
				});
			}
		}

		#region field

		/// <summary>
		/// Empty until Init replaces it with the configured marker.
		/// </summary>
		private string mMergeJudgeString = "";

		readonly Color color = new Color(0.69019604f, 0.67450976f, 0.8f);

		#endregion
	}
}
