/*
 * Lists the guild's totem technologies in a scroll list, along with the IDs of teams that have no
 * totem yet. OnStart takes from the model every tec entry marked as a totem whose level is above
 * zero. InitItem then gathers the teams whose mTotemID is 0 and hands each visible
 * SociatyTotemItem its totem, that team list and this widget. A tip is shown when no totem
 * qualifies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 公会神器
    /// </summary>
    public class SociatyTeamTotemWidget : HonorFore.App.MonoSwitch
    {
        private List<SociatyTecData> totemList = new List<SociatyTecData>();
        private MyScrollList myScroll;
        private string itemPath = "TSUprefabs/SociatySystemView/Item/SociatyTotemItem";
        private AorButton mClose;
        private AorRawImage mBG;
        private GameObject mTips;
        /// <summary>
        /// Cleared and refilled on every InitItem call; the same list object is passed to every
        /// item.
        /// </summary>
        private List<long> teamIdList = new List<long>();

        public override void OnAwake()
        {
            myScroll = UIUtils.GetChild<MyScrollList>(transform, "Window/ScrollList", true);
            mClose = UIUtils.GetChild<AorButton>(transform, "Window/closeBtn", true);
            mBG = UIUtils.GetChild<AorRawImage>(transform, "Window/Background", true);
            mTips = UIUtils.GetChild(transform, "Window/Tips", true).gameObject;
            mClose.onClick.AddListener(CloseClick);
        }

        protected override void OnStart()
        {
            base.OnStart();
            mBG.LoadImage("Texture/Common/bg_common_04");
            var datas = SociatySystemModel.Inst.MySociatyData.SociatyTecDataList;
            for (int i = 0; i < datas.Count; i++)
            {
                if (datas[i].config.isTotem == 1 && datas[i].Lv > 0)
                {
                    totemList.Add(datas[i]);
                }
            }
            InitItem();
        }

        /// <summary>
        /// 初始化神器格子
        /// </summary>
        public void InitItem()
        {
            teamIdList.Clear();
            foreach (var item in SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic.Values)
            {
                if (item.mTotemID == 0)
                {
                    teamIdList.Add(item.TeamID);
                }
            }
            // The scroll list creates items from itemPath and calls back with an index into
            // totemList.
            myScroll.StartUpdataDragInfo(totemList.Count, (tra, index) =>
            {
                SociatyTotemItem item = tra.GetComponent<SociatyTotemItem>();
                item.InitItemInfo(totemList[index], teamIdList, this);
            }, itemPath);

            mTips.SetActive(totemList.Count == 0);
        }

        private void CloseClick()
        {
            Destroy(gameObject);
        }
    }
}
