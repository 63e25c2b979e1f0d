namespace GameLib
{
    /// <summary>
    /// Members take implicit values from zero in declaration order, so inserting or removing an
    /// entry shifts every later value; add new names at the end if any value is stored, serialized
    /// or compared as an integer.
    /// </summary>
    enum eName
    {
        /// <summary>
        /// As the first member this has value 0, which is also default(eName), so an unset eName
        /// field reads as this event.
        /// </summary>
        ActivityExchangeEndBuy,
        OnEscClicked,				//玩家点击了返回键	
        OnTickOut,					//玩家被踢下线
        OnConnectOut,				//玩家与主服务器连接中断
        //Player
        OnLvUpdate,					//玩家等级更新
        OnIconUpdate,				//玩家头像更新
        OnCountryUpdate,			//玩家国家度更新
        OnVipExpUpdate,             //Vip经验更新
        OnVipLvUpdate,              //Vip等级更新
        OnPropUpdate,				//玩家属性更新
        OnResUpdate,                //玩家自身的道具更新
        RefreshBuildingUpgrade,     //主Icon城市升级功能状态检查
        OnReconnectGetInfoBack,
        //Role
        AddRole,					//玩家添加武將
        DeleteRole,					//玩家删除武将
        RoleExpUpdate,				//玩家武將经验更新
        RoleLevelUp,				//玩家武將升级
        SkillLevelUp,				//技能升级
        RiseStar,					//升星
        RiseStage,					//进阶
        RoleStageCellUpdate,		//进阶消耗物品的更新
        RoleUpdateStageOrStar,      //更新进阶或星级界面
        RoleEquipUpdate,			//武將的装备更新
        OnPlayerInfoInitOver,       //玩家数据下载完成
        RoleFightingUpdate,         //玩家武将战力变化
        RoleFightingUpdateUI,
        //DuoJie & Raid
        Garrison_AddFriend,         //添加好友到Challenge
        SelfAskSoiciayHelpDataChange,//请求复兴协助数据发生改变
        Garrison_RemoveFriend,
        //守望邮箱
        ShowMailCount,				//显示与否红色小提示框
        NewMail,
        DarkSoulAttack_StateChange,

        SelectedMail,               //选择了邮件	
        ReadMail,                   //读取邮件成功
        DeletMail,                  //删除邮件成功
        GetAttachment,              //获取附件成功
        ReadInvestigation,          //读取调查结果成功
        SociatyMemberUpdate,        //军团成员有更新
        SociatyMemberKickOut,       //军团成员被开除
        SociatyGetContributeAward,  //领取了贡献奖励
        SociatyInfoUpdate,          //更新了军团信息
        SociatyDismiss,
        SociatyTeamDismiss,         //军队不是自己的队伍了 删除申请的军团任务地图上的显示
        SociatyInvitationUpdate,     //更新了军团邀请函
        SociatyApplyUpdate,         //更新了军团申请
        SociatyContributeSuccessfully,
        SociatyJoinSuccessfully,
        SociatyQuitSuccessfully, //离开军团成功了
        SociatyAbandonCity,
        SociatyStageChange,

        OnMapMoving,            //地图开始移动了
        //为了Hero移动时可以进行其他操作
        HideBattleUI,//Hero进场开始战斗隐藏BattleUI
        AppearBattleUI,//Hero离场WhenBattleEnd显示BattleUI
        RefreshBattleRoleUI,//更新主角技能,消耗条
        BattleEndByRole,//以主角为一方结束战斗
        Flourish_Update,            //繁荣刷新
        Flourish_Internal_Update,   //繁荣刷新
        MapFightResult,             //野外战斗结果
        Marquee_Update,//跑马灯	
        Horn_Update,//喇叭
        Horn_Update2,//高级喇叭
        AddAttrRecalculate,
        AddAttrUpdate, 
        PlayerOfficial_Update,
        Player_GetSalary,          //领取俸禄成功
        OnUpdateProp,
        Season_Update,

        /// <summary>
        /// Raised on the day rollover, which happens at 4 o'clock rather than midnight.
        /// </summary>
        OnAcrossDay,           //是否跨天,每天4点
        SignInDataUpdate,
        OnBagItemAdd,          //背包添加物品
        OnBagItemDel,          //背包删除物品
        OnBagItemAddOutBagList,
        OnBagItemDelOutBagList,
        OnShowSpeedCostEffect, //建造时间显示的加速代价
        OnNickNameChange,      //改名
        OnFormationUpdate,		//阵bading
        OnFormationDataUpdate,
        OnSoilderUpdate,
        OnFormationHeroStateUpdate,
        OnInvalidesUpdate,     //伤病报告
        OnShopCheck,           //点击商店BetShow
        OnFunctionUpdate,      //功能状态更新
        KilledDarkSoulArmy,
        DropDownItemClick,     //点击下拉问答框
        StarsTrigger,            //激发潜能
        BattleSurplusTime,		//剩余时间
        LoongSkillOk,			//龙脉技能OK
        PhalanxDeath,			//方阵死亡
        WhenBattleStar,			//战斗开始
        BattleWin,              //Win
        BattleLose,             //Lose
        BattleStarInUnity,      //UnityBattleStart
        ActivityScoreUpdate,    //Score
        AddActivity,            //AddActivity
        DeletActivity,          //DeletActivity
        ModifyActivity,          //更行活动
        EveryDayRechargeGotAward,  //领取
        ActivityGetAward,      //领取成功
        ActivityRedPointUpdate,
        RewardTheTroopsRedPoint,// 犒赏三军活动进入领取奖励状态
        ActivityStartBuy,      //交换开始
        ActivityEndBuy,        //交换结束
        ActivityExchangeEndBuyRefresh, //刷新交换
        SociatyActivty,        //军团活动，军团活动界面刷新
        LevelFightCountChanged,// 等级战斗次数变化                                         
        /// <summary>
        /// Distinct from the other entries in that its name says listeners turn off input handling
        /// rather than refresh a view.
        /// </summary>
        DisableEventSystem,    // 禁用事件系统
        SpySuccess,			   //间谍成功
        WineShopFreeEvent,     //酒馆免费事件
        RankModelRefresh,
        FB_LevelDifChange,     // 副本难度改变
        NeedChangeBGMusic,     // 切换背景声音
        LinkBuildingItemDataUpdate,
        RechargeSucceed,
        Recharge_MonthCardUpdate,
        Recharge_GetAward,
        BuyLimitTimeGiftSucceed,
        RechargeCDFinish,      //冷却时间结束
        BuyLimitTimeHelpGiftSucceed,
        GrowUpFundUpdate,
        CityExlie,              //城市被流放事件
        OnCityLvUp,             //城市升级
        SociatyNoticeUpdate,            // 军团公告
        LevelTimeUpdate,                // 副本计时 
        OnSpecialWindowFinish,          //特殊弹出窗口选择
        SociatyDefenceCityUpdate,       //保卫城市信息更新
        MapBuildingUpdate,              //建筑建造队列变化
        /// <summary>
        /// The comment marker after this line is a plain comment, not an XML doc comment, so it
        /// attaches to nothing.
        /// </summary>
        ReachVipCanFreeSpeedTime,       //Vip满足时间加速条件
                                        ///ui
        HideBuildingCircleSelect,     //隐藏建筑选中效果
        HideBuildingBuildCircle,      //隐藏建筑建造效果
        ShowBuildingName,             //显示建造名称
        ShowMainViewTween,            // 显示侧边栏		
        VipLVChange,					    //viplv变化
        GMkeyChange,					    //GM键变化
        HasOtherSociatySupportChange,	//协助变化
        HasMainViewRedHelpChange,
        OnBarracksIdleNumChange,    // 士兵空闲数变化
        ShowRoleWithBtn,               //显示与btn相连的将领
        OnMapDragStart,
        OnMapDragEnd,
        OnMapScaleChange,
        OnMapPointChange,
        OnMiniMapSetCenter,
        DetailMapSetShowRes,
        DetailMapSetState,
        OnRefreshDetailMapInfluence,
        OnDayAndNightChange,
        SociatyAllyInvite,
        SociatyAllyAgree,
        OnSociatyNameChange,
        SociatyAllyRelieve,
        OnSociatyPositionChange,         //监控玩家军团职位变化
        RefreshSociatyCurPanel,		  //刷新军团窗口
        ////酒馆
        WineShop_ActivityUpdate,
        //语言
        Translate,                       //反向翻译
        ////国家
        CountrySelect,//多原国家选择
        //lic
        FlagPartSelect,
        //交易中心
        TradeDockAwardBox,
        TradeDockShipFly,        //运船移动
        //攻城战
        TheSiegeEffectPlayPos,
        TheSiegeEffectPlayEnd,
        AwardBoxCompass,//罗盘更新
        //资源点
        ShowResourceAreaLock,//资源区域锁

        //OnMineCity
        OnMineCityPointChange,

        // 键盘弹出，关闭
        KeyboardHeight,
        KeyboardClose,

        //MagicDragon
        MagicDragonSelectChange, //龙穴选择更新
        MagicDragonHeadRefresh,  //队伍刷新
        MagicDragonDrag,         //拖拽龙穴icon

        ///Sociaty
        SoicatyPowerChange,       // 军团职位变化
        SociatyTeamMemberUpdate,  // 军团队伍信息更新

        //guide
        MonsterGuide,             //野外打野怪
        GuideMask,
        TechnologyItemSelect,     //科技选择
        GuideEnd,
        TaskGetAward,
        StartGuide,
        EndGuide,

        //sdk profession
        StartNewGameSuccess,
        /// <summary>
        /// The spelling of this name is kept as is; renaming it changes every subscriber that
        /// refers to it.
        /// </summary>
        StartNewGameFaild,
    }
}
