/*
 * Popup that lists the contents gathered by BoxItemInfoModel.OpenPanel and places itself beside
 * the clicked item. OnAwake looks up the child controls, and OnStart wires the close button and
 * fills the scroll list. The scroll list calls RefreshItem for each visible row, reading the
 * model's showDataList by index.
 */
using UnityEngine;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Misc;
using HonorFore.GUI.AorUI;
using HonorFore.App;

namespace GameLib
{
	public class BoxItemInfoWindow:AorWindowBase 
	{

		AorButton m_closeBtn;
		MyScrollList m_MyScrollList;
		RectTransform panel;


		public override void OnAwake()
		{
			base.OnAwake();
			m_closeBtn = transform.Find("closeBtn").GetComponent<AorButton>();
			m_MyScrollList = transform.Find("Panel/ScrollList").GetComponent<MyScrollList>();
			panel = transform.Find("Panel").GetComponent<RectTransform>();
		}

		// Use this for initialization
		protected override void OnStart () 
		{
			base.OnStart();
			UIUtils.JustAddOneButtonEvent(m_closeBtn, OnCloseBtn);
			RefreshPanel();
		}

		void OnCloseBtn()
		{
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.BoxItemInfoWindow);
		
		}


		void RefreshPanel()
		{
			SetShowPosition();
			m_MyScrollList.StartUpdataDragInfo(BoxItemInfoModel.Inst.showDataList.Count, RefreshItem, "CommRes/Common/Items/BagItem");
			
		}

		void RefreshItem(Transform itemTrans, int index)
		{
			itemTrans.localScale = Vector3.one;
			ItemPref pref = itemTrans.GetComponent<ItemPref>();
			pref.SetData(BoxItemInfoModel.Inst.showDataList[index]);
			pref.ShowName(false);
		}


		//定位界面位置
		void SetShowPosition()
		{
			// Converts the stored world position to viewport space (0..1 on each axis) so the
			// panel's pivot can follow the quadrant the item lies in. For example, (0.8, 0.7)
			// takes the x > 0.5, y > 0.5 branch and gets pivot (1,1), so the panel's top-right
			// corner sits on the item and the panel opens toward the screen centre.
			Vector3 pos = Main.Inst.GetManager<HonorFore.GUI.AorUI.AorUIManager>().UICamera.WorldToViewportPoint(BoxItemInfoModel.Inst.itemPos);
			// Only an exact centre hits this check. The x == 0.5 branch below then sets nothing,
			// so pivot (0.5, 0) stands.
			if(pos.x == 0.5f && pos.y == 0.5f)
			{
				panel.pivot = new Vector2(0.5f, 0);
			}

			if(pos.x == 0.5f)
			{
				if(pos.y > 0.5f)
				{
					panel.pivot = new Vector2(1, 0.5f);
				}else if(pos.y < 0.5f)
				{
					panel.pivot = new Vector2(0, 0.5f);
				}
			}
			else if(pos.y == 0.5f)
			{
				if(pos.x > 0.5f)
				{
					panel.pivot = new Vector2(0.5f, 1f);
				}else if(pos.x < 0.5f)
				{
					panel.pivot = new Vector2(0.5f, 0);
				}
			}
			else if(pos.x > 0.5f && pos.y > 0.5f)
			{
				panel.pivot = new Vector2(1,1);
			}else if(pos.x < 0.5f && pos.y > 0.5f)
			{
				panel.pivot = new Vector2(0,1);
			}else if(pos.x < 0.5f && pos.y < 0.5f)
			{
				panel.pivot = new Vector2(0,0);
			}else if(pos.x > 0.5f && pos.y < 0.5f)
			{
				panel.pivot = new Vector2(1,0);
			}
			panel.position = BoxItemInfoModel.Inst.itemPos;
		}
	}


}
