/*
 * Declares UI event identifiers as an enum with no explicit values, so each member's number is its
 * position counting from 0: LoadingComplete is 0, SetLoadingCompletePercent is 2 and the last
 * member, CloseUIMask, is 154. The comment headings group members only for reading and do not
 * change the numbering. Because each value comes from the order of declaration, inserting or
 * removing a member shifts every later number, which matters wherever these values are stored,
 * sent or compared as integers.
 */
namespace GameLib
{
    /// <summary>
    /// With no access modifier the enum is internal, so it is visible only inside its own assembly.
    /// </summary>
    enum eNameUI
    {
        //加载界面
        LoadingComplete,
        SetLoadingCompleteChange,
        SetLoadingCompletePercent,
        SetLoadingCompleteClose,
        SetAllLoadCount,
        OnLoadingMapInited,
        SetLoadingMapClose,
        RoleCreateView_GetAward,
        GuideViewCheckExcute,  //引导UI检查执行
        /// <summary>
        /// Shares the comment of the line above but is a separate value: 9, against 8 for
        /// GuideViewCheckExcute.
        /// </summary>
        TriggerGuideCheckExcute,  //引导UI检查执行
        GuideThrowStoneCar,//中国引导祭祀扔石头ui检查
        OnUserLoginOut,
        //膜拜
        WorshipView_GetInfo,
        /// <summary>
        /// Names such as Execuse and Upadte stay exactly as written; renaming one changes what
        /// ToString and Enum.Parse see, though not its number.
        /// </summary>
        WorshipView_Execuse,
        //科技树
        TechnologyView_Upgrade,
        //城防
        CityDefenceView_Upgrade,
        //伤病报告
        Invalides_Update,
        //兵营
        Barracks_Update,
        //校场
        DrillGround_Upadte,
        /// <summary>
        /// Takes 19, because 19 members are declared before it.
        /// </summary>
        SolderGotoDrillGround,
        //HeroPalace
        HeroSummonView_Close,
        //领奖窗口
        GetAwardWindow_Close,
        //Share编辑窗口
        ShareEditorWindow_Close,

        ///酒馆
        WineShopView_GetHero,
        WineShopView_Refresh,
        ///MainUIBar
        MainLeftTopView_Refresh,
        MainLeftTopView_JunpEffect,

        /// <summary>
        /// Sits outside any heading yet still takes the next number in sequence, 27.
        /// </summary>
        HeroWindow_Close,
        //副本
        InLevelViewJumpChapter,
        ///主城
        CityPositionMove,
        MapLocateTo,
        UpdateArmyLine,
        UpdateMapPoint,
        LocationMineMapArmy,//镜头移到小地图对应军队

        ///聊天
        ChatView_PrivateChat,
        ChatView_MsgUpdate,
        ChatView_ClearUnread,
        ChatView_NewestMsgUpdate,
        ChatView_Close,
        ChatView_RecordSucceed,
        ChatView_RecordFail,
        ChatplayerStart,
        ChatplayerEnd,
        ResBuyUse_Refresh,
        RedPoint_Update,
        SociatySystem_Invatation,
        SociatySystem_UntreatedApply,
        OnMapInfoUpdate,   //更新地图信息

        HideMSGQueueView,
        OnResBuyUsePanelClose,
        FormationView_Close,

        //四国战
        Garrison_FriendUpdate,     //好友战力排行更新UI
        CloseSociatyTaskView,       //关闭军团任务页面
        OpenSociatyShopView,        // 打开军团商店
        SociatySystemStateChange,   //军团任务状态改变
        //武将副本
        RefreshFirstWeeksTaskPanel,
        CloseTaskView,       //关闭任务界面
        MajorCityWeatherChange,     //龙柱的天气改变
        WindowUIAnimatiorFinish,
        Level_AwardUpdate,          //副本奖励领取成功刷新UI
        MainSceneViewMoveFinish,
        SwitchStage,                //关卡切换
        RookieGuideFinish, //新手引导结束

        SignIn_Update,
        PlaySelfControlMusic,
        StartBuild,
        CancelBuild,
        HasBuilded,

        /// <summary>
        /// Blank lines add no gaps, so DismantleBuilded is 68, right after HasBuilded at 67.
        /// </summary>
        DismantleBuilded,

        RoleStageRefresh,  //武将进阶界面 关闭界面回复原状

        CloseItemInfoView,  //点击小图标关闭道具详情界面

