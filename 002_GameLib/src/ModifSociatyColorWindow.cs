/*
 * Lets the player choose a new influence color for their sociaty. OnStart reads the window
 * arguments, shows the sociaty's current color, and fills the scroll list with the color configs
 * that no area already uses. It then wires the buttons. Each swatch reports its clicks back, so
 * selectConfigId and selectColor follow the latest choice. Confirm sends that id to the server. On
 * success it updates the local sociaty data and area color, closes the window, and dispatches two
 * global events so the detail map redraws its colors and influence.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Config;
using HonorCore;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;


namespace GameLib
{
    class ModifSociatyColorWindow : AorWindowBase
    {
        /// <summary>
        /// -1 means nothing has been chosen yet, and SureBtnOnClick refuses to send while it stays
        /// -1.
        /// </summary>
        long selectConfigId = -1;

        Transform mTran;
        Image m_currentSociatyColor;
        MyScrollList m_BottomScrollList;
        AorButton m_SureBtn;
        AorButton m_CloseBtn;

        List<SociatyInfluenceColorConfig> configList;
        Color selectColor;
        SociatyData m_Data;

        List<ModifSociatyColorItem> itemList;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            m_currentSociatyColor = UIUtils.GetChild<Image>(mTran, "root/Top/sociatyColor");
            m_BottomScrollList = UIUtils.GetChild<MyScrollList>(mTran, "root/Bottom/Scroll");
            m_SureBtn = UIUtils.GetChild<AorButton>(mTran, "root/Bottom/okBtn");
            m_CloseBtn = UIUtils.GetChild<AorButton>(mTran, "root/Bg/btn_close");
        }

        protected override void OnStart()
        {
            base.OnStart();
            var message = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.ModifSociatyColorWindow);
            m_Data = message[0] as SociatyData;
            m_currentSociatyColor.color = SociatySystemModel.Inst.MySociatyData.m_InfluenceColor;
            Init();
            InitBtnEvent();
        }

        void Init()
        {
            configList = new List<SociatyInfluenceColorConfig>();
            ConfigManager.Instance.GetConfigDic(configList);
            // 剔除已占用的颜色
            List<long> containselectIdS = MapTownModel.Instance.GetAreaColorList();
            for (int i = 0; i < configList.Count; i++)
            {
                // Stepping i back after a removal keeps the loop on the element that moved into
                // the freed slot; for example, with ids [1,2,3] and 2 taken, index 1 is removed, i
                // returns to 0, and then checks index 1, which now holds 3.
                if (containselectIdS.Contains(configList[i].id))
                {
                    configList.Remove(configList[i]);
                    i--;
                }
            }

            // The count and order of the filtered list decide which config each index in
            // InitColorItem reads.
            m_BottomScrollList.StartUpdataDragInfo(configList.Count, InitColorItem, "TSUprefabs/MiniMapWindow/ColorItem");
        }

        /// <summary>
        /// 初始化Item
        /// </summary>
        void InitColorItem(Transform tran, int index)
        {
            // The component is added only if the row does not already have one, and then fetched
            // again so _Item is never null.
            if (tran.GetComponent<ModifSociatyColorItem>() == null)
            {
                tran.gameObject.AddComponent<ModifSociatyColorItem>();
            }
            ModifSociatyColorItem _Item = tran.GetComponent<ModifSociatyColorItem>();
            // The callback stores the choice and clears every frame; the swatch's own click
            // handler shows its frame after the callback returns, so only the clicked swatch stays
            // marked.
            _Item.Init(configList[index].ShowColor,selectConfigId == configList[index].id, (color) =>
            {
                selectColor = color;
                selectConfigId = configList[index].id;
                for(int j=0;j<itemList.Count;j++)
                {
                    itemList[j].CloseSelectBg();
                }
            });

            if(itemList == null)
            {
                itemList = new List<ModifSociatyColorItem>();
            }
            // Each call appends, and the list is what the selection callback walks to clear
            // frames; CloseSelectBg only hides an object, so repeated entries do no harm.
            itemList.Add(_Item);
        }

        /// <summary>
        /// 初始化按钮监听
        /// </summary>
        void InitBtnEvent()
        {
            UIUtils.JustAddOneButtonEvent(m_SureBtn, SureBtnOnClick);
            UIUtils.JustAddOneButtonEvent(m_CloseBtn, CloseBtnOnClick);
        }

        /// <summary>
        /// 确认按钮
        /// </summary>
        void SureBtnOnClick()
        {
            if (selectConfigId == -1)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("ModifSocitayColor_Not_Select_Tip"));
                return;
            }

            // Local state changes only inside the success callback, so a failed request leaves the
            // old color in place.
            GameNetBase.getNet<SociatySystemNet>().SetSociatyInfluenceColor(selectConfigId, SociatySystemModel.Inst.MySociatyData.Uid, () =>
             {
                 //修改颜色成功
                 SociatySystemModel.Inst.MySociatyData.m_InfluenceColorId = selectConfigId;
                 MapTownModel.Instance.SetSociatyAreaColor(SociatySystemModel.Inst.MySociatyData.Uid, selectConfigId);
                 ShowWindowManager.Instance.CloseUI(Def.eWindowType.ModifSociatyColorWindow);
                 // The new color goes with the event, and the second event passes the current
                 // influence-visibility flag.
                 Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshDetailMapWindowSociatyColor, selectColor);
                 Main.Inst.GlobalEvent.DispatchEvent(eName.OnRefreshDetailMapInfluence,DetailMapMiniModel.Instance.IsShowInfluence);
             });
        }

        void CloseBtnOnClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ModifSociatyColorWindow);
        }

    }
}
