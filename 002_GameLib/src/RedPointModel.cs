/*
 * Works out the red points and counts on the client's buttons by asking other models' singletons,
 * and keeps almost no state of its own. The only stored value is m_bOfficialChanged, which is set
 * only when OnReceiveOfficialUpdate is called. Main-view checks are OR chains of narrower checks;
 * for example, CheckMainViewUp calls CheckPlayerInfoTip, which calls CheckOfficialSalaryTip.
 * Building bubble methods return integer codes through Bubble and QueueBubble. These give 0 for an
 * unbuilt building and let a near-finished or help-able queue override the building's own state.
 * The instance is made lazily, and Dispose swaps in a fresh one.
 */
using System.Collections.Generic;
using BattleSystem;
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// Decides the red points (and the numbers on them) of the client's buttons, from the state of
    /// the other models. Building bubbles answer a code: 0 for none, otherwise the reason.
    /// </summary>
    public class RedPointModel : ModelBase
    {
        /// <summary>
        /// Backing field of the lazily made singleton; Dispose replaces it with a new object
        /// instead of nulling it.
        /// </summary>
        private static RedPointModel instance;

        /// <summary>
        /// Made on the first read; after Dispose this returns the replacement object, whose salary
        /// flag starts false.
        /// </summary>
        public static RedPointModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RedPointModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// Whether the rank reached since the salary was last looked at has a salary to take.
        /// </summary>
        private bool m_bOfficialChanged;

        /// <summary>
        /// Recomputes the flag from the current rank. For example, OfficialLv 3 with
        /// GetSalaryMaxOffice 2 gives true, 3 with 3 gives false, and OfficialLv 0 always gives
        /// false. Between calls the flag keeps its last value.
        /// </summary>
        public void OnReceiveOfficialUpdate()
        {
            m_bOfficialChanged = PlayerModel.Inst.OfficialLv > 0 && PlayerModel.Inst.GetSalaryMaxOffice != PlayerModel.Inst.OfficialLv;
        }

        #region 玩家
        /// <summary>
        /// Rank 0 never shows the point; otherwise it shows when IfGetSalary is false or the flag
        /// from OnReceiveOfficialUpdate is true.
        /// </summary>
        public bool CheckOfficialSalaryTip()
        {
            return PlayerModel.Inst.OfficialLv > 0 && (!PlayerModel.Inst.IfGetSalary || m_bOfficialChanged);
        }

        public bool CheckPlayerInfoTip()
        {
            return CheckOfficialSalaryTip() || VIPModel.Inst.CheckShowRedPoint();
        }

        /// <summary>
        /// Short-circuits: once the player info, sign-in or dragon check is true, the later models
        /// are not asked.
        /// </summary>
        public bool CheckMainViewUp()
        {
            return CheckPlayerInfoTip() || CheckSignIn() || CheckMagicDragon();
        }

        public bool CheckSignIn()
        {
            return SignInModel.Instance.CheckSignIn();
        }

        /// <summary>
        /// Stops at the first dragon whose point shows; with no keys in BaseDatas the result is
        /// false.
        /// </summary>
        public bool CheckMagicDragon()
        {
            foreach (long sid in MagicDragonModel.Instance.BaseDatas.Keys)
            {
                if (MagicDragonModel.Instance.CheckCurDrgonIsShowRed(sid))
                {
                    return true;
                }
            }
            return false;
        }

        public int GetWorshipFreeTime(WorshipResType type)
        {
            return WorshipModel.Instance.GetFreeTime(type);
        }
        #endregion

        #region 邮件与聊天
        public int CheckMailAll()
        {
            return MailModel.Instance.GetAllUnreadOrUnattachCount();
        }

        public int CheckMailByType(MailType type)
        {
            List<MailData> list = MailModel.Instance.GetMailListByType(type);
            // A mail counts once if it is unread or its AttachmentState is 1, even when both hold;
            // a null list gives 0.
            return list == null ? 0 : list.FindAll(mail => !mail.Readed || mail.AttachmentState == 1).Count;
        }

        public int GetChatUnreadNumByChannel(ChatChannel channel)
        {
            ChatData data = ChatModel.Instance.GetChatData(channel);
            return data == null ? 0 : data.GetUnreadMsgCount();
        }

        public int GetChatPrivateUnreadNumByPlayerUid(string uid)
        {
            ChatData data = ChatModel.Instance.GetChatData(ChatChannel.Private);
            // Counts unlooked private messages whose sender uid matches; messages without UserInfo
            // are skipped, and a missing private channel gives 0.
            return data == null ? 0 : data.ChatMsgList.FindAll(msg => !msg.IsLook && msg.UserInfo != null && msg.UserInfo.Uid == uid).Count;
        }
        #endregion

        #region 队列与任务
        public int CheckMsgQueueFreeNum(MSGQueueShowType type)
        {
            return MSGQuequeManager.Inst.GetIdleQueueCountBy(type);
        }

        public bool CheckQuickQueueMilitary()
        {
            // True either for an idle Formation queue or for a team the formation manager says can
            // be operated.
            return MSGQuequeManager.Inst.GetIdleQueueCountBy(MSGQueueShowType.Formation) > 0 || CheckHasFormationToOperate();
        }

        public int CheckTaskAwardNumAll()
        {
            // Sum of two counts, so 2 finished but unclaimed tasks plus 1 unclaimed box shows 3.
            return TaskSystemModel.Inst.GetFinishButNotAwardCount() + TaskSystemModel.Inst.GetUnclaimedAwardBoxCount();
        }

        public int CheckTaskAwardNum(TaskType type)
        {
            return TaskSystemModel.Inst.GetFinishButNotAwardCountBy(type);
        }

        public bool CheckTownTask_HasFinishNotAward()
        {
            return MapTownTaskModel.Inst.FinishButNotAwardTsakNum() > 0;
        }

        public bool CheckTempQueue_MainView()
        {
            // The main view's temporary queue point is exactly the building one.
            return CheckTempQueue_Building();
        }

        /// <summary>
        /// A temporary building queue item is in the bag but no temporary queue runs.
        /// </summary>
        public bool CheckTempQueue_Building()
        {
            // Both must hold: the Building temporary queue count is 0, and at least one
            // temp_queue_goods config has a bag count above 0.
            return TempQueueManagement.Instance.GetCountByQueueTypeEnum(QueueTypeEnum.Building) == 0
                && BagManager.GetItemConfigListByChildType(ItemChildType.temp_queue_goods).Exists(config => BagManager.Inst.GetItemDataCountBySid(config.id) > 0);
        }

        public bool CheckHasFormationToOperate()
        {
            return FormationManager.Instance.CheckHasFormationToOperate();
        }

        /// <summary>
        /// An idle team that is not full of heroes while idle heroes wait.
        /// </summary>
        public bool CheckFormationEnableOpearte(FormationData data)
        {
            // All three must hold. With BattleRoleNum 3, an idle team of 2 heroes and one hero
            // outside any team gives true; a team of 3 gives false. Data must be non-null.
            return data.CurrentState == FormationState.Idle && data.GetRoleList().Count < PlayerModel.Inst.BattleRoleNum()
                && BagManager.Inst.GetRoleData().Exists(role => !role.IsInFormation);
        }

        public bool CheckTroopAwardRedPoint()
        {
            // Lights while fewer troop rewards are recorded than there are
            // RewardTroopsActivityConfig entries; for example, 2 of 5 shows it. The market bubble
            // also uses this.
            return ActivityModel.Inst.RewardTheTroopsList.Count < ConfigManager.Instance.GetConfigCount<RewardTroopsActivityConfig>();
        }
        #endregion

        #region 英雄与物品
        public bool CheckItemEnableCompound(ItemData data)
        {
            return BagManager.Inst.CanCompound(data);
        }

        public bool CheckBagHasEnableCompoundItem(ItemBagType type, ItemChildType childType)
        {
            return BagManager.Inst.HasCanCompound(type, childType);
        }

        /// <summary>
        /// A hero can level up, gain a quality step or a star, or take better or stronger
        /// equipment. justCheckInFormation: only heroes in a team count.
        /// </summary>
        public bool CheckHeroEnableOp(RoleData data, bool justCheckInFormation)
        {
            // With the filter on, a hero outside every team never lights, whatever it could do.
            if (justCheckInFormation && !data.IsInFormation)
            {
                return false;
            }
            // Tested in order: level, quality step, star, equipment; the first true ends it.
            return CheckHeroInfoTag(data) || CheckHeroRiseStageTag(data) || CheckHeroRiseStarTag(data) || CheckHeroEquipTag(data);
        }

        public bool CheckIsExistHeroEnableOp()
        {
            // Passes true, so only heroes in a team can light this point.
            return BagManager.Inst.GetRoleData().Exists(role => CheckHeroEnableOp(role, true));
        }

        public bool CheckHeroOp_MainView()
        {
            // Compoundable hero pieces (card_part) also light the main-view hero button.
            return CheckIsExistHeroEnableOp() || BagManager.Inst.HasCanCompound(ItemBagType.part, ItemChildType.card_part);
        }

        public bool CheckHeroOpAndHeroPiece_SoldierType(SoldierType type)
        {
            // A hero matches by commanderType cast to SoldierType, and must also be in a team and
            // able to act. Alternatively, card pieces of that soldier type that can be compounded
            // light it too.
            return BagManager.Inst.GetRoleData().Exists(role => (SoldierType)role.baseConfig.commanderType == type && CheckHeroEnableOp(role, true))
                || BagManager.Inst.HasCanCompound(ItemBagType.part, ItemChildType.card_part, type);
        }

        public bool CheckHeroInfoTag(RoleData data)
        {
            return data.CheckUpLevel();
        }

        public bool CheckHeroRiseStageTag(RoleData data)
        {
            return CheckHeroRiseStage_Op(data);
        }

        /// <summary>
        /// Every quality cell of the next step is active: the hero can step up.
        /// </summary>
        public bool CheckHeroRiseStage_Op(RoleData data)
        {
            // Needs the stage below MaxStage and a non-empty cell list. It then holds only when
            // CheckHeroRiseStage_StageCell is false for every cell. So two already active cells
            // give true, while one inactive, affordable cell gives false.
            return data.Stage < data.MaxStage && data.StageCellList != null && data.StageCellList.Count > 0
                && data.StageCellList.TrueForAll(cell => !CheckHeroRiseStage_StageCell(data, cell));
        }

        /// <summary>
        /// A quality cell not active yet whose cost the player holds.
        /// </summary>
        public bool CheckHeroRiseStage_StageCell(RoleData data, long cellSid)
        {
            // A cell already active never counts, whatever its cost.
            if (data.GetActiveStageCellList().Contains(cellSid))
            {
                return false;
            }
            RiseStageCellConfig config = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(cellSid);
            // A missing config gives false; otherwise the item cost and the Res_Money cost must
            // both be covered.
            return config != null && BagManager.Inst.CheckItemCountEnough(config.CostPropArray) && PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, config.Money, false);
        }

        public bool CheckHeroRiseStarTag(RoleData data)
        {
            // Needs room for another star and a star cell that can be activated.
            return data.Star < data.MaxStar && data.CheckStarCellIsCanActive();
        }

        public bool CheckHeroEquipTag(RoleData data)
        {
            // Either a better piece to wear or a worn piece that can be strengthened.
            return CheckHeroHasBetterEquip(data) || CheckHeroEquipCanStrength(data);
        }

        public bool CheckHeroHasBetterEquip(RoleData data)
        {
            return BagManager.Inst.CheckHeroHasBetterEquip(data);
        }

        public bool CheckHeroEquip_Pos(RoleData data, EquipPart pos)
        {
            return BagManager.Inst.CheckHeroHasBetterEquipInSpecPart(data, pos);
        }

        /// <summary>
        /// An equipped piece whose next strengthening the player can pay.
        /// </summary>
        public bool CheckHeroEquipCanStrength(RoleData data)
        {
            List<EquipData> equips = data.GetEquipmentDataList();
            // The loop condition treats a null list as empty, null entries are skipped, and the
            // first strengthenable piece ends the search.
            for (int i = 0; equips != null && i < equips.Count; i++)
            {
                if (equips[i] != null && equips[i].CanStrength())
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 关卡与活动
        public bool CheckLevelAward_MainView()
        {
            // Only the Normal and Difficulty levels are checked here.
            return LevelModel.Instance.CheckHasAwardCanGet(LevelDifficultyType.Normal) || LevelModel.Instance.CheckHasAwardCanGet(LevelDifficultyType.Difficulty);
        }

        public bool CheckLevelAward_Difficulty(LevelDifficultyType difficulty)
        {
            return LevelModel.Instance.CheckHasAwardCanGet(difficulty);
        }

        public bool CheckLevelAward_Before(long chapterId)
        {
            return LevelModel.Instance.CheckHasAwardCanGetBeforeTheChapter(chapterId);
        }

        public bool CheckLevelAward_After(long chapterId)
        {
            return LevelModel.Instance.CheckHasAwardCanGetAfterTheChapter(chapterId);
        }

        public bool CheckLevelAward_SpecBox(long chapterId, int boxNum)
        {
            // boxNum is passed through unchanged to pick the chapter's star box.
            return LevelModel.Instance.CheckStarAwardCanGet(chapterId, boxNum);
        }

        public bool CheckFirstWeekActivity_All()
        {
            return FirstWeekActivityModel.Inst.HasFinishButNotAwardTask();
        }

        public bool CheckFirstWeekActivity_Type(ShowPanelType type, int day)
        {
            return FirstWeekActivityModel.Inst.HasFinishButNotAwardTaskForType(type, day);
        }

        public bool CheckFirstWeekActivity_Day(int day)
        {
            // Overload by day alone, without a panel type.
            return FirstWeekActivityModel.Inst.HasFinishButNotAwardTaskForType(day);
        }

        public bool CheckActivityRedPoint(string scriptName)
        {
            ActivityShortInfo info = ActivityModel.Inst.GetActivityShortInfoByScriptName(scriptName);
            // An unknown script name gives a null info and so no point.
            return info != null && info.ShowRedPoint;
        }

        public bool CheckActivityRedPoint_Sid(int sid)
        {
            ActivityShortInfo info = ActivityModel.Inst.GetActivityShortInfoBySid(sid);
            return info != null && info.ShowRedPoint;
        }

        public bool CheckActivityRedPoint_MainView()
        {
            // Builds a fresh list of every ActivityConfig on each call. It lights if any config's
            // ScripeType has its point on.
            List<ActivityConfig> configs = new List<ActivityConfig>();
            ConfigManager.Instance.GetConfigDic<ActivityConfig>(configs);
            return configs.Exists(config => CheckActivityRedPoint(config.ScripeType));
        }
        #endregion

        #region 军团
        /// <summary>
        /// Shortcut so the guild checks below read as one-liners.
        /// </summary>
        private SociatySystemModel Sociaty
        {
            get { return SociatySystemModel.Inst; }
        }

        public bool CheckUnionMainView()
        {
            // In a guild, the guild's own point decides; outside one, only pending invitations
            // matter.
            return Sociaty.HasSociaty() ? Sociaty.OnShowRedPoint() : CheckUnionHasInvitation();
        }

        public bool CheckUnionHasInvitation() { return Sociaty.CheckHasInvitation(); }
        public bool CheckUnionHasuntreatedApply() { return Sociaty.CheckHasUntreatedApply(); }
        public bool CheckUnionHeaderOfflineTime() { return Sociaty.CheckHeaderOfflineTime(); }
        public bool CheckUnionUpStage() { return Sociaty.CheckUnionUpStage(); }
        public bool CheckUnionSociatyNotice_Private() { return Sociaty.CheckSociatyNotice_Private(); }
        public bool CheckUnionSociatyNotice_Public() { return Sociaty.CheckSociatyNotice_Public(); }
        public bool CheckUnionHasNotGetSalary() { return Sociaty.CheckSociatyHasNotGetSalary(); }
        public bool CheckUnionInfo_HasDefenceCityOrMapBuilding() { return Sociaty.CheckHasDefenceCityOrMapBuilding(); }
        public bool CheckUnionInfo_HasAttackCityOrMapBuilding() { return Sociaty.CheckHasAttackCityOrMapBuilding(); }
        public bool CheckUnionInfo_DefenceCity() { return Sociaty.CheckHasDefenceCity(); }
        public bool CheckUnionInfo_AttackCity() { return Sociaty.CheckHasAttackCity(); }
        public bool CheckUnionInfo_City() { return Sociaty.CheckHasFightingCity(); }
        public bool CheckUnionInfo_OuccpyCity() { return Sociaty.IsCanSociatyAward; }
        /// <summary>
        /// The city tab lights for a fighting city or a claimable occupation award.
        /// </summary>
        public bool CheckCityTabRed() { return CheckUnionInfo_City() || CheckUnionInfo_OuccpyCity(); }
        public bool CheckSociatyInvite() { return CheckUnionHasInvitation(); }
        /// <summary>
        /// The manage tab lights for untreated applications or the leader's offline time check.
        /// </summary>
        public bool CheckSociatyManage() { return CheckUnionHasuntreatedApply() || CheckUnionHeaderOfflineTime(); }
        /// <summary>
        /// Lights until the stored has-looked flag for the ally seed is set.
        /// </summary>
        public bool CheckSociatySeed() { return !PlayerPrefsManager.Instance.GetSociatyAllySeedHasLooked(); }

        public bool CheckUnionInfo_Basic()
        {
            return CheckUnionSociatyNotice_Private() || CheckUnionSociatyNotice_Public() || CheckUnionUpStage();
        }

        public bool CheckUnionInfo_MapBulding()
        {
            // True when there is a defended city or map building but no defended city, so only a
            // map building is left to account for it.
            return CheckUnionInfo_HasDefenceCityOrMapBuilding() && !CheckUnionInfo_DefenceCity();
        }

        public bool CheckUnionHasUntreatedHelp()
        {
            // Any entry in OtherSupportDatas counts as help waiting.
            return SociatySupportModel.Inst.OtherSupportDatas.Count > 0;
        }

        /// <summary>
        /// 1: others ask for help, 0: nothing.
        /// </summary>
        public int CheckMainSociatySupport()
        {
            // && binds before ?:, so 1 only when the player is in a guild and help is pending.
            return Sociaty.HasSociaty() && CheckUnionHasUntreatedHelp() ? 1 : 0;
        }
        #endregion

        #region 建筑气泡
        // The codes RedPointPref.CheckBuildingBubble_* switch on: 0 none, 1 an upgrade or demolition
        // within the free speed-up time, 2 a harvest, 3 busy (or the hall's soldiers, the dock's
        // award boxes, a free offering or draw), 4 recruits to collect or wounded to heal, 6 idle,
        // 7 guild help to ask.

        /// <summary>
        /// A built building's bubble for a condition: the code, 0 for none.
        /// </summary>
        private int Bubble(BuildingSID sid, bool condition, int code)
        {
            // A building at level 0 or below always gives 0, whatever the condition; a true
            // condition with code 0 also gives 0.
            return condition && BuildingManager.Inst.GetBuildingLv(sid) > 0 ? code : 0;
        }

        /// <summary>
        /// A built building's bubble: 1 while its upgrade or demolition is within the free speed-up
        /// time (RedPointPref.OnFreeSpeedQueue finishes it), else 7 while the guild may be asked to
        /// help it, else the code of its own state.
        /// </summary>
        private int QueueBubble(BuildingSID sid, int state)
        {
            // Finds the building's upgrade or demolition queue, keyed by the sid cast to long.
            MSGQueueItemData queue = MSGQuequeManager.Inst.GetMSGQueue((long)sid, new List<MSGQueueType> { MSGQueueType.BuildingUpgrade, MSGQueueType.BuildingDismantle });
            // With VipCanFreeSpeedTime 300, a LeftTime of 250 gives 1 and 400 falls through; a
            // LeftTime equal to the limit still counts as free.
            if (queue != null && queue.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                return Bubble(sid, true, 1);
            }
            // Help for either the upgrade or the building's function makes the guild-help code
            // possible.
            bool help = BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction(sid, BuildingSpeedOnType.BuildingUpgrade) || BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction(sid, BuildingSpeedOnType.BuildingFunction);
            // Code 7 takes precedence over the building's own state; with no help and state 0 the
            // result is 0.
            return Bubble(sid, true, help ? 7 : state);
        }

        /// <summary>
        /// A function queue of the type: 6 while none runs (idle), 3 while one does.
        /// </summary>
        private int IdleOrBusy(MSGQueueType type)
        {
            // An empty queue list gives 6 (idle); one or more entries give 3.
            return MSGQuequeManager.Inst.GetMSGQueueListByType(type).Count == 0 ? 6 : 3;
        }

        /// <summary>
        /// The altar ignores queues: 3 while forage offerings have free time above 0.
        /// </summary>
        public int CheckBuildingBubbleAltar() { return Bubble(BuildingSID.Altar, GetWorshipFreeTime(WorshipResType.Forage) > 0, 3); }
        /// <summary>
        /// 3 while recruiting, 4 while recruits wait to be collected, 6 idle.
        /// </summary>
        public int CheckBuildingBubbleBarrack()
        {
            // Read once so the chained test below sees one value.
            BarrackRecruitType type = BarracksModel.Inst.RecruitType;
            // InRecruit maps to 3, WaitHavest to 4 and any other type to 6; QueueBubble may still
            // replace the code with 1 or 7.
            return QueueBubble(BuildingSID.Barrack, type == BarrackRecruitType.InRecruit ? 3 : type == BarrackRecruitType.WaitHavest ? 4 : 6);
        }
        /// <summary>
        /// 3 while healing, 4 while wounded wait to be healed.
        /// </summary>
        public int CheckBuildingBubbleInvalides() { return QueueBubble(BuildingSID.Invalides, InvalidesModel.Inst.IsTreatment ? 3 : InvalidesModel.Inst.Data.NowWoundedCount > 0 ? 4 : 0); }
        /// <summary>
        /// The academy's own state comes from whether a Technology queue runs.
        /// </summary>
        public int CheckBuildingBubbleTechnology() { return QueueBubble(BuildingSID.TechnologyAcademy, IdleOrBusy(MSGQueueType.Technology)); }
        /// <summary>
        /// The wall's own state comes from whether a DefensiveWall queue runs.
        /// </summary>
        public int CheckBuildingBubbleDefensiveWall() { return QueueBubble(BuildingSID.DefensiveWall, IdleOrBusy(MSGQueueType.DefensiveWall)); }
        /// <summary>
        /// State 0, so the drill ground shows only 1 or 7 from its queue.
        /// </summary>
        public int CheckBuildingBubbleDrillGround() { return QueueBubble(BuildingSID.DrillGround, 0); }
        /// <summary>
        /// 3 while the hall holds deposited soldiers: the collect bubble.
        /// </summary>
        public int CheckBuildingBubbleWarHall() { return QueueBubble(BuildingSID.WarHall, WarHallModel.Inst.Data.SolderDepostiNum > 0 ? 3 : 0); }
        /// <summary>
        /// The mansion, like the drill ground, has no own state and shows only the queue codes.
        /// </summary>
        public int CheckBuildingBubbleLordMansion() { return QueueBubble(BuildingSID.LordMansion, 0); }
        /// <summary>
        /// The market ignores queues and shows the award code while troop rewards remain.
        /// </summary>
        public int CheckBuildingBubbleMarket() { return Bubble(BuildingSID.MarketPlace, CheckTroopAwardRedPoint(), (int)BuildingBubbleState.GetAward); }
        /// <summary>
        /// The warehouse shows only the queue codes.
        /// </summary>
        public int CheckBuildingBubbleWareHouse() { return QueueBubble(BuildingSID.WareHouse, 0); }
        /// <summary>
        /// 3 while the free draw is ready: free draws left and no cooldown, as the tavern reads it.
        /// </summary>
        public int CheckBuildingBubbleWineShop() { return Bubble(BuildingSID.Lottery, LotteryModel.Instance.GetData(LotteryType.Hero_CoinLottery)?.IsFreeState() == true, 3); }
        /// <summary>
        /// The tower shows only the queue codes.
        /// </summary>
        public int CheckBuildingBubbleEagTower() { return QueueBubble(BuildingSID.EagleTower, 0); }
        /// <summary>
        /// 3 while award boxes wait at the dock.
        /// </summary>
        public int CheckBuildingBubble_TradeDock() { return QueueBubble(BuildingSID.TradeDock, TradeDockModel.Inst.Data.CurAwardBoxNum > 0 ? 3 : 0); }

        /// <summary>
        /// A resource building shows its harvest bubble this long after its output started.
        /// </summary>
        private const int HARVEST_SHOW_TIME = 3000;

        /// <summary>
        /// A resource building whose store is full enough to harvest: 2, the harvest bubble.
        /// </summary>
        public int CheckBuildingBubbleResource(BuildingSID sid)
        {
            // A building without a matching model gives 0 before any queue lookup.
            BuildingItemData data = BuildingManager.Inst.GetMatchBuildingModel(sid);
            // Elapsed time is GetSecondTime minus OutputStartTime. A difference of 3200 gives
            // state 2 and 1000 gives state 0, though QueueBubble can still turn either into 1 or
            // 7.
            return data == null ? 0 : QueueBubble(sid, HonorCore.Time.TimeKit.GetSecondTime() - data.OutputStartTime >= HARVEST_SHOW_TIME ? 2 : 0);
        }

        /// <summary>Nonzero when an activity has something to collect.</summary>
        public int CheckBuildingBubbleCarnival()
        {
            // Code 1 whenever any activity's point is on; unlike the other bubbles, this skips the
            // building level check.
            return CheckActivityRedPoint_MainView() ? 1 : 0;
        }
        #endregion

        #region 城镇建筑
        /// <summary>
        /// A town building of my guild that can be worked on (idle, not destroyed).
        /// </summary>
        public bool CheckBuildingState(MapTileTownBuildingData building)
        {
            MapBuildingState state = building.GetCurBuildingState();
            // Both Idle and Destroyed count as states that can be worked on.
            return state == MapBuildingState.Idle || state == MapBuildingState.Destroyed;
        }

        public bool CheckTypeBuildingState(MapTileTownData data, Def.TownBuildingType type)
        {
            Dictionary<int, MapTileTownBuildingData> buildings;
            // A town that isn't my guild's, or one with no buildings of this type, gives false.
            if (!data.IsMySociatyData || !data.TileBuildingDataDic.TryGetValue(type, out buildings))
            {
                return false;
            }
            // The first workable building of the type ends the search.
            foreach (MapTileTownBuildingData building in buildings.Values)
            {
                if (CheckBuildingState(building))
                {
                    return true;
                }
            }
            return false;
        }

        public bool CheckTownAllBuildingsState(MapTileTownData data)
        {
            // Each type key is looked up again in CheckTypeBuildingState, which also repeats the
            // guild test.
            foreach (Def.TownBuildingType type in data.TileBuildingDataDic.Keys)
            {
                if (CheckTypeBuildingState(data, type))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        public override void Dispose()
        {
            base.Dispose();
            // Swapped after base.Dispose, so the next Instance read gets a fresh object with
            // m_bOfficialChanged false.
            instance = new RedPointModel();
        }
    }
}
