/*
 * Shows the item pool for two lottery types in a window with two tabs and a scroll list. OnAwake
 * finds the close button, the list and the tab manager by their child paths. OnStart sets up and
 * builds the tabs and hooks up the close button. When a tab is switched, its index is mapped to a
 * lottery type, that type's pool item ids are read from LotteryModel, and the ids are passed to
 * the list. The list then calls InitAwardPoolItem for each row. The id list is kept in allAwardIDs
 * so the row callback can read it by index.
 */
using UnityEngine;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Config;
using System.Collections.Generic;
using HonorFore.App;
/// <summary>
/// 描述：奖池预览界面
/// </summary>
namespace GameLib
{
    public class LotteryAwardPoolPreviewView : AorWindowBase
    {
        /// <summary>
        /// 关闭按钮
        /// </summary>
        private AorButton mClose;
        /// <summary>
        /// 列表
        /// </summary>
        private MyScrollList mScrollList;
        /// <summary>
        /// 页签
        /// </summary>
        private PageTagManager mPage;
        /// <summary>
        /// 页签名字列表
        /// </summary>
        private List<string> nameList = new List<string>();
        //页签未选中图片名字列表
        private List<string> m_unselectedIconNameList;
        //页签选中时图片名字列表
        private List<string> m_selectedIconNameList;

        /// <summary>
        /// 所有道具列表
        /// </summary>
        List<long> allAwardIDs;
        //当前点击的页签id
        LotteryType curLotteryType = LotteryType.Hero_CoinLottery;
        //抽奖类型列表
        List<LotteryType> typelist = new List<LotteryType>() { LotteryType.Hero_CoinLottery, LotteryType.Hero_GoldLottery };


        public override void OnAwake()
        {
            base.OnAwake();
            mClose = UIUtils.GetChild<AorButton>(this.transform, "root/Background/closeBtn/close");
            mScrollList = UIUtils.GetChild<MyScrollList>(this.transform, "root/scrollList");
            mPage = UIUtils.GetChild<PageTagManager>(this.transform, "root/RightPageTagPref");
        }
        private void CloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.LotteryAwardPoolPreviewView);
        }

        /// <summary>
        /// The icon lists line up by index with typelist. Tab 0 uses UnMoney/Money and maps to
        /// Hero_CoinLottery. Tab 1 uses UnDiamond/Diamond and maps to Hero_GoldLottery.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            //添加页签名字
            nameList = new List<string>() { "", "" };
            m_unselectedIconNameList = new List<string>() { "UnMoney", "UnDiamond" };
            m_selectedIconNameList = new List<string>() { "Money", "Diamond" };
            mPage.needInitCallBack = true;
            mPage.IconAtlasPath = "Atlas/LotteryAtlas/RGBA/LotteryAtlas_RGBA";
            mPage.IconAtlasMatPath = "Atlas/LotteryAtlas/RGBA/LotteryAtlasMat";
            //页签初始化
            mPage.InitData(nameList, m_unselectedIconNameList, m_selectedIconNameList, OnChangeTagIndex, null, new Vector2(1f, -107f), 0, false, "Atlas/LotteryAtlas/RGBA/LotteryAtlas_RGBA", "Atlas/LotteryAtlas/RGBA/LotteryAtlasMat");
            mClose.onClick.AddListener(CloseClick);
        }
        /// <summary>
        /// 页签切换
        /// </summary>
        private void OnChangeTagIndex(int index, GameObject o1, GameObject o2)
        {
            // The tab index is used directly as an index into typelist, so the number of tabs
            // built from the name and icon lists must stay equal to typelist's two entries.
            curLotteryType = typelist[index];
            allAwardIDs = LotteryModel.Instance.GetData(curLotteryType).GetAwardPoolItemIds();
            InitData(allAwardIDs, true);
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        void InitData(List<long> list, bool isRelod)
        {
            allAwardIDs = list;
            // Builds one row per id, each from the BagItem prefab, and InitAwardPoolItem fills
            // each row using its row index.
            mScrollList.StartUpdataDragInfo(list.Count, InitAwardPoolItem, "CommRes/Common/Items/BagItem");
        }
        /// <summary>
        /// 初始化列表
        /// </summary>
        void InitAwardPoolItem(Transform _transform, int index)
        {
            // When there are no ids, the row is left unbound.
            if (allAwardIDs == null || allAwardIDs.Count == 0)
            {
                return;
            }
            ItemPref itempref = _transform.GetComponent<ItemPref>();
            // Row index N shows the ItemConfig whose key is the Nth award id in allAwardIDs.
            var model = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(allAwardIDs[index]);
            itempref.SetData(model, true, false);
            itempref.ShowCount(false);
        }

    }
}
