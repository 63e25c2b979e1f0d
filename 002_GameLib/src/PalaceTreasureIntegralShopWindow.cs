/*
 * Lets the player spend a palace-treasure activity's integral points on shop items. OnAwake caches
 * the list, the points label and the nodes of the buy sub-panel. OnStart takes the activity data
 * and a close callback from the window's start arguments, draws the view and wires the buttons.
 * RefreshView loads the shop list once through a callback, and the scroll list then calls
 * RefreshItem for each row. A row's buy button opens the sub-panel. There the count stays between
 * 1 and the item's CanBuyCount, and a confirmed purchase goes to the server; the reply updates
 * points, stock and every visible row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;
using GameLib;

namespace GameLib
{
	class PalaceTreasureIntegralShopWindow : AorWindowBase
	{
		AorButton mCloseBtn;
		MyScrollList mScrollList;
		Text mOwnIntegral;

		ActivityDataPalaceTreasure mCurActivityData;
		List<PalaceTreasureShopData> mShopDatas;

		//购买窗口
		GameObject mBuyWindowNode;
		ItemPref mBuyWindowItemPref;
		AorButton mBuyWindowCloseBtn;
		Text mBuyWindowUseNum;
		AorButton mBuyWindowSubBtn;
		AorButton mBuyWindowAddBtn;
		AorButton mBuyWindowBuyBtn;
		Text mBuyWindowNeedCost;

		/// <summary>
		/// The shop entry the buy sub-panel currently shows; it is set only when a row's buy button
		/// opens the panel.
		/// </summary>
		PalaceTreasureShopData mBuyWindowNowData;
		/// <summary>
		/// The quantity in the buy sub-panel; it is reset to 1 each time the panel opens.
		/// </summary>
		int mBuyWindowNowCount = 1;

		HonorCore.Misc.CallBack mCallBack;
		
		public override void OnAwake()
		{
			base.OnAwake();

			mScrollList = transform.Find("ScrollList").GetComponent<MyScrollList>();
			mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
			mOwnIntegral = transform.Find("OwnIntegral").GetComponent<Text>();

			mBuyWindowNode = transform.Find("BuyWindow").gameObject;
			mBuyWindowItemPref = mBuyWindowNode.transform.Find("ItemPref").GetComponent<ItemPref>();
			mBuyWindowCloseBtn = mBuyWindowNode.transform.Find("CloseBtn").GetComponent<AorButton>();
			mBuyWindowUseNum = mBuyWindowNode.transform.Find("Buy/UseBG/UseNum").GetComponent<Text>();
			mBuyWindowSubBtn = mBuyWindowNode.transform.Find("Buy/Btn_Sub").GetComponent<AorButton>();
			mBuyWindowAddBtn = mBuyWindowNode.transform.Find("Buy/Btn_Add").GetComponent<AorButton>();
			mBuyWindowBuyBtn = mBuyWindowNode.transform.Find("Buy/BuyBtn").GetComponent<AorButton>();
			mBuyWindowNeedCost = mBuyWindowBuyBtn.transform.Find("Text").GetComponent<Text>();

		}

		protected override void OnStart()
		{
			base.OnStart();

			var objs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.PalaceTreasureIntegralShopWindow);
			mCurActivityData = objs[0] as ActivityDataPalaceTreasure;
			// This is a direct cast, so a non-null argument of another type throws. A null
			// argument is allowed, because CloseView checks for it.
			mCallBack = (HonorCore.Misc.CallBack)objs[1];

			RefreshView();

			UIUtils.JustAddOneButtonEvent(mCloseBtn, CloseView);

			UIUtils.JustAddOneButtonEvent(mBuyWindowSubBtn, OnBuyWindowSubBtn);
			UIUtils.JustAddOneButtonEvent(mBuyWindowAddBtn, OnBuyWindowAddBtn);
			UIUtils.JustAddOneButtonEvent(mBuyWindowBuyBtn, OnBuyWindowBuyBtn);
			UIUtils.JustAddOneButtonEvent(mBuyWindowCloseBtn, () =>
				{
					mBuyWindowNode.SetActive(false);
				});
		}

		void RefreshView()
		{
			mOwnIntegral.text = Lang.get("PalaceTreaure_Title1", mCurActivityData.OwnedIntegral);

			// The first call has no shop data yet and asks the activity for it asynchronously.
			// Later calls only redraw the rows already built.
			if(mShopDatas == null)
			{
				mCurActivityData.GetShopDatas(_Ret =>
				{
					mShopDatas = _Ret;

					// The row count is fixed here from the loaded list; RefreshItem indexes
					// mShopDatas with the indices the scroll list passes in.
					mScrollList.StartUpdataDragInfo(mShopDatas.Count, RefreshItem);
				});
			}
			else
			{
				mScrollList.RefreshAllShowItem();
			}
		}

		void RefreshItem(Transform _Trans, int _Index)
		{
			var _ItemPref = _Trans.Find("BagItem").GetComponent<ItemPref>();

			var curData = mShopDatas[_Index];
			_ItemPref.SetData(curData.ShopItemData, true, false);

			var limitText = _Trans.Find("Limit").GetComponent<Text>();
			// The limit label appears only while some purchases remain; at zero or below it is
			// blank, and the next lines hide the buy button and show NoStock.
			limitText.text = curData.CanBuyCount > 0 ? Lang.get("TreasurePalace_Limit", curData.CanBuyCount) : "";

			var depositText = _Trans.Find("Deposit/Writing").GetComponent<Text>();
			depositText.text = curData.NeedCostIntegral.ToString();

			var buyBtn = _Trans.Find("BuyBtn").GetComponent<AorButton>();

			var buyBtnText = buyBtn.transform.Find("Writing").GetComponent<Text>();
			buyBtnText.text = curData.CanBuyCount > 0 ? Lang.get("TreasurePalace_Btn_Writing_1") : Lang.get("TreasurePalace_Btn_Writing_2");

			buyBtn.gameObject.SetActive(curData.CanBuyCount > 0);

			_Trans.Find("NoStock").gameObject.SetActive(curData.CanBuyCount <= 0);

			// The closure captures this row's curData, so each row's button opens the sub-panel
			// for its own item.
			UIUtils.JustAddOneButtonEvent(buyBtn, () =>
				{
					// Buying is blocked once the activity is over. The same check repeats in
					// OnBuyWindowBuyBtn because the sub-panel can stay open after this point.
					if(mCurActivityData.ActivityOver)
					{
						PopViewManager.Instance.ShowFloatView(Lang.get("TreasurePalace_Tip3"));
						return;
					}

					mBuyWindowNode.SetActive(true);

					mBuyWindowNowData = curData;

					mBuyWindowItemPref.SetData(mBuyWindowNowData.ShopItemData, true, false);

					mBuyWindowNowCount = 1;

					RefreshAddSubBtnInteractable();
					RefreshBuyWindow();
				});
		}

		void RefreshBuyWindow()
		{
			mBuyWindowUseNum.text = mBuyWindowNowCount.ToString();

			// The total is count times unit cost; for example 3 × 50 = 150, and it is drawn red
			// when it exceeds the points owned, otherwise yellow.
			int needCost = mBuyWindowNowCount * mBuyWindowNowData.NeedCostIntegral;

			Color32 color = needCost > mCurActivityData.OwnedIntegral ? ColorTools.Color_NewRed : Def.YellowColor;

			mBuyWindowNeedCost.text = ColorTools.HandlerTextAddColor(color, needCost.ToString());
		}

		void OnBuyWindowSubBtn()
		{
			mBuyWindowNowCount--;
			RefreshAddSubBtnInteractable();
			RefreshBuyWindow();
		}

		void OnBuyWindowAddBtn()
		{
			mBuyWindowNowCount++;
			RefreshAddSubBtnInteractable();
			RefreshBuyWindow();
		}

		void RefreshAddSubBtnInteractable()
		{
			// Sub is enabled only above 1. Add is enabled only below CanBuyCount; with CanBuyCount
			// 1 both buttons are disabled.
			mBuyWindowSubBtn.interactable = mBuyWindowNowCount > 1;
			mBuyWindowAddBtn.interactable = mBuyWindowNowCount < mBuyWindowNowData.CanBuyCount;
		}

		void OnBuyWindowBuyBtn()
		{
			if(mCurActivityData.ActivityOver)
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("TreasurePalace_Tip3"));
				return;
			}

			// This repeats the affordability test used for the red colour, so an unaffordable
			// total never reaches the server.
			int nowCost = mBuyWindowNowCount * mBuyWindowNowData.NeedCostIntegral;
			if(nowCost > mCurActivityData.OwnedIntegral)
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_achieve_integral_no_enough"));
				return;
			}

			// The entry is kept in a local so that the reply updates the item that was actually
			// bought.
			var tempData = mBuyWindowNowData;

			GameNetBase.getNet<ActivityNet>().PalaceTreasureIntegralBuy(mCurActivityData.sid, (int)mBuyWindowNowData.ShopItemData.sid, mBuyWindowNowCount, 
				_Ret =>
			{
				// nowCost was computed when the request was sent, so the deduction matches the
				// quantity that was requested.
				mCurActivityData.OwnedIntegral -= nowCost;

				var _ItemDatas = PlayerModel.Inst.ParseAward(_Ret, 2);

				tempData.HasBuyCount += mBuyWindowNowCount;

				// Clamps the count into 1..CanBuyCount as it reads after the purchase. For
				// example, CanBuyCount 2 with count 5 gives 2, and CanBuyCount 0 gives 1.
				mBuyWindowNowCount = Math.Max(1, Math.Min(mBuyWindowNowCount, mBuyWindowNowData.CanBuyCount));
				RefreshAddSubBtnInteractable();
				RefreshBuyWindow();
				mScrollList.RefreshAllShowItem();

				mOwnIntegral.text = Lang.get("PalaceTreaure_Title1", mCurActivityData.OwnedIntegral);
				GetAwardManager.Instance.ShowGetAwardWindow(_ItemDatas);

				// With no purchases left, the sub-panel is closed instead of showing a count that
				// cannot be bought.
				if(tempData.CanBuyCount <= 0)
				{
					mBuyWindowNode.SetActive(false);
				}
			});
		}

		void CloseView()
		{
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.PalaceTreasureIntegralShopWindow);

			// The caller's callback runs after the window is closed, and only if one was passed
			// in.
			if(mCallBack != null)
			{
				mCallBack();
			}
		}
	}
}
