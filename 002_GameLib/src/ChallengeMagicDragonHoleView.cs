/*
 * Drives the dragon-hole challenge window: a left list of floor entries, a right list of gathering
 * teams filtered by the selected floor, and tabs that swap in a leaderboard or shop child view.
 * OnAwake caches widgets by path. OnStart reads the start arguments, sets up the tabs, buttons and
 * event handlers, picks the starting floor and fills both lists. Team events update the shared
 * team list and rebuild the right list, while award, bag and refresh events rebuild the left side.
 * Creating a team goes through an optional auto-use prompt, then the formation picker, then the
 * team room window.
 */
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.GUI.AorUI; 
using HonorFore.GUI.AorUI.layout; 
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine; 
using UnityEngine.Events; 
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    class ChallengeMagicDragonHoleView:AorWindowBase
    {
        #region 变量
        /// <summary>
        /// Setting the floor ignores repeats and negative values; otherwise it stores the value and
        /// pushes it to every cached left item so each can redraw its selected state. For example,
        /// setting 3 while already 3 does nothing, and setting -1 keeps the old floor.
        /// </summary>
        private int mCurrentFloot 
        {
            get { return currentFloor; }
            set
            {
                if (value == currentFloor || value < 0) return;
                currentFloor = value;
                if (challengeItemList != null)
                {
                    for (int i = 0; i < challengeItemList.Count; i++)
                    {
                        challengeItemList[i].SetSelcetState(currentFloor);
                    }
                }
            }
        }

        Transform mTran;
        AorButton mCloseBtn;         //关闭按钮
        MyScrollList mLeftScrollList;//滑动列表
        Transform mLeftTran;//左边area
        Transform mRightTran;//右边area

        Transform mChallengeRoot;//挑战组件根节点
        Transform mRankWindowRoot;//排行榜子界面根节点
        Transform mShopWindowRoot;//商店子界面根节点

        MyScrollList mRightScrollList;//右边滑动列表
        Transform mMarkAutoUseTran;//对勾条
        AorButton mMarkAutoUseBtn;//打勾按钮
        ItemPref mShowItem;//提示物品
        AorText mShowItemNum;//提示物品数量
        AorText mShowEveryDayNum;//今天剩余次数

        AorButton mCreateBtn;//创建队伍按钮
        /// <summary>
        /// Starts at -1 so that the first valid assignment through mCurrentFloot, even floor 0,
        /// counts as a change.
        /// </summary>
        int currentFloor=-1;     //当前挑战的层
        List<MagicDragonHoleData> mShowData;//挑战数据列表
        List<DragonHoleTeamInfo> mDragonHoleTeamInfo;//队伍数据列表
        MagicDragonHoleRankView mRankWindow;//排行榜子界面
        MagicDragonHoleShopView mShopWindow;//商店子界面
        PageTagManager mPageTag;//页签管理组件
        AorText mTitleText;//标题
        /// <summary>
        /// Subset of mDragonHoleTeamInfo for the selected floor, rebuilt by RefreshRightView;
        /// RefreshTeamItem indexes into it, so it has to stay in step with the count given to the
        /// right list.
        /// </summary>
        List<DragonHoleTeamInfo> mCurrentDragonHoleTeamInfo;//缓存选择的层的数据
        #endregion
        /// <summary>
        /// Every lookup uses a fixed path that must match the prefab hierarchy; the left and right
        /// areas are found under the challenge root, and the item widgets under the mark button, so
        /// the order of these lines matters.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            mCloseBtn = UIUtils.GetChild<AorButton>(mTran, "root/Bg/closeBg/btn_close");
            mPageTag = UIUtils.GetChild<PageTagManager>(mTran, "root/RightPageTagPref");
            mTitleText= UIUtils.GetChild<AorText>(mTran, "root/Bg/Txt_Title");
            mChallengeRoot = mTran.Find("root/mChallengeRoot");
            mLeftTran = mChallengeRoot.Find("left");
            mRightTran = mChallengeRoot.Find("right");
            mLeftScrollList = UIUtils.GetChild<MyScrollList>(mLeftTran, "scrollRect");
            mRightScrollList = UIUtils.GetChild<MyScrollList>(mRightTran, "scrollRect");
            mMarkAutoUseTran= mLeftTran.Find("Background/Checkmark");
            mMarkAutoUseBtn = UIUtils.GetChild<AorButton>(mLeftTran, "Background");
            mShowItem= UIUtils.GetChild<ItemPref>(mMarkAutoUseBtn.transform, "Desc/ItemPref");
            mShowItemNum = UIUtils.GetChild<AorText>(mShowItem.transform, "num");
            mShowEveryDayNum= UIUtils.GetChild<AorText>(mLeftTran, "everyDay");
            mCreateBtn = UIUtils.GetChild<AorButton>(mRightTran, "CreateBtn");

            mRankWindowRoot = mTran.Find("root/mRankWindowRoot");
            mRankWindow = UIUtils.GetChild<MagicDragonHoleRankView>(mRankWindowRoot, "MagicDragonHoleRankView");

            mShopWindowRoot = mTran.Find("root/mShopWindowRoot");
            mShopWindow = UIUtils.GetChild<MagicDragonHoleShopView>(mShopWindowRoot, "MagicDragonHoleShopView");
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            RefreshRightView();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Sets a static sky path on FormationWindow while this window exists, so formation
            // views opened from here use the dragon-hole value; OnDestroy clears it back to null.
            FormationWindow.showFormationViewSkyPath = FormationWindow.magicDragonHoleSkyPath;
            var args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.ChallengeMagicDragonHoleView);
            // The first start argument must be the team list; it is stored by reference, and that
            // same list is handed to the TeamMangement helpers in the event handlers below.
            List<DragonHoleTeamInfo> dragonHoleTeamInfo = args[0] as List<DragonHoleTeamInfo>;
            mDragonHoleTeamInfo = dragonHoleTeamInfo;
            List<string> tagContent = new List<string> { "", "", ""};
            List<string> tagIcon = new List<string> { "MagicDragonHole", "Leaderboard", "Store" };
            List<string> tagIconGray = new List<string> { "UnMagicDragonHole", "UnLeaderboard", "UnStore" };
            int beginPageIndex = 0;
            // An optional second argument; when it is true the window opens on tab index 2, the
            // shop.
            if (args.Length > 1)
            {
                bool isGotoMore = (bool)args[1];
                if (isGotoMore)
                {
                    beginPageIndex =2;
                }
            }
            // Three tabs with empty labels, each given a gray and a normal icon name; selecting a
            // tab routes to OnLeftTagChang.
            mPageTag.InitData(tagContent,tagIconGray,tagIcon,
                (int index, GameObject newobj, GameObject oldobj) => {
                    OnLeftTagChang(index,newobj,oldobj); },
                null,new Vector2(0f,-100f), beginPageIndex, true, "Atlas/NewTagIcon/NewTagIconAtlas_RGB", null);
            
            InitBtnEvent();
            InitEvent();
            SetSelectId();
            Init();

            // For a non-zero start tab the panel switch is called explicitly here, after the lists
            // have been filled.
            if (beginPageIndex != 0)
            {
                OnLeftTagChang(beginPageIndex, null, null);
            }
        }

        /// <summary>
        /// Each tab index shows exactly one of the three roots and sets the matching title; indexes
        /// outside 0 to 2 change nothing. The rank tab requests fresh data every time it is
        /// selected, and the shop tab re-inits its view every time.
        /// </summary>
        private void OnLeftTagChang( int index,GameObject newobj,GameObject oldobj)
        {
            switch (index)
            {
                case 0:
                    mTitleText.text = Lang.get("BuildingUpgradeBar_MagicDragonHole_Btn_Name3");
                    mChallengeRoot.gameObject.SetActive(true);
                    mShopWindowRoot.gameObject.SetActive(false);
                    mRankWindowRoot.gameObject.SetActive(false);
                    break;
                case 1:
                    mTitleText.text = Lang.get("BuildingUpgradeBar_MagicDragonHole_Btn_Name1");
                    mChallengeRoot.gameObject.SetActive(false);
                    mShopWindowRoot.gameObject.SetActive(false);
                    mRankWindowRoot.gameObject.SetActive(true);
                    // Requests ranks from 1 up to the configured maximum; the callback treats the
                    // first entry as the player's own rank, removes it from the list, and converts
                    // the rest for the rank view.
                    RankModel.Inst.GetMagicDragonHoleData(1, MagicDragonHoleModel.Inst.magicDragonHoleConfig.maxRankShowNum,(List<RankData> list) =>
                    {
                        SelfRankData selfRankData = list[0] as SelfRankData;
                        list.RemoveAt(0);
                        List<MapDragonHoleRankData> data =RankData.PackingListToT<MapDragonHoleRankData>(list);
                        mRankWindow.InitData(data, selfRankData);
                    },true);
                    break;
                case 2:
                    mTitleText.text = Lang.get("BuildingUpgradeBar_MagicDragonHole_Btn_Name4");
                    mChallengeRoot.gameObject.SetActive(false);
                    mShopWindowRoot.gameObject.SetActive(true);
                    mRankWindowRoot.gameObject.SetActive(false);
                    mShopWindow.InitView();
                    break;
                default:
                    return;
            }

        }

        /// <summary>
        /// Unregisters every handler added in InitEvent and resets the static sky path set in
        /// OnStart.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveEvent();
            FormationWindow.showFormationViewSkyPath = null;
        }

        #region 初始化

        /// <summary>
        /// 设置当前选择层级
        /// </summary>
        private void SetSelectId()
        {
            // If the player is already in a dragon-hole team, selection starts on that team's
            // floor; otherwise it starts on the floor returned by
            // MapDragonHoleConfig.GetMaxChallengeFloorId.
            TeamInfo info = TeamMangement.Instance.IsContainInTeamType<DragonHoleTeamInfo>();
            if (info != null && info is DragonHoleTeamInfo)
            {
                mCurrentFloot =(info as DragonHoleTeamInfo).floor;
            }
            else
            {
                mCurrentFloot = MapDragonHoleConfig.GetMaxChallengeFloorId();
            }
        }

        /// <summary>
        /// 初始化事件
        /// </summary>
        private void InitEvent()
        {
            // Change, leave and state events update an existing entry, disband removes it, and add
            // inserts one; each handler then rebuilds the right list.
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Change, OnRefreshRightPanel);
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Disbanded,OnDisbandRefreshRightPanel);
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Leave, OnRefreshRightPanel);
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_State, OnRefreshRightPanel);
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Add, AddTeamInfoToList);

            // Floor selection, award state changes, explicit refresh requests and bag changes
            // (which alter the item count shown) all re-run part of the view.
            Main.Inst.GlobalEvent.AddEvent(eNameUI.ChallengeMagicDragonHoleSelectBtnOnClick, SelectItemEvent);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshMagicDragonHoleAward, OnRefreshAwardState);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshChallengeMagicDragonHoleView,OnRefreshRightPanelInfo);
            Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemAddOutBagList, OnRefreshRightPanelInfo);
            Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemDelOutBagList, OnRefreshRightPanelInfo);
        }

        /// <summary>
        /// 移除事件
        /// </summary>
        private void RemoveEvent()
        {
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Change, OnRefreshRightPanel);
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Disbanded, OnDisbandRefreshRightPanel);
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_State, OnRefreshRightPanel);
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Add, AddTeamInfoToList);
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Leave, OnRefreshRightPanel);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.ChallengeMagicDragonHoleSelectBtnOnClick, SelectItemEvent);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshMagicDragonHoleAward, OnRefreshAwardState);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshChallengeMagicDragonHoleView, OnRefreshRightPanelInfo);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemAddOutBagList, OnRefreshRightPanelInfo);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemDelOutBagList, OnRefreshRightPanelInfo);
        }

        /// <summary>
        /// 刷新奖励状态
        /// </summary>
        /// <param name="args"></param>
        private void OnRefreshAwardState(params object[] args)
        {
            // Reloads the model's floor data before the left side is rebuilt, so the items see the
            // new award states.
            mShowData = MagicDragonHoleModel.Inst.mData;
            RefreshView();
        }

        /// <summary>
        /// 选择事件
        /// </summary>
        /// <param name="args"></param>
        private void SelectItemEvent(params object[] args)
        {
            // The floor id arrives boxed as a long in args[0]; unboxing needs that exact type
            // before it is narrowed to int.
            long id = (long)args[0];
            mCurrentFloot =(int) id;
            RefreshRightView();
        }

        /// <summary>
        /// 添加队伍
        /// </summary>
        /// <param name="args"></param>
        private void AddTeamInfoToList(params object[] args)
        {
            string teamId = (string)args[0];
            int mapDungonType = (int)args[1];
            //检查是否为自己的队伍,是的话,获取队伍详情 加入队伍数据列表
            if (mapDungonType ==(int)DungeonType.MagicDragonHole)
            {
                TeamMangement.Instance.AddMyTeamInfoToList<DragonHoleTeamInfo>(teamId, mDragonHoleTeamInfo);
                RefreshRightView();
            }
        }

        /// <summary>
        /// 刷新右面版面
        /// </summary>
        /// <param name="args"></param>
        private void OnRefreshRightPanel(params object[] args)
        {
            string teamId = (string)args[0];
            // Updates the entry for teamId in the shared list before the right list is rebuilt
            // from it.
            TeamMangement.Instance.UpdateTeamInfoList<DragonHoleTeamInfo>(teamId, mDragonHoleTeamInfo);
            RefreshRightView();
        }

        /// <summary>
        /// 刷新界面(解散队伍)
        /// </summary>
        /// <param name="args"></param>
        private void OnDisbandRefreshRightPanel(params object[] args)
        {
            string teamId = (string)args[0];
            // Removes the disbanded team from the shared list, so it drops out of the right list
            // on rebuild.
            TeamMangement.Instance.RemoveTeamInfoList<DragonHoleTeamInfo>(teamId, mDragonHoleTeamInfo);
            RefreshRightView();
        }

        /// <summary>
        /// Rebuilds the left side: remaining challenge count, auto-use mark, floor list and item
        /// count.
        /// </summary>
        private void OnRefreshRightPanelInfo(params object[] args)
        {
            RefreshView();
        }

        /// <summary>
        /// 按钮事件
        /// </summary>
        private void InitBtnEvent()
        {
            UIUtils.JustAddOneButtonEvent(mCloseBtn, CloseBtnOnClick);
            UIUtils.JustAddOneButtonEvent(mMarkAutoUseBtn, MarkBtnOnClick);
            UIUtils.JustAddOneButtonEvent(mCreateBtn, CreateTeamBtn);
        }

        /// <summary>
        /// Holds the team info built in CreateTeamBtn, so that SelectFormationCall, which the
        /// formation window calls later, can create the team from it.
        /// </summary>
        TeamInfo m_CreatInfo = null;
        /// <summary>
        /// 创建队伍按钮回调
        /// </summary>
        private void CreateTeamBtn()
        {
            // Builds the team description for the selected floor; if the participate check fails,
            // no window opens.
            m_CreatInfo = TeamInfo.GetTeamInfoByTeamTypeEnum(TeamTypeEnum.dragonHole, mCurrentFloot);
            if (!m_CreatInfo.IsMeetParticipateCondition(true))
                return;
            CallBack<int> call = SelectFormationCall;

            // When auto-use is off and the player holds at least one of the item, a confirm dialog
            // appears. Confirming calls SetAutoUseCave, updates the check mark and then opens the
            // formation picker; the last callback opens the picker without changing the setting.
            // Otherwise the picker opens directly.
            if (!MagicDragonHoleModel.Inst.isAutoUseItem && (BagManager.Inst.GetItemDataCountBySid(MagicDragonHoleModel.Inst.magicPotSid) > 0))
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("MagicDragonHole_Item_Desc6"), Lang.get("Common_Title"), "", (args) =>
                {
                    MagicDragonHoleModel.Inst.SetAutoUseCave(()=> 
                    {
                        mMarkAutoUseTran.gameObject.SetActive(MagicDragonHoleModel.Inst.isAutoUseItem);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow,
                        OpenSelectFormationType.JiJie, m_CreatInfo, call);
                    });
                }
                , null, (args2) =>
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow,
   OpenSelectFormationType.JiJie, m_CreatInfo, call);
                });
            }
            else 
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default, FormationShowViewType.SelectFormationWindow,
                OpenSelectFormationType.JiJie, m_CreatInfo, call);

        }

        /// <summary>
        /// Looks up the formation chosen in the picker by its index and creates the team;
        /// ParseTeamInfo then opens the team room with the returned team id.
        /// </summary>
        private void SelectFormationCall(int index)
        {
            FormationData formation = FormationManager.Instance.FormationDic[index];
            m_CreatInfo.CreatTeam(formation, ParseTeamInfo);
        }

        private void ParseTeamInfo(string teamUID)
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TeamRoomWindow, ELoadType.Default, teamUID);
        }

        /// <summary>
        /// When auto-use is off, SetAutoUseCave runs only after the player confirms; when it is on,
        /// it runs at once. In both paths the check mark is set from the model inside the callback,
        /// not locally.
        /// </summary>
        private void MarkBtnOnClick()
        {
            if (!MagicDragonHoleModel.Inst.isAutoUseItem)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("MagicDragonHole_Item_Desc3"), Lang.get("Common_Title"), "",
                    (args) =>
                    {
                        MagicDragonHoleModel.Inst.SetAutoUseCave(()=> 
                        {
                            mMarkAutoUseTran.gameObject.SetActive(MagicDragonHoleModel.Inst.isAutoUseItem);
                        });
                    }
                    );
            }
            else
            {
                MagicDragonHoleModel.Inst.SetAutoUseCave(()=> 
                {
                    mMarkAutoUseTran.gameObject.SetActive(MagicDragonHoleModel.Inst.isAutoUseItem);
                });
            }
        }

        /// <summary>
        /// 关闭界面
        /// </summary>
        private void CloseBtnOnClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ChallengeMagicDragonHoleView);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Loads the floor data and sets the icon of the auto-use item once, then builds both
            // lists.
            mShowData = MagicDragonHoleModel.Inst.mData;
            ItemConfig itemConfig= ConfigManager.Instance.GetConfigFromDic<ItemConfig>(MagicDragonHoleModel.Inst.magicPotSid);
            mShowItem.SetData(itemConfig,true);
            mShowItem.itembase.SetData(itemConfig.quality, itemConfig.alphaIcon, null);
            RefreshView();
            RefreshRightView();
        }
        
        #endregion

        /// <summary>
        /// 刷新界面
        /// </summary>
        private void RefreshView()
        {
            if (challengeItemList == null)
            {
                challengeItemList = new List<MagicDragonHoleChallengeItem>();
            }
            // Shows the prefix text followed by remaining/max; for example, 2 remaining of 5 gives
            // the prefix followed by "2/5".
            mShowEveryDayNum.text = Lang.get("MagicDragonHole_Desc_10") + MagicDragonHoleModel.Inst.residueChallengeNum +
                "/" + MagicDragonHoleModel.Inst.magicDragonHoleConfig.maxChallengeNum;
            mMarkAutoUseTran.gameObject.SetActive(MagicDragonHoleModel.Inst.isAutoUseItem);
            // One entry per floor data item; the last argument is mCurrentFloot - 1, so floor 3
            // maps to list index 2.
            mLeftScrollList.StartUpdataDragInfo(mShowData.Count, RefreshItem, "TSUprefabs/ChallengeMagicDragonHoleView/ChallengeItem", mCurrentFloot - 1);
            mShowItemNum.text = Lang.get("MagicDragonHole_Use_Item_Desc1", BagManager.Inst.GetItemDataCountBySid(MagicDragonHoleModel.Inst.magicPotSid));
        }

        /// <summary>
        /// Collects the left items passed to RefreshItem, so that the floor setter can update their
        /// selected state.
        /// </summary>
        private List<MagicDragonHoleChallengeItem> challengeItemList;
        /// <summary>
        /// 刷新右面界面
        /// </summary>
        private void RefreshRightView()
        {
            // Filters the shared team list down to the selected floor; the count of the result
            // sizes the right list.
            mCurrentDragonHoleTeamInfo = DragonHoleTeamInfo.GetDragonHoleTeamInfoByFloor(mCurrentFloot, mDragonHoleTeamInfo);
            mRightScrollList.StartUpdataDragInfo(mCurrentDragonHoleTeamInfo.Count, RefreshTeamItem
                , "TSUprefabs/ChallengeMagicDragonHoleView/dragonHoleJiJieItem");
        }

        /// <summary>
        /// 左刷新ITEM
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="index"></param>
        private void RefreshItem(Transform tran, int index)
        {
            //刷新ITEM
            if (tran.gameObject.GetComponent<MagicDragonHoleChallengeItem>() == null)
            {
                // The component is added only on first use, so a recycled row keeps a single
                // instance.
                tran.gameObject.AddComponent<MagicDragonHoleChallengeItem>();
            }
            MagicDragonHoleChallengeItem item = tran.gameObject.GetComponent<MagicDragonHoleChallengeItem>();
            // Each refresh callback appends the row here; the floor setter then walks the whole
            // list.
            challengeItemList.Add(item);
            item.Init(mShowData[index]);
            item.SetSelcetState(mCurrentFloot);
        }

        /// <summary>
        /// 刷新右面ITEM
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="index"></param>
        private void RefreshTeamItem(Transform tran, int index)
        {
            if (tran.gameObject.GetComponent<DragonHoleTeamItem>() == null)
            {
                tran.gameObject.AddComponent<DragonHoleTeamItem>();
            }
            DragonHoleTeamItem item = tran.gameObject.GetComponent<DragonHoleTeamItem>();
            item.Init(mCurrentDragonHoleTeamInfo[index]);
        }
    }
}
