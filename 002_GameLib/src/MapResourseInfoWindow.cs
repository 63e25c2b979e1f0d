/*
 * Shows a resource map tile: name, level, icon, description, output rate with any army collection
 * speed bonus, and occupant. The occupant label opens another player's profile, and a tip button
 * lists collection attribute bonuses. OnStart reads the tile data from this window's own StartArgs
 * and fetches the bonus list once. It then wires the tip button and draws the panel. RefreshPanel
 * and TipBtnOnClick both read that bonus list.
 */
namespace GameLib
{
	using HonorCore.Net.Erl;
	using HonorFore.GUI.AorUI.layout;
	using System.Collections.Generic;
	using System.Text;
	using UnityEngine;
	using UnityEngine.UI;
using HonorFore.App;
using HonorFore.Asset;

	public class MapResourseInfoWindow : AorWindowBase
	{
		Text titleText;
		AorRawImage Icon;
		Text descText;
		AorButton ownerInfoBtn;
		Text ownerInfoText;
		Text outputText;
		RectTransform confirm;
		MapTileResourceData data;
		bool bShow;
		AorText mLvText;
		AorButton mTipBtn;

        List<MileTileAttr> mAttrList;

        Transform mTran;

        public override void OnAwake()
		{
			base.OnAwake();
            mTran = transform;
			confirm = mTran.Find("Confirm").GetComponent<RectTransform>();
            mLvText = UIUtils.GetChild<AorText>(confirm, "lv/Text");
			confirm.Find("btn_close").GetComponent<AorButton>().onClick.AddListener(Close);
			titleText = confirm.Find("Title").GetComponent<Text>();
			var Panel = confirm.Find("Panel");
			Icon = Panel.Find("IconInfo/iconBg/icon").GetComponent<AorRawImage>();
			descText = Panel.Find("IconInfo/ScrollRecet/Info").GetComponent<Text>();
			ownerInfoBtn = Panel.Find("OwnerInfo").GetComponent<AorButton>();
			ownerInfoText = ownerInfoBtn.GetComponent<Text>();
			outputText = Panel.Find("Output").GetComponent<Text>();
            mTipBtn = UIUtils.GetChild<AorButton>(confirm, "attrBtn");
        }

		void Close()
		{
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapResouresInfoWindow);
			// CancelInvoke stops any methods scheduled with Invoke on this MonoBehaviour.
			CancelInvoke();
		}
		protected override void OnStart()
		{
			base.OnStart();
			// Args are read from this component's own StartArgs, not from the window manager.
			var _args = GetComponent<AorWindowBase>().StartArgs;
			data = _args[0] as MapTileResourceData;
            mAttrList = data.GetArmyCollectAddAttr();
            // The tip button is hidden when there are no bonuses, but its handler is still
            // registered below.
            if (mAttrList.Count == 0)
            {
                mTipBtn.gameObject.SetActive(false);
            }
            InitBtnEvent();
            RefreshPanel();
		}

        void InitBtnEvent()
        {
            UIUtils.JustAddOneButtonEvent(mTipBtn, TipBtnOnClick);
        }

        void TipBtnOnClick()
        {
            string title = Lang.get("Map_Info_collect_AttrTitle");
            List<CommonPopTipData.DescData> descDatas = new List<CommonPopTipData.DescData>();
            for (int i = 0; i < mAttrList.Count; i++)
            {
                MileTileAttr item = mAttrList[i];
                CommonPopTipData.DescData tempData = new CommonPopTipData.DescData();
                // A percent bonus takes precedence, so an entry with both values shows only the
                // percent. For example, AddPercent 0.15 passes 15 to the percentage text. An entry
                // with neither value is still added with unset text.
                if (item.AddPercent > 0)
                {
                    string perStr = Lang.get("Common_Percentage", item.AddPercent * 100);
                    perStr = Lang.get("Common_AddNumRe", perStr);

                    tempData.left = Lang.get("ResPointInfoPanel_" + item.source);
                    tempData.right = UIUtils.GetColorRichText(ColorTools.Color_NewGreen, perStr);
                }
                else if (item.AddConstant > 0)
                {
                    string numStr = Lang.get("Common_AddNumRe", item.AddConstant);
                    tempData.left = Lang.get("ResPointInfoPanel_" + item.source);
                    tempData.right = UIUtils.GetColorRichText(ColorTools.Color_NewGreen, numStr);
                }

                descDatas.Add(tempData);
            }

            var onShowTipData = new CommonPopTipData(title, descDatas);

            // The popup receives the tip button's world position, so it opens next to the button.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonPopTipWindow, ELoadType.Sync, onShowTipData, mTipBtn.transform.position);
        }

        void RefreshPanel()
		{
			titleText.text = data.Name;
			Icon.LoadImage(data.UIIconPath);
			descText.text = data.Config.desc;
            mLvText.text = Lang.get("Common_Level_4",data.Lv);
			string outputStr = string.Empty;
			string ownerStr = string.Empty;
			// output is read as [resource type, amount], and the type selects the inline icon.
			var _outsType = (ResType)(int)data.Config.output[0];
			var value = data.Config.output[1];

		    var _icon = BriefTextPicHandler.GetPicString(_outsType);

            StringBuilder tempSb = new StringBuilder();

			tempSb.Append(value.ToString());

            if (mAttrList.Count > 0)
            {
                // The green bonus is appended only when bonuses exist and the type-0 speed
                // addition is positive. For example, 100 with a bonus of 20 shows 100 followed by
                // a green 20 inside the Common_AddNumRe text.
                int speedAddNum = data.GetAmryCollectSpeedAdditionFortype(0);
                if (speedAddNum > 0)
                {
                    tempSb.Append(Lang.get("Common_AddNumRe", UIUtils.GetColorRichText(ColorTools.Color_NewGreen, speedAddNum.ToString())));
                }
            }
            outputStr += Lang.get("Map_Info_collect_speed", _icon + tempSb.ToString());
            
			// Null armyData means the tile is unoccupied and the "no occupant" text is shown.
			if (data.armyData == null)
			{
				ownerStr = Lang.get("Map_Info_occupant", Lang.get("Map_Info_on_occupant"));
			}
			else
			{
				ownerStr = Lang.get("Map_Info_occupant", data.OwnerInfo.Nickname);
			}
			outputText.text = outputStr;
			// ShowLabel runs after the text is set so that it can process the icon markup in the
			// new string.
			BriefTextPicHandler.ShowLabel(outputText, 1.0f);
			ownerInfoText.text = ownerStr;
			var isShowBtn = data.armyData != null && data.armyData.IsMineArmy == false;
			// Replacing the click event removes any old listener. A new one is added only when
			// another player's army holds the tile, so an empty or own tile gives a label that
			// does nothing.
			ownerInfoBtn.onClick = new Button.ButtonClickedEvent();
			if (isShowBtn)
			{
				ownerInfoBtn.onClick.AddListener(() =>
				{
					CommonModel.Inst.SendFindUserDataAndShowView(StringUtils.Str2Long(data.OwnerInfo.uid), false, false, true);
				});
			}
		}
	}
}