        CheckBuildingBuild,

        CloseMaskWindow,
        WeaponQueueFinish,
        RefreshSoliderNum,
        SoliderWeaponChanged,
        FloatTipClear,
        FloatTipUpdate,

        RefreshOnlinrGift,
        MarkTaskMonster,
        NewMapExproleEnentHappen,
        VipView_Recharge,//主城UI关闭之前先关闭Vip
        DropSourceView_Close,//关闭道具来源界面 回到 地图

        FormationRecallUIRefresh, //刷新关卡buff界面
        FormationRecallUIClose, //关闭关卡buff界面
        UpdateMapTownView,
        CloseMapTownView,
        RefreshMapFloatingInfo,
        CloseSelectFormation,
        ChangeSelectFormationWindow, //打开队伍选择，局部播动画出现单挑队伍
        OnMapCityWallHpChange,
        OnMapCityFight,
        GuideMainSceneClickMask,
        JoinSociatyAwardStateChange,

        MainTempBG,     //临时背景
        TempQueue_RedPointUpdate,  //城墙加速价格刷新
        UI_Page_Show,   //加速在左上角 显示


        //引导
        CityWarningViewEffect,
        FlorishDefenceWallEffect,
        RefreshShopViewForServerData,
        ShopBuyItem,//购买武器及材料，刷新状态
        StartOpenUI,//开始播放从小图标到大的window过程
        StartCloseUI,//播放从大到小的过程
        SociatySupportDataChanged,//军团协助数据改变
        CloseItemMessageView,//背包界面关闭显示消息队列
        RestPointMessageView,//消息队列关闭恢复消息队列

        RefreshTownBuildingPanel,
        LevelDetailUpdate,
        RefrehMapBuildAndMove,
        LimitTimeGift_Update,

        ForbiddenHelpWindow,
        /// <summary>
        /// OnMapPointUpdate is 111 and is a different member and value from OnMapInfoUpdate at 47.
        /// </summary>
        OnMapPointUpdate,

        UpdateSociatyContributeWindow, //军团贡献界面

        UpdateMapTownTaskWindow,
        UpdateMapTownDonate,

        MoneyTitle4BuyBtn,

        CreateFormationRoleModel,           //创建Role模型
        FormationHeroItemSwap,              //交换hero
        FormationHeroRefresh,               //Refresh
        FormationHeroItemDragStart,         //拖拽hero
        FormationHeroCardDragStart,
        FormationHeroCardOnDrag,
        FormationHeroItemDragEnd,           //结束拖拽hero
        FormationDragonItemDragEnd,         //龙结束拖拽
        FormationHeroItemSelect,

        FormationViewOnRefresh,
        FormationViewOutEffect,
        FormationHeroListModelSetState,
        FormationHeroListCreateModel,
        /// <summary>
        /// ShowFormationViewOnRefresh (129) and FormationViewOnRefresh (125) are distinct members
        /// despite the shared suffix.
        /// </summary>
        ShowFormationViewOnRefresh,
        ShowFormationViewDragonOnRefresh,
        ShowFormationItemShowEffect,
        ShowFormationDragonEffect,
        ShowFormationIconItem,
        ShowFormatonHeroItemOutBox,
        RefreshMainViewUpgrade,
        RefreshDetailMapWindowSociatyColor,     //描述地图窗口 刷新军团选择状态

        HeroPalaceRefresh,              //大殿刷新
        HeroPalaceItemDragStart,        //拖拽
        HeroPalaceCardDragStart,
        HeroPalaceItemDragEnd,          //结束拖拽
        HeroPalaceItemDropDown,         //下阵
        HeroPalaceItemDropDownEffect,   //下阵效果
        HeroPalaceItemDropUp,           //上阵
        HeroPalaceItemRefresh,          //刷新
        HeroPalaceUpLevel,              //升级

        ChallengeMagicDragonHoleSelectBtnOnClick,
        RefreshTradeDockAwardBox,
        RefreshMagicDragonHoleAward,

        RefreshChallengeMagicDragonHoleView,
        SetFormationWindowMask,

        RefreshFormationWindow,

        FlyShipChange,  //主界面修改军团运船缩放

        OpenUIMask,
        /// <summary>
        /// As the last member CloseUIMask takes 154, and it has no trailing comma, so a comma must
        /// be added here before appending a member after it.
        /// </summary>
        CloseUIMask
    }



}
