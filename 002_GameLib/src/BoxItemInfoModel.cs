/*
 * Holds the data a box-contents popup reads. OpenPanel turns an item's contents into showDataList
 * and records the item's screen position, then asks the window manager to open BoxItemInfoWindow
 * asynchronously. The window reads both fields back through the shared Inst singleton.
 */
using UnityEngine;
using System.Collections.Generic;
using HonorCore.Misc;
using BattleSystem;
using Erl = HonorCore.Net.Erl;
using HonorCore.Net;
using HonorFore.Asset;


namespace GameLib
{
	public class BoxItemInfoModel
	{

		static BoxItemInfoModel instance;
		public static BoxItemInfoModel Inst {
			get {
				if(instance == null)
				{
					instance = new BoxItemInfoModel ();
				}
				return instance;
			}
		}



		public	List<ItemData> showDataList = new List<ItemData>();  

		public Vector3 itemPos;

		/// <summary>
		/// Opens the panel.
		/// _ItemData ItemData类型. 里面包含items
		/// </summary>
		/// <param name="_ItemData">_ItemData.</param>
		public void OpenPanel(object _ItemData ,Vector3 _itemPos)
		{
			// Cleared first, so an argument that is not ItemData opens the window with an empty
			// list rather than the previous box's contents.
			showDataList.Clear();
			if(_ItemData is ItemData)
			{
				ItemData itemData = _ItemData as ItemData;
				List<NeedItem> getItemList = new List<NeedItem>();
                GameUtils.AddToNeedItemList(getItemList, itemData.UseItems());
                for (int j = 0; j < getItemList.Count; j++)
				{
                    showDataList.Add(ItemData.GetNewItemData(getItemList[j].sid, null, getItemList[j].NeedCount));
				}
			}
			itemPos = _itemPos;
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.BoxItemInfoWindow, ELoadType.Async);
		}
	
	}
}
