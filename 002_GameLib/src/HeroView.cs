/*
 * Lists the player's heroes in a recycled scroll list. Owned heroes come first, then piece entries
 * for heroes not yet owned, with five soldier-type tabs to filter the list. The constructor builds
 * three parallel lists indexed by tab: the soldier types, the unselected icon names and the
 * selected icon names. OnStart subscribes to role, bag and window events, every one of which
 * (except OnUIOpened) leads to RefreshView, and OnDestroy removes the same handlers. RefreshView
 * rebuilds both data lists with UpdataRoleData and restarts the scroll list with their combined
 * count. RefreshHeroItem maps each row index first onto owned heroes and then onto pieces.
 */
namespace GameLib
{
    using HonorCore.Config;
    using HonorCore.Enent;
    using HonorCore.Misc;
    using HonorFore.App;
    using HonorFore.GUI.AorUI;
    using HonorFore.GUI.AorUI.layout;
    using HonorFore.Asset;
    using HonorFore.Game;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class HeroView : AorWindowBase
    {
        /// <summary>
        /// Entry i of typeList, m_norIconPath and m_SelectIconPath describe tab i, so all three
        /// must stay the same length and order. m_currentIndex -1 means no tab is highlighted.
        /// </summary>
        public HeroView()
        {
            m_list = new List<ItemPref>();
            m_currentIndex = -1;
            List<SoldierType> typeList = new List<SoldierType>();
            typeList.Add(SoldierType.Attack);
            typeList.Add(SoldierType.Defense);
            typeList.Add(SoldierType.Assault);
            typeList.Add(SoldierType.Shooter);
            typeList.Add(SoldierType.Magic);
            this.typeList = typeList;
            List<string> norIconPath = new List<string>(5);
            norIconPath.Add("Unattacker");
            norIconPath.Add("Undefender");
            norIconPath.Add("Unknight");
            norIconPath.Add("Unarcher");
            norIconPath.Add("Unmagician");
            this.m_norIconPath = norIconPath;
            List<string> selectIconPath = new List<string>(5);
            selectIconPath.Add("attacker");
            selectIconPath.Add("defender");
            selectIconPath.Add("knight");
            selectIconPath.Add("archer");
            selectIconPath.Add("magician");
            this.m_SelectIconPath = selectIconPath;
            mTagList = new List<GameObject>();
        }
      
        private AorButton m_btnClose;
        private Transform m_TabRoot; //  武将分类标签根节点
        private Transform mTabItem;

        private GameObject m_ListPanelForHero;

        private const float cutLineDistance = 60; // 截断线距离
        /// <summary>
        /// The active filter; None shows every type. The last-shown value lets ShowRole skip a
        /// rebuild when nothing changed and it is not forced.
        /// </summary>
        private SoldierType m_RightBtnType = SoldierType.None;
        private SoldierType m_LastRightBtnType = SoldierType.None;

        private List<ItemPref> m_list;
        private int m_currentIndex;
        private MyScrollList m_MyScrollList;
        private RectTransform m_ItemRect;
        private GridLayoutGroup m_ItemGrid;

        private List<SoldierType> typeList;
        /// <summary>
        /// Together these two lists are the scroll list's rows: roles occupy indices 0..Count-1 and
        /// pieces follow them.
        /// </summary>
        private List<RoleData> m_nowRoleDataList;
        private List<HeroPieceData> nowPieceDataList;

        private List<string> m_norIconPath;
        private List<string> m_SelectIconPath;
        private List<GameObject> mTagList;

        private AorButton m_btnSort;
        private UISortData m_nSortData;

        private Transform mTran;

        /*测试数据*/
        int ccccc = 0;

        private int m_nowCount = 0;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;

            m_ListPanelForHero = mTran.Find("ListPanelForHero").gameObject;
            m_ListPanelForHero.SetActive(true);
            m_MyScrollList = m_ListPanelForHero.transform.Find("ScrollList").GetComponent<MyScrollList>();
            m_ItemRect = m_ListPanelForHero.transform.Find("ScrollList/Panel").GetComponent<RectTransform>();
            m_ItemGrid = m_ItemRect.GetComponent<GridLayoutGroup>();
            m_TabRoot = mTran.GetChild("RightPageTagPref");
            mTabItem = mTran.GetChild("RightPageTagPref/Pref");

            m_btnClose = mTran.GetChild<AorButton>("closeBtn");

            //BGM 渐变 
            GameAudioManager.Inst.FadeChangeMainBg(0.5f, 1f);
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Adding and deleting a role both route to DeleteRole, which just forces a refresh.
            AppMain.Instance.GlobalEvent.AddEvent(eName.AddRole, DeleteRole);
            AppMain.Instance.GlobalEvent.AddEvent(eName.DeleteRole, DeleteRole);
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.HeroWindow_Close, OnReceiveHeroWindowClose);
            Main.Inst.GlobalEvent.AddEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
            Main.Inst.GlobalEvent.AddEvent(GameEvent.SG_OnUIClosed, OnUIClosed);
            // Bag changes refresh the list because the piece entries are built from bag items.
            Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemAdd, RefreshNowListAllItem);
            Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemDel, RefreshNowListAllItem);
            WidgetInit();
        }

        public void RefreshNowListAllItem(params object[] objs)
        {
            RefreshView(true);
        }


        /// <summary>
        /// 界面零件初始化
        /// </summary>
        private void WidgetInit()
        {
            //按钮绑定事件
            m_btnClose.onClick.AddListener(CloseView);
            //填充信息
            List<string> strTabs = new List<string>();
            // Tab count follows typeList (five entries), which matches the two icon name lists.
            strTabs.AddRange(GameUtils.GetAllSoldierTypeStr(typeList));
            InitRightTab(strTabs);
            // 红点
            InitTagRedPoint();
            RefreshView();
        }

        /// <summary>
        /// 初始化右侧标签页
        /// </summary>
        /// <param name="strTabs"> 数据池 </param>
        private void InitRightTab(List<string> strTabs)
        {
            for (int i = 0; i < strTabs.Count; i++)
            {
                GameObject item = UIUtils.AddChild(mTabItem.gameObject, m_TabRoot, true);
                AorButton itemButton = item.GetComponent<AorButton>();
                AorImage mUnselectImg = item.transform.Find("UnSelect/Icon").GetComponent<AorImage>();
                AorImage mSelectImg = item.transform.Find("Select/Icon").GetComponent<AorImage>();
                mUnselectImg.LoadImage("Atlas/HeroWindowAtlas_New/RGBA/HeroWindowAtlas_RGBA", m_norIconPath[i], img => {
                    img.SetNativeSize();
                });
                mSelectImg.LoadImage("Atlas/HeroWindowAtlas_New/RGBA/HeroWindowAtlas_RGBA", m_SelectIconPath[i], img => {
                    img.SetNativeSize();
                });
                mTagList.Add(item);
                // The item's name stores its tab index, and the click handler parses it back with
                // ToInt, so renaming these objects would break the tab mapping.
                item.name = i.ToString();
                itemButton.onClick.AddListener(() => {
                    GameAudioManager.Inst.PlayAudioByID(103L);
                    TagClick(item.name.ToInt());
                });
            }
        }
        /// <summary>
        /// tag选择状态 
        /// </summary>
        private void TagClick(int index)
        {
            // Clicking the highlighted tab again sets -1, so no tab shows as selected. Example:
            // tab 2 is highlighted and is clicked again, so every tab shows UnSelect.
            if (index == m_currentIndex)
            {
                m_currentIndex = -1;
            }
            else
            {
                m_currentIndex = index;
            }
            for (int i = 0; i < mTagList.Count; i++)
            {
                GameObject select = mTagList[i].transform.Find("Select").gameObject;
                GameObject unselect = mTagList[i].transform.Find("UnSelect").gameObject;
                if (i == m_currentIndex)
                {
                    select.SetActive(true);
                    unselect.SetActive(false);
                }
                else
                {
                    select.SetActive(false);
                    unselect.SetActive(true);
                }
            }
            // Passes the raw index even when deselecting; OnTagChange toggles m_RightBtnType the
            // same way, which keeps the filter and the highlight in step.
            OnTagChange(index);
        }

        /// <summary>
        /// 接受HeroWindow关闭之后，刷新Heroview界面。
        /// 此情况为进化进阶成功之后关闭Herowindow刷新界面。
        /// </summary>
        private void OnReceiveHeroWindowClose(params object[] objs)
        {
            RefreshView();
        }

        private void OnUIOpened(params object[] args)
        {
        }
        //关闭heropanel时刷新界面
        private void OnUIClosed(params object[] args)
        {
            // args[0] is expected to be the closed window's name, compared against the HeroWindow
            // enum name.
            string name = args[0] as string;
            if (name.Equals(Def.eWindowType.HeroWindow.ToString()))
            {
                RefreshView(true);
            }
        }
        /// <summary>
        /// 关闭
        /// </summary>
        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroView);
        }
        /// <summary>
        /// 界面刷新显示
        /// </summary>
        public void RefreshView(bool bForceFresh = false)
        {
            // Calls ShowRole with forceRefresh true, so a refresh from here always restarts the
            // scroll list even if the filter is unchanged.
            UpdataRoleData(m_RightBtnType);
            ShowRole(m_RightBtnType,true);
        }

        private void ShowRole(SoldierType order , bool forceRefresh = false)
        {
            if (m_LastRightBtnType == order && forceRefresh == false)
                return;
            m_LastRightBtnType = order;
            // Row count is roles plus pieces; the scroll list calls RefreshHeroItem for each row
            // it fills from the HeroListItem template.
            m_MyScrollList.StartUpdataDragInfo(m_nowRoleDataList.Count + nowPieceDataList.Count, RefreshHeroItem, "CommRes/Common/HeroListItem", 0, null, null, true);
        }

        /// <summary>
        /// 通过已有武将Sid返回可招募武将Sid
        /// </summary>
        private List<long> GetPieceId(long[] arraySids, List<RoleData> dataList)
        {
            // Returns the ids of compound configs that match an owned hero (role sid equal to the
            // config id) and have isShow 1. Example: owning a role with sid 5001 where config 5001
            // has isShow 1 adds 5001. UpdataRoleData uses the result to leave owned heroes out of
            // the piece entries.
            List<long> resultId = new List<long>();
            CompoundConfig compoundConfig;
            for (int i = 0; i < arraySids.Length; i++)
            {
                compoundConfig = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(arraySids[i], null);
                if (dataList.Find(x => x.sid == compoundConfig.id) != null && compoundConfig.isShow == 1)
                {
                    resultId.Add(compoundConfig.id);
                }
            }
            return resultId;
        }

        /// <summary>
        /// 刷新当前显示数据 神将sid 神将白板主键sid
        /// </summary>
        private void UpdataRoleData(SoldierType type = SoldierType.None)
        {
            m_nowRoleDataList = BagManager.Inst.GetRoleData();
            // Hero piece items in the bag; each item's baseData.roleId names the hero it builds.
            List<ItemData> shensuipianData = BagManager.Inst.GetItemListWithBagTypeAndChildType(ItemBagType.part, ItemChildType.card_part);
            nowPieceDataList = new List<HeroPieceData>();
            List<long> HeroGetPieceSid = new List<long>();
            long[] compondArray = ConfigManager.Instance.GetConfigSidDic<CompoundConfig>();
            // Seeds the exclusion set with owned heroes; the loops below add to it so each hero
            // gets at most one piece entry.
            HeroGetPieceSid = GetPieceId(compondArray, m_nowRoleDataList);
            CompoundConfig _roleconfig;
            for (int i = 0; i < shensuipianData.Count; i++)
            {
                // Skips pieces with roleId 0 or for a hero already covered. Adding the roleId
                // afterward means a second bag stack for the same hero is ignored.
                if(shensuipianData[i].baseData.roleId!=0 && !HeroGetPieceSid.Contains (shensuipianData[i].baseData.roleId ))
                {
                    CompoundConfig _heroconfig = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(shensuipianData[i].baseData.roleId, null);
                    if (_heroconfig.isShow == 1)
                    {
                        HeroPieceData tmpPieceData = new HeroPieceData(shensuipianData[i].sid, shensuipianData[i].uid, shensuipianData[i].count);
                        nowPieceDataList.Add(tmpPieceData);
                        HeroGetPieceSid.Add(shensuipianData[i].baseData.roleId);
                    }
                }
            }
            // Second pass: each shown compound config of type 9 that is neither owned nor covered
            // by a bag piece gets a placeholder entry. The placeholder uses the first cost entry's
            // sid, an empty uid and a count of 0, so unowned heroes still appear.
            for (int i = 0; i < compondArray.Length; i++)
            {
                _roleconfig = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(compondArray[i], null);
                if (
                     !HeroGetPieceSid.Contains(_roleconfig.id)
                    && _roleconfig.type == 9
                    && _roleconfig.isShow != 0)
                {
                    HeroPieceData tmpPieceData = new HeroPieceData(_roleconfig.CostPropArray[0][0], "", 0);
                    nowPieceDataList.Add(tmpPieceData);
                }
            }

            // With a filter selected, heroes are sorted with a SoldierType exclusion using the
            // chosen type, and pieces are filtered by the same type; with no filter, only the
            // heroes are sorted.
            if (type != SoldierType.None)
            {
                List<RoleExcludeOrder> exludes = new List<RoleExcludeOrder>();
                exludes.Add(RoleExcludeOrder.SoldierType);
                List<SoldierType> excludesParam = new List<SoldierType>();
                excludesParam.Add(type);
                m_nowRoleDataList = GameUtils.HeroSortOrder(m_nowRoleDataList, RoleSortViewOrder.HeroView, false, false, exludes, excludesParam);
                nowPieceDataList = GameUtils.PieceSortOrder(nowPieceDataList, excludesParam);
            }
            else
            {
                m_nowRoleDataList = GameUtils.HeroSortOrder(m_nowRoleDataList, RoleSortViewOrder.HeroView, false, true);
            }

            if (nowPieceDataList != null)
            {
                // Pieces are sorted by quality last, after any type filtering.
                nowPieceDataList = GameUtils.HeroPieceSortOrder(nowPieceDataList, RoleSortOrder.Quality, true);
              }
        }


        //刷新武将菜单
        private void RefreshHeroItem(Transform t, int index)
        {
            // index is 0-based and num is 1-based for InHero. Example: 3 roles and 2 pieces put
            // rows 0–2 on heroes and rows 3–4 on pieces 0–1.
            int num = index + 1;
            HeroViewItem itemData = t.GetComponent<HeroViewItem>();
            if (itemData == null)
            {
                // Recycled rows may not yet carry the component, so it is added the first time a
                // row is filled.
                itemData = t.gameObject.AddComponent<HeroViewItem>();
            }
            if (InHero(num))
            {
                // The closure captures this call's index and re-reads the list when clicked, so it
                // opens whatever role sits at that index then.
                itemData.InitHeroView(m_nowRoleDataList[index], ()=> { HeroInfoModel.Instance.OpenPanel(m_nowRoleDataList[index] , RoleSortOrder.Milltary,false); });
            }
            else
            {
                ItemConfig _pieceBaseData = nowPieceDataList[index - m_nowRoleDataList.Count].baseData;
                // Chain from the piece item to its hero: roleId gives the RoleConfig, whose id
                // keys the CompoundConfig.
                RoleConfig _roleconfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(_pieceBaseData.roleId, null);
                CompoundConfig _curPeceConfig = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(_roleconfig.id, null);
                int nowCount = BagManager.Inst.GetItemDataCountBySid(_pieceBaseData.id);
                int needCount = (int)_curPeceConfig.CostPropArray[0][1];
                // Clicking a piece calls RefreshView, which always forces a full rebuild of the
                // list.
                itemData.InitPieceView(_pieceBaseData, nowPieceDataList[index - m_nowRoleDataList.Count], ()=> { RefreshView(false);});
            }

        }

        /// <summary>
        /// The same tab toggles the filter off; any other tab switches to its type. Every branch
        /// rebuilds the data.
        /// </summary>
        void OnTagChange(int index)
        {
            if (m_RightBtnType != SoldierType.None)
            {
                if (m_RightBtnType == typeList[index])
                {
                    m_RightBtnType = SoldierType.None; //再次点击取消选中
                    RefreshView();
                }
                else
                {
                    m_RightBtnType = typeList[index];
                    RefreshView();
                }
            }
            else
            {
                m_RightBtnType = typeList[index];
                RefreshView();
            }
        }
        void DeleteRole(params object[] args)
        {
            RefreshView(true);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Undoes the background music fade started in OnAwake. The removals below mirror the
            // OnStart subscriptions one for one, using the same handlers.
            GameAudioManager.Inst.FadeResetMainBg(1);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.AddRole, DeleteRole);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.DeleteRole, DeleteRole);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.HeroWindow_Close, OnReceiveHeroWindowClose);
            Main.Inst.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
            Main.Inst.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIClosed, OnUIClosed);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemAdd, RefreshNowListAllItem);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemDel, RefreshNowListAllItem);
        }

        bool InHero(int num)
        {
            // Given the 1-based row number, the row is a hero while it is within the role count;
            // with no roles, every row is a piece.
            return num <= m_nowRoleDataList.Count && m_nowRoleDataList.Count != 0;
        }

        void InitTagRedPoint()
        {
            // Relies on InitRightTab having filled mTagList, so tag i gets the red point for
            // typeList[i]; tags without a RedPointPref child are skipped.
            for (int i = 0; i < mTagList.Count; i++)
            {
                RedPointPref pref = UIUtils.GetChild<RedPointPref>(mTagList[i], "RedPointPref");
                if (pref != null)
                    pref.InitHeroViewTag(typeList[i]);
            }
        }
    }
}
