/*
 * Drives one red-dot badge on a UI element. A caller picks what the badge tracks through one of
 * the Init helpers, which store a RedPointType plus up to two arguments in m_Type, m_Data and
 * m_Data_2 and then run UpdateData at once. UpdateData also runs on start, on enable, through
 * ForceUpdateData, and whenever the global RedPoint_Update event names this instance's type. It
 * dispatches to a Check method that asks RedPointModel or another model whether to show the badge
 * and what count to print, and the Check methods report through UpdateView, which toggles the Tip
 * child, writes the count and starts or stops the tip animation. Building-bubble types also load
 * an icon into the BuildingFunctionHint button cached by InitBuildingBubble and bind its click
 * action.
 */
using BattleSystem;
using HonorCore;
using HonorCore.Misc;
using HonorFore;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game;
using HonorFore.Asset;
namespace GameLib
{
    /// <summary>
    /// Lifecycle: OnAwake subscribes to RedPoint_Update and caches the widgets, OnStart and
    /// OnEnable recompute from m_Type, OnDisable resets the tip scale, and OnDestroy removes the
    /// handler. m_Type is serialized, so a badge placed in a prefab can be configured in the
    /// inspector and still be re-targeted later by any Init call.
    /// </summary>
    public class RedPointPref : HonorFore.App.MonoSwitch
    {

        //红点类型
        [SerializeField]
        private RedPointType m_Type;

        //type类型 参数1
        private object m_Data;
        //type类型 参数2
        private object m_Data_2;

        //有时可能需要指引使用
        private GameObject m_objItem;
        //红点图片
        private AorImage m_imgTip;


        //红点本体对象，
        //下列几种建筑气泡大部分公用红点和红点动画，
        //但是，这几种建筑气泡文字略有不同 | 学院、军工、校场、措手不及、兵营所以就直接加载一个红圈图片
        private GameObject m_objTip;
        /// <summary>
        /// Animation on the Tip child, looked up in InitWidget and possibly null. UpdateView plays
        /// or stops it according to isPlayAnimation, and ShowSpecialFunctionBubble stops it before
        /// showing bounce text.
        /// </summary>
        private Animation mTipAnimation;
        /// <summary>
        /// Count label under Tip/Text. UpdateView writes 1 to 99 as digits, "N" above 99, and an
        /// empty string for zero or less.
        /// </summary>
        private Text m_txtTipNum;
        /// <summary>
        /// Guards InitWidget so the child lookups and the optional sprite reload happen once.
        /// UpdateView calls InitWidget when this is still false, so a check that runs before
        /// OnAwake still finds its widgets.
        /// </summary>
        private bool m_bInit = false;

        /// <summary>
        /// These four bubble widgets stay null until InitBuildingBubble looks them up under
        /// Tip/BuildingFunctionHint. Every Check method that loads a bubble icon or binds its click
        /// reads them, so those RedPointTypes need InitBuildingBubble to have run first.
        /// </summary>
        private AorImage m_imgBuildingFunctionHintBg;
        private AorImage m_imgBuildingFunctionHintIcon;
        private Text m_txtBuildingFunctionHintWriting;
        private AorButton m_btnBuildingFunctionHintBtn;

        /// <summary>
        /// Set by OnJustShowHarvestFly and divided by 50 in OnHarvestBtnCallBack to decide how many
        /// harvest icons fly out.
        /// </summary>
        private int ResBuildingHasOutputTime = 0;
        /// <summary>
        /// Template cloned once per flying icon in FlyHarvestUnit; InitBuildingBubble finds it
        /// under Tip/HarvestAnimationUnit.
        /// </summary>
        private GameObject ResBuildingFlyUnit;

        /// <summary>
        /// Cached in OnAwake; FlyHarvestUnit uses its floating layer, UI camera and stage scale to
        /// place each flying icon.
        /// </summary>
        private AorUIManager mUIManager;

        //指引用临时引导图
        private GameObject m_objTipTemp;

        /// <summary>
        /// When ticked in the inspector, InitWidget reloads the Tip image from the common atlas
        /// with its material, replacing whatever sprite the prefab carried.
        /// </summary>
        [SerializeField]
        private bool m_bNeedReloadMat = false;

        /// <summary>
        /// Written by the bubble Check methods before they call UpdateView and read there to play
        /// or stop mTipAnimation. Nothing resets it between checks, so a check that does not touch
        /// it keeps the value left by the previous one.
        /// </summary>
        private bool isPlayAnimation;

        /// <summary>
        /// Subscribes before InitWidget, so the instance hears RedPoint_Update from the moment it
        /// wakes; all instances listen on the same event and filter by type in
        /// OnReceiveRedPointUpdate.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            Main.Inst.GlobalEvent.AddEvent(eNameUI.RedPoint_Update, OnReceiveRedPointUpdate);

            mUIManager = Main.Inst.GetManager<AorUIManager>();
            InitWidget();
        }
        /// <summary>
        /// First evaluation with whatever m_Type holds at this point: the inspector value, or the
        /// type from an Init call made before Start.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            UpdateData(m_Type);
        }


        /// <summary>
        /// Recomputes with the stored type and arguments; unlike Init it leaves m_Type, m_Data and
        /// m_Data_2 untouched.
        /// </summary>
        public void ForceUpdateData()
        {
            UpdateData(m_Type);
        }


        /// <summary>
        /// Binds the Tip child and its Text, sizes the image, hides the tip and clears the count.
        /// The Tip lookups use null-conditional calls, while Tip/Text is written directly, so that
        /// child must exist.
        /// </summary>
        void InitWidget()
        {
            if (m_bInit)
            {
                return;
            }
            // The item is this GameObject itself; AddGuideShowTip parents its clone under it.
            m_objItem = gameObject;
            m_objTip = UIUtils.GetChild(m_objItem, "Tip");
            mTipAnimation = m_objTip?.GetComponent<Animation>();
            m_imgTip = m_objTip?.GetComponent<AorImage>();
            // The reload runs only when both the inspector flag is set and Tip carries an
            // AorImage; the callback sizes the image once the sprite has been loaded.
            if (m_bNeedReloadMat && m_imgTip != null)
            {
                m_imgTip.LoadImage("Atlas/Common/RGB/Common_RGB", "Common_RedPoint", (image) => { image.SetNativeSize(); }, "Atlas/Common/RGB/CommonRGBMat");
            }
            // Sizes the Tip image to its current sprite right away; when the reload above ran, its
            // callback sizes it again after loading.
            if (m_objTip != null) m_objTip.GetComponent<Image>()?.SetNativeSize();
            m_txtTipNum = UIUtils.GetChild<Text>(m_objItem, "Tip/Text");
            m_txtTipNum.fontSize = 20;
            // Starts hidden; the tip becomes visible only through UpdateView with a true result or
            // through AddGuideShowTip's clone.
            m_objTip?.SetActive(false);
            m_txtTipNum.text = "";
            m_bInit = true;
        }
        /// <summary>
        /// Swaps the tip sprite and sizes it natively in the load callback. All three defaults
        /// point at the common red-dot sprite, so the chat and union checks that call it with no
        /// arguments put that sprite back each time. A Tip child is required, since its
        /// GetComponent call is not null-guarded.
        /// </summary>
        public void UpdateRedPointImage(string spriteName = "Common_RedPoint", string atlasPath = "Atlas/Common/RGB/Common_RGB", string materialName = "Atlas/Common/RGB/CommonRGBMat")
        {
            m_objTip?.GetComponent<Image>()?.SetNativeSize();
            m_imgTip = m_objTip.GetComponent<AorImage>();
            if (m_imgTip != null)
            {
                m_imgTip.LoadImage(atlasPath, spriteName, (image) => { image.SetNativeSize(); }, materialName);
            }
            else Log.Error($"RedPointPref has not AorImage Component, sp:{spriteName},atlas:{atlasPath},matName:{materialName}");
        }

        /// <summary>
        /// 添加指引用红点
        /// </summary>
        public void AddGuideShowTip()
        {
            // Clones the Tip under the item at the same local position for guide use; the clone is
            // activated only while the item itself is active. UpdateView destroys it the next time
            // the badge is hidden, so it lives only while the red point stays on.
            m_objTipTemp = UIUtils.AddChild(m_objTip, m_objItem.transform);
            m_objTipTemp.transform.localPosition = m_objTip.transform.localPosition;
            if (m_objItem.activeSelf)
                m_objTipTemp.SetActive(true);
        }

        /// <summary>
        /// Toggles the whole host object; activating it runs OnEnable, which recomputes the badge,
        /// and deactivating runs OnDisable, which resets the tip scale.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        //主界面底部按钮——消息列表
        public void InitMsgqueueTip(MSGQueueShowType type)
        {
            // Types outside the three listed run no Init, so the badge keeps its previous type and
            // arguments.
            switch (type)
            {
                case MSGQueueShowType.InternalAffairs:
                    Init(RedPointType.MsgQueue_InternalAffairs);
                    break;
                case MSGQueueShowType.Others:
                    Init(RedPointType.MsgQueue_Others);
                    break;
                case MSGQueueShowType.Formation:
                    Init(RedPointType.MsgQueue_Formation);
                    break;
            }
        }

        //软妹币列表处红点
        public void InitItemTip(ItemData data)
        {
            // Part-bag items become Item_Part badges that ask RedPointModel whether they can be
            // compounded. A lv_Lock_Box item outside the part bag becomes a good_Part badge
            // checked with ItemData.CanUse, and any other item leaves the badge unchanged.
            if (data.baseData.bagType == (int)ItemBagType.part)
            {
                Init(RedPointType.Item_Part, data);
            }
            else if (data.baseData.childType == (int)ItemChildType.lv_Lock_Box)
            {
                // The ItemData goes into m_Data, where CheckItemEnableUse pattern-matches it
                // before calling CanUse.
                Init(RedPointType.good_Part, data);
            }
        }

        //任务列表处红点
        public void InitTaskTip(TaskType type)
        {
            // TaskType.City maps to the MapTownTask badge, whose count comes from MapTownTaskModel
            // rather than from a task award count; types not listed leave the badge unchanged.
            switch (type)
            {
                case TaskType.ActiveTask:
                    Init(RedPointType.Task_Active);
                    break;
                case TaskType.MainTask:
                    Init(RedPointType.Task_Main);
                    break;
                case TaskType.SociatyTask:
                    Init(RedPointType.Task_Sociaty);
                    break;
                case TaskType.City:
                    Init(RedPointType.MapTownTask);
                    break;
            }
        }

        //始皇界面主页红点
        public void InitHeroTip(RoleData data)
        {
            // Hero_SpecHero is the only case that reaches CheckHeroEnableOp, and UpdateData passes
            // true for its _JustCheckInFormation flag.
            Init(RedPointType.Hero_SpecHero, data);
        }

        
        //英雄碎片
        public void InitHeroPiece(HeroPieceData data)
        {
            // Reuses the Item_Part type with a HeroPieceData argument; CheckItemEnableCompound
            // acts only when m_Data is an ItemData and otherwise leaves the tip as it was.
            Init(RedPointType.Item_Part, data);
        }

        //看始皇界面红点刷新类型
        public void InitHeroViewTag(SoldierType type)
        {
            // The SoldierType is boxed into m_Data and unboxed with a direct cast in UpdateData,
            // so m_Data must still hold a SoldierType whenever this type is evaluated; any other
            // value raises InvalidCastException.
            this.Init(RedPointType.HeroViewTag , type);
        }

        //始皇界面突破阶段所有
        public void InitHeroRiseStage_Tag(RoleData data)
        {
            Init(RedPointType.Hero_RiseStager_Tag, data);
        }

        //始皇界面突破星级所有
        public void InitHeroRiseStar_Tag(RoleData data)
        {
            Init(RedPointType.Hero_RiseStar_Tag, data);
        }

        //始皇界面装备
        public void InitHeroEquip_Tag(RoleData data)
        {
            Init(RedPointType.Hero_Equip_Tag, data);
        }

        //始皇界面资料
        public void InitHeroInfo_Tag(RoleData data)
        {
            Init(RedPointType.Hero_Info_Tag, data);
        }

        //始皇界面——装备处红点
        public void InitHeroEquip_Pos(RoleData data, EquipPart pos)
        {
            // Both arguments are needed: CheckHeroEquip_Change acts only when m_Data is a RoleData
            // and m_Data_2 is an EquipPart.
            Init(RedPointType.Hero_Equip_Pos, data, pos);
        }

        //始皇界面突破阶段阶段单元处红点
        public void InitHeroRiseStage_StageCell(RoleData data, long cellSid)
        {
            // cellSid is boxed as a long, which CheckHeroRiseStage_StageCell tests with is long
            // before unboxing; a boxed int would not match and the badge would not update.
            Init(RedPointType.Hero_RiseStage_StageCell, data, cellSid);
        }

        //始皇界面突破阶段材料处红点
        public void InitHeroRiseStage_Op(RoleData data)
        {
            Init(RedPointType.Hero_RiseStage_Op, data);
        }

        //始皇英灵
        public void InitHeroSoldier_Tag(RoleData data)
        {
            Init(RedPointType.Hero_Soldier, data);

        }

        //聊天分页栏
        public void InitChatTip(ChatChannel channel)
        {
            // Channels other than the four listed leave the badge unchanged.
            switch (channel)
            {
                case ChatChannel.World:
                    Init(RedPointType.Chat_World);
                    break;
                case ChatChannel.Union:
                    Init(RedPointType.Chat_Union);
                    break;

                case ChatChannel.Private:
                    Init(RedPointType.Chat_Private);
                    break;
                case ChatChannel.Legion:
                    Init(RedPointType.Chat_Legion);
                    break;
            }
        }
        //单个私聊处红点
        public void InitPrivateChatTip(string uid)
        {
            // The uid is kept as a string; CheckChatPrivate_ByUid pattern-matches it and asks for
            // that player's unread private messages.
            Init(RedPointType.Chat_Private_Player, uid);
        }

        //章节处
        public void InitLevelAward_Difficulty(LevelDifficultyType type)
        {
            // The difficulty enum is boxed into m_Data and recovered by pattern match in
            // CheckLevelAward_Difficulty.
            Init(RedPointType.Level_Difficulty, type);
        }
        public void InitLevelAward_Before(long chapterId)
        {
            // chapterId is boxed as a long, matching the is long tests in the Level checks.
            Init(RedPointType.Level_Before, chapterId);
        }
        public void InitLevelAward_SpecBox(long chapterId, int index)
        {
            // Level_Award needs a long chapter in m_Data and an int box index in m_Data_2;
            // CheckLevelAward_SpecBox does nothing unless both match.
            Init(RedPointType.Level_Award, chapterId, index);
        }
        public void InitLevelAward_After(long chapterId)
        {
            Init(RedPointType.Level_After, chapterId);
        }

        //具体某队处
        public void InitFormationData(FormationData data)
        {
            // The FormationData in m_Data is handed to RedPointModel to decide whether that
            // formation can be operated on.
            Init(RedPointType.Formation_SpecFormate, data);
        }

        /// <summary>
        /// 七日活动类型红点
        /// </summary>
        public void InitFirstWeekActivity_Type(ShowPanelType type)
        {
            // CheckFirstWeekActivity_Type acts only when m_Data_2 also holds an int day. This call
            // supplies just the type, and Init leaves m_Data_2 as it was, so the day seen is
            // whatever an earlier Init stored there.
            Init(RedPointType.FirstWeekActivity_Type, type);
        }

        /// <summary>
        /// 七日活动天计数红点
        /// </summary>
        public void InitFirstWeekActivity_Day(int day)
        {
            // The day number is boxed as an int and matched with is int in
            // CheckFirstWeekActivity_Day.
            Init(RedPointType.FirstWeekActivity_Day, day);
        }

        /// <summary>
        /// 主界面——资源气泡红点
        /// </summary>
        public void InitBuildingBubbleResource(long areaSid)
        {
            // Sets m_Data directly because InitBuildingBubble calls Init with no arguments, and
            // Init keeps m_Data when none arrive.
            m_Data = areaSid;
            // Clears any building filter left by an earlier event, so the first check evaluates
            // whatever building currently stands on the area.
            mUpdatePassArgsResBuildingSID = -1;
            InitBuildingBubble(RedPointType.BuildingBubble_Resource);
        }

        /// <summary>
        /// Caches the bubble button, its background, inner icon, text and the harvest-fly template.
        /// The lookup is keyed on the button being null, so a second call only re-runs Init with
        /// the new type. Tip/BuildingFunctionHint must exist, as the button's gameObject is read
        /// without a check.
        /// </summary>
        public void InitBuildingBubble(RedPointType _Type)
        {
            if (m_btnBuildingFunctionHintBtn == null)
            {
                m_btnBuildingFunctionHintBtn = UIUtils.GetChild<AorButton>(gameObject, "Tip/BuildingFunctionHint");
                m_imgBuildingFunctionHintBg = m_btnBuildingFunctionHintBtn.gameObject.GetComponent<AorImage>();
                m_imgBuildingFunctionHintIcon = UIUtils.GetChild<AorImage>(m_btnBuildingFunctionHintBtn.gameObject, "InnerIcon");
                m_txtBuildingFunctionHintWriting = UIUtils.GetChild<Text>(m_btnBuildingFunctionHintBtn.gameObject, "Writing");

                // The fly template is looked up under Tip rather than under the button, and is
                // only needed by the resource-harvest effect.
                ResBuildingFlyUnit = UIUtils.GetChild(gameObject, "Tip/HarvestAnimationUnit");
            }
            // Init with no extra arguments keeps any m_Data already stored, such as the area SID
            // set by InitBuildingBubbleResource.
            Init(_Type);
        }

        /// <summary>
        /// The WorshipResType is matched in CheckWorshipFreeTime_ByType, which shows the free-use
        /// count for that resource type.
        /// </summary>
        public void InitWorshipFreeTimeByType(WorshipResType type)
        {
            Init(RedPointType.WorshipFree_ByType, type);
        }

        //活动是否开启——初始化名字
        public void InitActivityTip(string activityName)
        {
            // The name is also the filter OnReceiveRedPointUpdate compares against when an
            // Activity event carries a second argument.
            Init(RedPointType.Activity, activityName);
        }

        //活动是否开启——初始化id
        public void InitActivityTip_Sid(int sid)
        {
            // The sid is boxed as an int and matched with is int in CheckActivityShowRedPoint_Sid.
            Init(RedPointType.Activity_Sid, sid);
        }

        //活动中征伐活动领取初始化
        public void InitActivtyTroopAward(int index)
        {
            // The index is stored in m_Data, while CheckActivityTroopAward reads only
            // RedPointModel.
            Init(RedPointType.RewardTroopAward, index);
        }

        /// <summary>
        /// 主界面帮会建筑气泡红色提示
        /// </summary>
        public void InitMainSociatySupport()
        {
            // BuildingBubble_Sociaty loads an icon into the bubble button when the model reports
            // state 3, so InitBuildingBubble must have cached that button first.
            Init(RedPointType.BuildingBubble_Sociaty);
        }

        /// <summary>
        /// 帮会联盟管理
        /// </summary>
        public void InitSociatyAllyManage()
        {
            Init(RedPointType.SociatyAlly_Manage);
        }

        /// <summary>
        /// 帮会联盟邀请
        /// </summary>
        public void InitSociatyAllyInvite()
        {
            Init(RedPointType.SociatyAlly_Invite);
        }

        /// <summary>
        /// 帮会种子领取
        /// </summary>
        public void InitSociatyAllySeed()
        {
            Init(RedPointType.SociatyAlly_Seed);
        }

        /// <summary>
        /// Stores up to two arguments and the type, then evaluates immediately. Arguments are only
        /// overwritten, never cleared: with one argument m_Data_2 keeps its old value, and with
        /// none both keep theirs. Example: Init(Level_Award, 5L, 2) sets m_Data to 5L and m_Data_2
        /// to 2; a later Init(Level_Before, 7L) changes m_Data to 7L and leaves m_Data_2 at 2.
        /// </summary>
        public void Init(RedPointType type = RedPointType.None, params object[] data)
        {
            // A params array is null only when a caller passes an explicit null; the test keeps
            // that case from throwing.
            if (data != null)
            {
                if (data.Length > 0)
                {
                    m_Data = data[0];
                }
                if (data.Length > 1)
                {
                    m_Data_2 = data[1];
                }
            }
            this.m_Type = type;
            // None hides the tip here because UpdateData returns before reaching UpdateView for
            // None, so nothing else would turn it off.
            if (type == RedPointType.None && m_objTip != null)
            {
                m_objTip.SetActive(false);
            }
            UpdateData(m_Type);
        }

        /// <summary>
        /// 聚贤阁红点
        /// </summary>
        public void InitMagicDragon()
        {
            // MagicDragonMain asks RedPointModel.CheckMagicDragon; the other MagicDragon types
            // read a MagicDragonData from m_Data instead.
            Init(RedPointType.MagicDragonMain);
        }

        /// <summary>
        /// Handles the global RedPoint_Update event. args[0] must be a boxed RedPointType; since
        /// all instances listen on the same event, each one ignores types other than its own.
        /// </summary>
        private void OnReceiveRedPointUpdate(params object[] args)
        {
            // An event with no arguments carries no type, so there is nothing to match.
            if (args.Length == 0)
                return;
            //判断是否为红点对象
            RedPointType type = (RedPointType)args[0];

            if (this.m_Type != type)
                return;

            //活动单独判断
            if (type == RedPointType.Activity && args.Length > 1)
            {
                // args[1] must be a string here; the direct cast raises InvalidCastException for
                // any other type.
                string s = (string)args[1];
                if (m_Data is string dataString && dataString == s)
                {
                    UpdateData(type);
                }
                return;
            }
            // Defaults to a boxed int 0, but the value is read below only when a second argument
            // exists.
            object Data_2 = 0;
            if (1 < args.Length)
            {
                Data_2 = args[1];
            }
            
            // For resource bubbles the second argument, which must be a boxed long, names the
            // building SID the event concerns. Example: an event carrying 1001L makes
            // CheckBuildingBubble_Resource skip every bubble whose area holds a building other
            // than 1001; an event with no SID refreshes them all.
            if (type == RedPointType.BuildingBubble_Resource)
            {
                if (args.Length > 1)
                {
                    mUpdatePassArgsResBuildingSID = (long)Data_2;
                }
                else
                {
                    mUpdatePassArgsResBuildingSID = -1;
                }
            }
            UpdateData(type);
        }
        /// <summary>
        /// -1 means no filter. Set by the event handler and consumed by
        /// CheckBuildingBubble_Resource, which resets it to -1 when the building does not match.
        /// </summary>
        private long mUpdatePassArgsResBuildingSID = -1;
        /// <summary>
        /// Central dispatcher: the type parameter picks the Check method, while the None test reads
        /// the field m_Type. Cases are independent; a type with no case hides the tip.
        /// </summary>
        private void UpdateData(RedPointType type)
        {
            // Before the player model finishes loading nothing is computed and the tip keeps its
            // current state; OnStart, OnEnable, Init and events all come back through here later.
            if (!PlayerModel.Inst.InitFinish)//初始化结束之前，不允许计算红点
                return;
            if (m_Type == RedPointType.None)
            {
                return;
            }
            switch (type)
            {
                case RedPointType.Mail_All:
                    CheckMail_All();
                    break;
                case RedPointType.Mail_BattleReport:
                    CheckMail_ByType(MailType.BattleReport);
                    break;
                case RedPointType.Mail_Normal:
                    CheckMail_ByType(MailType.Normal);
                    break;
                case RedPointType.Mail_System:
                    CheckMail_ByType(MailType.System);
                    break;
                case RedPointType.Official_Salary:
                    CheckOfficialSalary();
                    break;
                case RedPointType.PlayerInfo:
                    CheckPlayerInfoTip();
                    break;
                case RedPointType.MsgQueue_InternalAffairs:
                    CheckMsgQueueByType(MSGQueueShowType.InternalAffairs);
                    break;
                case RedPointType.MsgQueue_Others:
                    CheckMsgQueueByType(MSGQueueShowType.Others);
                    break;
                case RedPointType.MsgQueue_Formation:
                    CheckMsgQueueByType(MSGQueueShowType.Formation);
                    break;
                case RedPointType.Task_All:
                    CheckTaskAwardAll();
                    break;
                case RedPointType.Task_Active:
                    CheckTaskAwardByType(TaskType.ActiveTask);
                    break;
                case RedPointType.Task_Main:
                    CheckTaskAwardByType(TaskType.MainTask);
                    break;
                case RedPointType.Task_Sociaty:
                    CheckTaskAwardByType(TaskType.SociatyTask);
                    break;
                case RedPointType.Main_Bag_All:
                    // Both checks run even when the first is true, because |= does not
                    // short-circuit. Each calls UpdateView itself, and the final UpdateView with
                    // the combined value decides. Example: no compoundable part but a usable lock
                    // box gives views false, then true, then true.
                    bool bShowBagRedPoint = false;
                    //1.1 检查 Part 类型可合成
                    bShowBagRedPoint |= CheckHasItemEnableCompoundByItemBagType(ItemBagType.part, ItemChildType.equipment_part);
                    //2.2 检查 是否有锁妖塔的宝箱
                    bShowBagRedPoint |= CheckLvTreasureAble();
                    UpdateView(bShowBagRedPoint);
                    break;
                case RedPointType.Item_Part_All:
                    // The returned bool is not needed here, since the method has already updated
                    // the view.
                    CheckHasItemEnableCompoundByItemBagType(ItemBagType.part, ItemChildType.equipment_part);
                    break;
                case RedPointType.Item_Part:
                    CheckItemEnableCompound();
                    break;
                case RedPointType.good_Part_All:
                    CheckLvTreasureAble();
                    break;
                case RedPointType.good_Part:
                    CheckItemEnableUse();
                    break;
                case RedPointType.Hero_All:
                    CheckIsExistHeroEnableStrengthen();
                    break;
                case RedPointType.Hero_SpecHero:
                    CheckHeroEnableOp(true);
                    break;
                case RedPointType.Hero_Equip_Tag:
                    CheckHeroEquipTag();
                    break;
                case RedPointType.Hero_Equip_Pos:
                    CheckHeroEquip_Change();
                    break;
                case RedPointType.Hero_Equip_Change:
                    CheckHeroEquipChangeTag();
                    break;
                case RedPointType.Hero_Equip_Strenge:
                    CheckHeroEquipCanStrengthTag();
                    break;
                case RedPointType.Hero_Info_Tag:
                    CheckHeroInfoTag();
                    break;
                case RedPointType.Hero_RiseStager_Tag:
                    CheckHeroRiseStageTag();
                    break;
                case RedPointType.Hero_RiseStar_Tag:
                    this.CheckHeroRiseStarTag();
                    break;
                case RedPointType.Hero_RiseStage_StageCell:
                    CheckHeroRiseStage_StageCell();
                    break;
                case RedPointType.Hero_RiseStage_Op:
                    CheckHeroRiseStage_Op();
                    break;
                case RedPointType.Hero_MainView:
                    CheckHeroOp_MainView();
                    break;
                case RedPointType.Chat_MainView:
                    CheckChat_All();
                    break;
                case RedPointType.Chat_World:
                    CheckChat_ByChannel(ChatChannel.World);
                    break;
                case RedPointType.Chat_Union:
                    CheckChat_ByChannel(ChatChannel.Union);
                    break;
                case RedPointType.Chat_Private:
                    CheckChat_ByChannel(ChatChannel.Private);
                    break;
                case RedPointType.Chat_Legion:
                    CheckChat_ByChannel(ChatChannel.Legion);
                    break;
                case RedPointType.Chat_Private_Player:
                    CheckChatPrivate_ByUid();
                    break;
                case RedPointType.Level_MainView:
                    CheckLevelAward_MainView();
                    break;
                case RedPointType.Level_Difficulty:
                    CheckLevelAward_Difficulty();
                    break;
                case RedPointType.Level_Before:
                    CheckLevelAward_Before();
                    break;
                case RedPointType.Level_After:
                    CheckLevelAward_After();
                    break;
                case RedPointType.Level_Award:
                    CheckLevelAward_SpecBox();
                    break;
                case RedPointType.Formation_All:
                    CheckFormation_All();
                    break;
                case RedPointType.Formation_SpecFormate:
                    CheckFormation_SpecFormation();
                    break;
                case RedPointType.Union_MainView:
                    CheckUnion_MainView();
                    break;
                case RedPointType.Union_Invitation:
                    CheckUnion_Invitation();
                    break;
                case RedPointType.Union_UntreatedApply:
                    CheckUnion_UntreatedApply();
                    break;
                case RedPointType.Union_HeaderOffline:
                    CheckUnion_HeaderOffline();
                    break;
                case RedPointType.Union_Basic:
                    CheckUnion_BasicInfo();
                    break;
                case RedPointType.Union_City:
                    CheckUnion_City();
                    break;
                case RedPointType.Union_OuccpyCity:
                    CheckUnion_OuccpyCity();
                    break;
                case RedPointType.CityTabRed:
                    CheckUnionCityTabRed();
                    break;
                case RedPointType.Union_AttackCity:
                    CheckUnion_AttackCity();
                    break;
                case RedPointType.Union_DefenceCity:
                    CheckUnion_DefenceCity();
                    break;
                case RedPointType.Union_MapBuilding:
                    CheckUnion_MapBuilding();
                    break;
                case RedPointType.Union_Notice_Public:
                    CheckUnion_Notice_Public();
                    break;
                case RedPointType.Union_Notice_Private:
                    CheckUnion_Notice_Private();
                    break;
                case RedPointType.Union_Help:
                    CheckUnion_Help();
                    break;
                case RedPointType.BuildingBubble_Altar:
                    CheckBuildingBubble_Altar();
                    break;
                case RedPointType.BuildingBubble_Barrack:
                    CheckBuildingBubble_Barrack();
                    break;
                case RedPointType.BuildingBubble_TradeDock:
                    CheckBuildingBubble_TradeDock();
                    break;
                case RedPointType.BuildingBubble_DrillGround:
                    CheckBuildingBubble_DrillGround();
                    break;
                case RedPointType.BuildingBubble_WarHall:
                    CheckBuildingBubble_WarHall();
                    break;
                case RedPointType.BuildingBubble_DefensiveWall:
                    CheckBuildingBubble_DefensiveWall();
                    break;
                case RedPointType.BuildingBubble_Invalides:
                    CheckBuildingBubble_Invalides();
                    break;
                case RedPointType.BuildingBubble_LordMansion:
                    CheckBuildingBubble_LordMansion();
                    break;
                case RedPointType.BuildingBubble_Market:
                    CheckBuildingBubble_Market();
                    break;
                case RedPointType.BuildingBubble_Technology:
                    CheckBuildingBubble_Technology();
                    break;
                case RedPointType.BuildingBubble_EagleTower:
                    CheckBuildingBubble_EagleTower();
                    break;
                case RedPointType.BuildingBubble_WineShop:
                    CheckBuildingBubble_WineShop();
                    break;
                case RedPointType.BuildingBubble_WareHouse:
                    CheckBuildingBubble_WareHouse();
                    break;
                case RedPointType.BuildingBubble_Resource:
                    CheckBuildingBubble_Resource();
                    break;
                case RedPointType.BuildingBubble_Carnival:
                    CheckBuildingBubble_Carnival();
                    break;
                case RedPointType.FirstWeekActivity_All:
                    CheckFirstWeekActivity_All();
                    break;
                case RedPointType.FirstWeekActivity_Type:
                    CheckFirstWeekActivity_Type();
                    break;
                case RedPointType.FirstWeekActivity_Day:
                    CheckFirstWeekActivity_Day();
                    break;
                case RedPointType.WorshipFree_ByType:
                    CheckWorshipFreeTime_ByType();
                    break;
                case RedPointType.GrowUpFund_Award:
                    CheckGrowUpFundHasAwardEnableGet();
                    break;
                case RedPointType.Activity:
                    CheckActivityShowRedPoint();
                    break;
                case RedPointType.Activity_Sid:
                    CheckActivityShowRedPoint_Sid();
                    break;
                case RedPointType.RewardTroopAward:
                    CheckActivityTroopAward();
                    break;
                case RedPointType.SignInActivity:
                    CheckSignIn();
                    break;
                case RedPointType.Activity_Main:
                    CheckActivityShowRedPoint_MainView();
                    break;
                case RedPointType.MapTownTask:
                    CheckTownTaskData_FinishNotAward();
                    break;
                case RedPointType.FirstJoinSociaty:
                    CheckFirstJoinSociatyAward();
                    break;
                case RedPointType.TempQueue_MainView:
                    CheckTempQueue_MainView();
                    break;
                case RedPointType.TempQueue_Builing:
                    CheckTempQueue_Building();
                    break;
                case RedPointType.MainView_Up_Bottom:
                    CheckMainUpBottom();
                    break;
                case RedPointType.BuildingBubble_Sociaty:
                    CheckSociatyBuildingBubble_OneKeyHelp();
                    break;
                case RedPointType.QuickQueueMilitary:
                    CheckQuickQueueMilitary();
                    break;
                case RedPointType.Union_Salary:
                    CheckUnion_Salary();
                    break;
                case RedPointType.SociatyAlly_Manage:
                    CheckSociatyAllyManage();
                    break;
                case RedPointType.SociatyAlly_Invite:
                    CheckSociatyAllyInvite();
                    break;
                case RedPointType.SociatyAlly_Seed:
                    CheckSociatyAllySeed();
                    break;
                case RedPointType.TownBuildingState:
                    CheckTownBuildingState();
                    break;
                case RedPointType.TownTypeBuildingState:
                    CheckTypeBuildingState();
                    break;
                case RedPointType.TownAllBuildingsState:
                    CheckTownAllBuildingsState();
                    break;
                case RedPointType.HeroViewTag:
                    // Direct unboxing: m_Data must be a SoldierType whenever this type is active.
                    CheckHeroOpAndHeroPiece_SoldierType((SoldierType)m_Data);
                    break;
                case RedPointType.MagicDragonMain:
                    CheckMagicDragon();
                    break;
                case RedPointType.Union_UpStage:
                    CheckSociatyUpStage();
                    break;
                case RedPointType.Hero_Soldier:
                    CheckHeroSoldier();
                    break;
                case RedPointType.HeroPalaceItemRedPoint:
                    CheckHeroPalaceHvaeRedPoint();
                    break;
                case RedPointType.HeroPalaceMainRedPoint:
                    CheckHeroPalaceMainRed();
                    break;
                case RedPointType.HeroPalaceCanUpLevel:
                    CheckHeroPalaceIsCanUpLevel();
                    break;
                case RedPointType.CityDefenceItemRed:
                    {
                        this.CheckCityDefenceItemRed();
                        // After refreshing the item badge it raises RedPoint_Update for
                        // CityDefenceMainRed, so any main city-defence badge recomputes too; that
                        // event reaches every instance, but only those with type
                        // CityDefenceMainRed act.
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.CityDefenceMainRed);
                        break;
                    }
                case RedPointType.CityDefenceMainRed:
                    this.CheckCityDefenceMainRed();
                    break;
                case RedPointType.SociatyAward:
                    this.CheckSociatyAward();
                    break;
                case RedPointType.KnightGloryTask:
                    this.CheckKnightGloryTask();
                    break;
                case RedPointType.Official_SalaryPop:
                    CheckOfficialPopo();
                    break;
                case RedPointType.SociatyCityAward:
                    CheckSociatyCityAward();
                    break;
                case RedPointType.SociatyActivity_SociatyWindow:
                    CheckSociatyActivity();
                    break;
                case RedPointType.DarkSoulWindow_Call:
                    CheckDarkSoul_Call();
                    break;
                case RedPointType.MagicDragonUpLevel:
                    CheckMagicDragonUpLevel();
                    break;

                case RedPointType.MagicDragonSkillUp:
                    CheckMagicDragonUpSkill();
                    break;
                case RedPointType.MagicDragonUpStar:
                    CheckMagicDragonUpStar();
                    break;
                case RedPointType.MagicDragonCrest:
                    CheckMagicDragonCrest();
                    break;

                default:
                    // Types without a dedicated check hide the tip instead of keeping a stale
                    // state.
                    m_objTip?.SetActive(false);
                    break;
            }
        }


        /// <summary>
        /// Shares RedPointModel.CheckOfficialSalaryTip with CheckOfficialPopo; this variant only
        /// toggles the dot.
        /// </summary>
        private void CheckOfficialSalary()
        {
            bool bShow = RedPointModel.Instance.CheckOfficialSalaryTip();
            UpdateView(bShow);
        }
        /// <summary>
        /// Same salary test as Official_Salary, but when true it turns the bubble into a GetAward
        /// icon whose click guides to the KnightGlory building. InitBuildingBubble must have run.
        /// When false, the button keeps its previous icon and listener while the tip is hidden.
        /// </summary>
        private void CheckOfficialPopo()
        {
            bool bShow = RedPointModel.Instance.CheckOfficialSalaryTip();
            if (bShow)
            {
                // Set before UpdateView so the tip animation starts when the bubble appears.
                isPlayAnimation = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.GetAward), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");

                // JustAddOneButtonEvent is used for every bubble click binding, so a re-check with
                // a new state installs the new action on the same button.
                UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                {
                    FunctionGuide.Instance.GuideBuildingFunction_NoTween(BuildingSID.KnightGlory, ELoadType.Default);
                });
            }
            UpdateView(bShow);
        }
        /// <summary>
        /// 玩家自己的信息
        /// </summary>
        private void CheckPlayerInfoTip()
        {
            bool bShow = RedPointModel.Instance.CheckPlayerInfoTip();
            UpdateView(bShow);
        }

        /// <summary>
        /// 邮件红点
        /// </summary>
        private void CheckMail_All()
        {
            // The unread count is passed on as well, so UpdateView prints it, with "N" above 99.
            int mailNum = RedPointModel.Instance.CheckMailAll();

            bool bShow = mailNum > 0;
            UpdateView(bShow, mailNum);
        }
        /// <summary>
        /// 邮件-子分类红点
        /// </summary>
        private void CheckMail_ByType(MailType type)
        {
            // Same as the mail total but limited to one MailType; the three mail sub-types differ
            // only in the type passed here.
            int mailNum = RedPointModel.Instance.CheckMailByType(type);
            bool bShow = mailNum > 0;
            UpdateView(bShow, mailNum);
        }

        /// <summary>
        /// 消息列表——子类消息红点
        /// </summary>
        private void CheckMsgQueueByType(MSGQueueShowType type)
        {
            // The count of entries for one message-queue section; zero hides the tip and clears
            // the label.
            int num = RedPointModel.Instance.CheckMsgQueueFreeNum(type);

            bool bShow = num > 0;
            UpdateView(bShow, num);
        }


        /// <summary>
        /// 任务列表——任务汇总
        /// </summary>
        private void CheckTaskAwardAll()
        {
            // Count of claimable task awards across all task types, shown as the tip number.
            int num = RedPointModel.Instance.CheckTaskAwardNumAll();

            bool bShow = num > 0;
            UpdateView(bShow, num);
        }


        /// <summary>
        /// 任务列表——按任务类型的红点
        /// </summary>
        private void CheckTaskAwardByType(TaskType type)
        {
            // Per-type award count; the Task_Active, Task_Main and Task_Sociaty cases differ only
            // in the TaskType passed.
            int num = RedPointModel.Instance.CheckTaskAwardNum(type);

            bool bShow = num > 0;
            UpdateView(bShow, num);
        }



        /// <summary>
        /// If m_Data is not an ItemData nothing happens, so the tip keeps its earlier state.
        /// </summary>
        private void CheckItemEnableCompound()
        {
            if (m_Data is ItemData data)
            {
                bool bShow = RedPointModel.Instance.CheckItemEnableCompound(data);
                UpdateView(bShow, 0);
            }
        }
        /// <summary>
        /// Asks the item itself through CanUse instead of RedPointModel; this backs good_Part
        /// badges set by InitItemTip.
        /// </summary>
        private void CheckItemEnableUse()
        {
            if (m_Data is ItemData data)
            {
                bool bShow = data.CanUse();
                UpdateView(bShow, 0);
            }
        }


        /// <summary>
        /// Shows the result on this badge and also returns it so Main_Bag_All can combine it with
        /// the lock-box check.
        /// </summary>
        private bool CheckHasItemEnableCompoundByItemBagType(ItemBagType type, ItemChildType childType)
        {
            bool bShow = RedPointModel.Instance.CheckBagHasEnableCompoundItem(type, childType);
            UpdateView(bShow, 0);
            return bShow;
        }
        /// <summary>
        /// Scans the goods-bag lock boxes and stops at the first usable one; an empty list yields
        /// false and hides the tip.
        /// </summary>
        private bool CheckLvTreasureAble()
        {
            List<ItemData> mItemList = (BagManager.Inst.GetItemListWithBagTypeAndChildType(ItemBagType.goods, ItemChildType.lv_Lock_Box));
            bool able = false;
            for (int i = 0; i < mItemList.Count; i++)
            {
                var item = mItemList[i];
                if (item.CanUse())
                {
                    able = true;
                    break;
                }
            }
            UpdateView(able, 0);
            return able;
        }

        /// <summary>
        /// Main-view hero badge: true when any hero has an available operation according to
        /// RedPointModel.
        /// </summary>
        private void CheckIsExistHeroEnableStrengthen()
        {
            var bShow = RedPointModel.Instance.CheckIsExistHeroEnableOp();
            UpdateView(bShow, 0);
        }

        /// <summary>
        /// _JustCheckInFormation is forwarded to the model; only the Hero_SpecHero case calls this,
        /// and it passes true.
        /// </summary>
        private void CheckHeroEnableOp(bool _JustCheckInFormation = false)
        {
            if (m_Data is RoleData data)
            {
                bool bShow = RedPointModel.Instance.CheckHeroEnableOp(data, _JustCheckInFormation);
                UpdateView(bShow, 0);
            }
        }

        /// <summary>
        /// The hero checks from here on follow one pattern: match m_Data as RoleData, ask
        /// RedPointModel, show the result; a mismatch leaves the tip untouched.
        /// </summary>
        private void CheckHeroRiseStageTag()
        {
            if (m_Data is RoleData data)
            {
                bool bShow = RedPointModel.Instance.CheckHeroRiseStageTag(data);
                UpdateView(bShow);
            }
        }

        private void CheckHeroRiseStarTag()
        {
            if (m_Data is RoleData data)
            {
                bool bShow = RedPointModel.Instance.CheckHeroRiseStarTag(data);
                UpdateView(bShow);
            }
        }

        private void CheckHeroEquipTag()
        {
            if (m_Data is RoleData data)
            {
                bool bShow = RedPointModel.Instance.CheckHeroEquipTag(data);
                UpdateView(bShow);
            }
        }
        private void CheckHeroEquipChangeTag()
        {
            if (m_Data is RoleData data)
            {
                bool bShow = RedPointModel.Instance.CheckHeroHasBetterEquip(data);
                UpdateView(bShow);
            }
        }
        private void CheckHeroEquipCanStrengthTag()
        {
            if (m_Data is RoleData data)
            {
                bool bShow = RedPointModel.Instance.CheckHeroEquipCanStrength(data);
                UpdateView(bShow);
            }
        }
        private void CheckHeroInfoTag()
        {
            if (m_Data is RoleData roleData)
            {
                bool bShow = RedPointModel.Instance.CheckHeroInfoTag(roleData);
                UpdateView(bShow);
            }
        }
        /// <summary>
        /// Needs both a RoleData in m_Data and an EquipPart in m_Data_2 for the per-slot check.
        /// </summary>
        private void CheckHeroEquip_Change()
        {
            if (m_Data is RoleData && m_Data_2 is EquipPart pos)
            {
                RoleData data = m_Data as RoleData;
                bool bShow = RedPointModel.Instance.CheckHeroEquip_Pos(data, pos);
                UpdateView(bShow);
            }
        }
        private void CheckHeroRiseStage_StageCell()
        {
            // Pattern-matches m_Data_2 as a boxed long before the explicit unbox below, so a
            // mismatched type skips the update instead of failing the cast.
            if (m_Data is RoleData && m_Data_2 is long)
            {
                RoleData data = m_Data as RoleData;
                long CellSid = (long)m_Data_2;
                bool bShow = RedPointModel.Instance.CheckHeroRiseStage_StageCell(data, CellSid);
                UpdateView(bShow);
            }
        }
        private void CheckHeroRiseStage_Op()
        {
            if (m_Data is RoleData data)
            {
                bool bShow = RedPointModel.Instance.CheckHeroRiseStage_Op(data);
                UpdateView(bShow);
            }
        }
        /// <summary>
        /// Global hero check with no arguments, used by the Hero_MainView badge.
        /// </summary>
        private void CheckHeroOp_MainView()
        {
            bool bShow = RedPointModel.Instance.CheckHeroOp_MainView();
            UpdateView(bShow);
        }

        //单列武将改变的类型
        private void CheckHeroOpAndHeroPiece_SoldierType(SoldierType type)
        {
            // The soldier type comes from UpdateData's direct unbox of m_Data.
            bool bShow = RedPointModel.Instance.CheckHeroOpAndHeroPiece_SoldierType(type);
            UpdateView(bShow);
        }

        private void CheckMagicDragonRedPoint()
        {
            bool bShow = RedPointModel.Instance.CheckHeroOp_MainView();
            UpdateView(bShow);
        }

        /// <summary>
        /// Reads the hero's soldier info directly: the tip shows when either IsAwaken or IsUpStar
        /// is true.
        /// </summary>
        private void CheckHeroSoldier()
        {
            if (m_Data is RoleData _Data)
            {
                bool bShow = false;
                bShow |= _Data.SoldierInfo.IsAwaken;
                bShow |= _Data.SoldierInfo.IsUpStar;
                UpdateView(bShow);
            }
        }
        private void CheckChat_All()
        {
            // Total unread = private + union + legion; world-channel messages are not counted.
            // Example: 3 private, 0 union and 120 legion give 123, which UpdateView prints as "N".
            int private_unreadNum = RedPointModel.Instance.GetChatUnreadNumByChannel(ChatChannel.Private);
            int union_unreadNum = RedPointModel.Instance.GetChatUnreadNumByChannel(ChatChannel.Union);
            int legion_unreadNum = RedPointModel.Instance.GetChatUnreadNumByChannel(ChatChannel.Legion);
            int total = private_unreadNum + union_unreadNum + legion_unreadNum;
            bool bShow = total > 0;
            // Puts the default red-dot sprite back before showing the count.
            UpdateRedPointImage();
            UpdateView(bShow, total);
        }


        /// <summary>
        /// Shows the unread count for one channel, World included, then restores the default tip
        /// sprite.
        /// </summary>
        private void CheckChat_ByChannel(ChatChannel channel)
        {
            int num = RedPointModel.Instance.GetChatUnreadNumByChannel(channel);
            bool bShow = num > 0;
            UpdateView(bShow, num);
            if (ChatChannel.Private == channel)
            {
                UpdateRedPointImage();
            }
            else
            {
                UpdateRedPointImage();
            }
        }

        private void CheckChatPrivate_ByUid()
        {
            // The sprite is restored before the uid test, so it happens even when m_Data is not a
            // string.
            UpdateRedPointImage();
            if (m_Data is string s)
            {
                int num = RedPointModel.Instance.GetChatPrivateUnreadNumByPlayerUid(s);
                bool bShow = num > 0;
                UpdateView(bShow, num);
            }
        }

        /// <summary>
        /// Level-award badges ask RedPointModel with the arguments stored by the InitLevelAward
        /// helpers; this one needs none.
        /// </summary>
        public void CheckLevelAward_MainView()
        {
            bool bShow = false;
            bShow = RedPointModel.Instance.CheckLevelAward_MainView();
            UpdateView(bShow);
        }

        public void CheckLevelAward_Difficulty()
        {
            // The difficulty must still be the LevelDifficultyType boxed by
            // InitLevelAward_Difficulty.
            if (m_Data is LevelDifficultyType difficulty)
            {
                bool bShow = false;
                bShow = RedPointModel.Instance.CheckLevelAward_Difficulty(difficulty);
                UpdateView(bShow);
            }
        }
        public void CheckLevelAward_Before()
        {
            // Before and After chapters use the same long chapterId pattern; a chapter stored as
            // an int would not match.
            if (m_Data is long chapterId)
            {
                bool bShow = false;
                bShow = RedPointModel.Instance.CheckLevelAward_Before(chapterId);
                UpdateView(bShow);
            }
        }

        public void CheckLevelAward_After()
        {
            if (m_Data is long chapterId)
            {
                bool bShow = false;
                bShow = RedPointModel.Instance.CheckLevelAward_After(chapterId);
                UpdateView(bShow);
            }

        }

        public void CheckLevelAward_SpecBox()
        {
            // Both m_Data (long chapter) and m_Data_2 (int box index) must match, otherwise
            // nothing updates.
            if (m_Data is long chapterId && m_Data_2 is int nboxNum)
            {
                bool bShow = false;
                bShow = RedPointModel.Instance.CheckLevelAward_SpecBox(chapterId, nboxNum);
                UpdateView(bShow);
            }
        }

        /// <summary>
        /// True when RedPointModel finds any formation that can be operated on; the per-formation
        /// variant follows.
        /// </summary>
        private void CheckFormation_All()
        {
            bool bShow = false;
            bShow = RedPointModel.Instance.CheckHasFormationToOperate();
            UpdateView(bShow);
        }

        /// <summary>
        /// Needs the FormationData stored by InitFormationData.
        /// </summary>
        private void CheckFormation_SpecFormation()
        {
            if (m_Data is FormationData data)
            {
                bool bShow = RedPointModel.Instance.CheckFormationEnableOpearte(data);
                UpdateView(bShow);
            }
        }


        private void CheckSociatyCityAward()
        {
            // 当前国家任务领取红点
            bool bShow = SociatySystemModel.Inst.IsCanSociatyAward; 
            // Reads the same SociatySystemModel flag as CheckSociatyAward.
            UpdateView(bShow);
        }

        private void CheckUnion_MainView()
        {
            // Shows the main-view union result; the queries below only decide which branch
            // restores the tip sprite.
            bool bShow = RedPointModel.Instance.CheckUnionMainView();
            UpdateView(bShow);
            if (RedPointModel.Instance.CheckUnionInfo_HasDefenceCityOrMapBuilding())
            {
                UpdateRedPointImage();
            }
            else if (RedPointModel.Instance.CheckUnionInfo_HasAttackCityOrMapBuilding())
            {
                UpdateRedPointImage();
            }
            else
            {
                UpdateRedPointImage();
            }
        }

        /// <summary>
        /// Badge for the union up-stage state reported by RedPointModel.
        /// </summary>
        private void CheckSociatyUpStage()
        {
            bool bShow = RedPointModel.Instance.CheckUnionUpStage();
            UpdateView(bShow);
        }

        private void CheckSociatyActivity()
        {
            bool bShow = SociatySystemModel.Inst.CheckSocaityActivity_RedPoint();
            UpdateView(bShow);
        }

        private void CheckDarkSoul_Call()
        {
            // Looks the activity up by its script name; the result is used without a null check,
            // so that activity must be known to ActivityModel when this type is evaluated.
            ActivityDataBase activity = ActivityModel.Inst.GetActivityByScriptName(
                    "active_darkSoulAttack");
            bool bShow = activity.IsShowRedPoint();
            UpdateView(bShow);
        }

        /// <summary>
        /// m_Data must be a MagicDragonData; anything else, null included, hides the tip, unlike
        /// the pattern-match checks above that leave it untouched.
        /// </summary>
        private void CheckMagicDragonUpLevel()
        {
            bool bShow = false;
            MagicDragonData data;
            data = m_Data as MagicDragonData;
            if (data != null)
            {
                bShow = data.isCanUpLevel();
            }
            UpdateView(bShow);
        }

        /// <summary>
        /// Same shape as the level-up check, asking the dragon data whether it can raise its star.
        /// </summary>
        private void CheckMagicDragonUpStar()
        {
            bool bShow = false;
            MagicDragonData data;
            data = m_Data as MagicDragonData;
            if (data != null)
            {
                bShow = data.isCanUpStar();
            }
            UpdateView(bShow);
        }


        /// <summary>
        /// Reads the IsCanUpSkill property of the bound dragon data; no data hides the tip.
        /// </summary>
        private void CheckMagicDragonUpSkill()
        {
            bool bShow = false;
            MagicDragonData data;
            data = m_Data as MagicDragonData;

            if (data != null)
            {
                bShow = data.IsCanUpSkill;
            }

            UpdateView(bShow);

        }

        /// <summary>
        /// Shows only when a MagicDragonData is bound, the crest function is open and
        /// mFreeCrestCount is exactly zero; any other combination hides the tip.
        /// </summary>
        private void CheckMagicDragonCrest()
        {
            bool bShow = false;
            MagicDragonData data;
            data = m_Data as MagicDragonData;

            if (data != null && FunctionModel.Instance.IsOpen(FUNCTION_ID.MagicDragonCrest) && MagicDragonModel.Instance.mFreeCrestCount == 0)
            {
                bShow = true;
            }

            UpdateView(bShow);

        }


        /// <summary>
        /// The union checks below each forward one RedPointModel query to UpdateView with no count.
        /// </summary>
        private void CheckUnion_Invitation()
        {
            bool bShow = RedPointModel.Instance.CheckUnionHasInvitation();
            UpdateView(bShow);
        }
        private void CheckUnion_UntreatedApply()
        {
            bool bShow = RedPointModel.Instance.CheckUnionHasuntreatedApply();
            UpdateView(bShow);
        }
        private void CheckUnion_HeaderOffline()
        {
            bool bShow = RedPointModel.Instance.CheckUnionHeaderOfflineTime();
            UpdateView(bShow);
        }
        private void CheckUnion_BasicInfo()
        {
            bool bShow = RedPointModel.Instance.CheckUnionInfo_Basic();
            UpdateView(bShow);
        }
        private void CheckUnion_City()
        {
            bool bShow = RedPointModel.Instance.CheckUnionInfo_City();
            UpdateView(bShow);
        }

        private void CheckUnion_DefenceCity()
        {
            bool bShow = RedPointModel.Instance.CheckUnionInfo_DefenceCity();
            UpdateView(bShow);
        }
        private void CheckUnion_MapBuilding()
        {
            bool bShow = RedPointModel.Instance.CheckUnionInfo_MapBulding();
            UpdateView(bShow);
        }
        private void CheckUnion_AttackCity()
        {
            bool bShow = RedPointModel.Instance.CheckUnionInfo_AttackCity();
            UpdateView(bShow);
        }

        private void CheckUnion_OuccpyCity()
        {
            bool bShow = RedPointModel.Instance.CheckUnionInfo_OuccpyCity();
            UpdateView(bShow);
        }
        private void CheckUnionCityTabRed()
        {
            bool bShow=RedPointModel.Instance.CheckCityTabRed();
            UpdateView(bShow);
        }
        private void CheckUnion_Notice_Private()
        {
            bool bShow = RedPointModel.Instance.CheckUnionSociatyNotice_Private();
            UpdateView(bShow);
        }
        private void CheckUnion_Notice_Public()
        {
            bool bShow = RedPointModel.Instance.CheckUnionSociatyNotice_Public();
            UpdateView(bShow);
        }
        private void CheckUnion_Help()
        {
            bool bShow = RedPointModel.Instance.CheckUnionHasUntreatedHelp();
            UpdateView(bShow);
        }

        private void CheckUnion_Salary()
        {
            var bShow = RedPointModel.Instance.CheckUnionHasNotGetSalary();
            UpdateView(bShow);
        }

        /// <summary>
        /// Any non-zero state shows the tip, but only state 3 swaps in the OnceKeySociatyHelp icon
        /// and binds the one-key speed-up; other non-zero states keep whatever icon and listener
        /// the button already had.
        /// </summary>
        private void CheckSociatyBuildingBubble_OneKeyHelp()
        {
            int bubbleState = RedPointModel.Instance.CheckMainSociatySupport();

            if (bubbleState == 3)
            {
                isPlayAnimation = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.OnceKeySociatyHelp), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                // Sizes the icon straight away with the current sprite; the load callback sizes it
                // again once the new sprite arrives.
                m_imgBuildingFunctionHintIcon.SetNativeSize();
                UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                {
                    SociatySupportModel.Inst.OnOneKeySpeed();
                });
            }

            UpdateView(bubbleState != 0);
        }

        /// <summary>
        /// Only state 3 sets the icon and click; its click raises the global
        /// AorButton.IsDisableAllBtn flag before the guide to the Altar starts.
        /// </summary>
        private void CheckBuildingBubble_Altar()
        {
            int bubbleState = RedPointModel.Instance.CheckBuildingBubbleAltar();
            if (bubbleState == 3)
            {
                isPlayAnimation = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.CanFreeFete), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                m_imgBuildingFunctionHintIcon.SetNativeSize();
                UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction_NoTween(BuildingSID.Altar, ELoadType.Default);
                });
            }
            UpdateView(bubbleState != 0);
        }

        /// <summary>
        /// States set here: 1 speed-queue icon with free speed-up, 3 bounce text guiding to the
        /// barrack, 4 recruit icon that harvests, 6 idle icon that guides, 7 ask-for-help icon; 0
        /// and unlisted states change nothing, and 0 hides the tip.
        /// </summary>
        private void CheckBuildingBubble_Barrack()
        {
            int bubbleState = RedPointModel.Instance.CheckBuildingBubbleBarrack();
            // The BarrackRecruiting child must exist under the bubble button, since its lookup
            // result is used without a null check.
            TextBounceEffect FunctionHint = m_btnBuildingFunctionHintBtn.transform.Find("BarrackRecruiting").GetComponent<TextBounceEffect>();
            switch (bubbleState)
            {
                case 0:
                    break;

                case 1:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            OnFreeSpeedQueue(BuildingSID.Barrack);
                        });
                    }
                    break;
                case 3:
                    {
                        isPlayAnimation = false;
                        // States 3 and 6 stop the animation flag and reset the tip's scale and
                        // rotation, so the bubble is left in its neutral pose.
                        m_objTip.transform.localScale = Vector3.one;
                        m_objTip.transform.rotation = Quaternion.Euler(0, 0, 0);

                        // The click is bound on the bounce text's own button, not on the bubble
                        // button.
                        ShowSpecialFunctionBubble(FunctionHint, () =>
                        {
                            AorButton.IsDisableAllBtn = true;
                            FunctionGuide.Instance.GuideBuildingFunction_NoTween(BuildingSID.Barrack, ELoadType.Default);
                        });
                    }
                    break;

                case 4:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.CanRecruit), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        m_imgBuildingFunctionHintIcon.SetNativeSize();
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            // State 4 harvests directly through BarracksModel instead of opening a
                            // guide.
                            BarracksModel.Inst.HarvestBarrack();
                        });
                    }
                    break;
                case 6:
                    {
                        isPlayAnimation = false;
                        m_objTip.transform.localScale = Vector3.one;
                        m_objTip.transform.rotation = Quaternion.Euler(0, 0, 0);
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.Idle), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            AorButton.IsDisableAllBtn = true;
                            FunctionGuide.Instance.GuideBuildingFunction_NoTween(BuildingSID.Barrack, ELoadType.Default);
                        });
                    }
                    break;
                case 7:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            BuildingManager.Inst.AskSociatyHelp(BuildingSID.Barrack);
                        });
                    }
                    break;
            }

            // After the switch, only state 3 shows the bounce text and hides the plain background
            // and icon; every other state reverses that, so leaving state 3 brings the normal
            // bubble back.
            FunctionHint.gameObject.SetActive(bubbleState == 3);
            m_imgBuildingFunctionHintBg.enabled = !(bubbleState == 3);
            m_imgBuildingFunctionHintIcon.gameObject.SetActive(!(bubbleState == 3));
            UpdateView(bubbleState != 0);
        }

        /// <summary>
        /// Stops the tip animation, activates the bounce text, hands its direct children to
        /// TextBounceEffect.Init and replaces the text's click listeners with callBack. The
        /// effect's GameObject must carry an AorButton.
        /// </summary>
        private void ShowSpecialFunctionBubble(TextBounceEffect effect, CallBack callBack)
        {
            // A missing effect leaves the bubble unchanged, but the caller has already reset the
            // tip pose.
            if (effect == null) return;
            if (mTipAnimation != null && mTipAnimation.isPlaying)
            {
                mTipAnimation.Stop();
            }

            effect.gameObject.SetActive(true);
            // Collects the direct children in hierarchy order; each child is presumably one
            // bouncing piece of the text.
            var array = new Transform[effect.transform.childCount];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = effect.transform.GetChild(i);
            }
            effect.Init(array, true);
            var tempBtn = effect.GetComponent<AorButton>();
            // Clearing first keeps repeated checks from stacking callbacks on the same button.
            tempBtn.onClick.RemoveAllListeners();
            tempBtn.onClick.AddListener(() =>
            {
                callBack?.Invoke();
            });
        }

        /// <summary>
        /// Only states 1 (free speed-up) and 7 (ask for help) set an icon; any non-zero state still
        /// shows the tip.
        /// </summary>
        private void CheckBuildingBubble_DrillGround()
        {
            int bubbleState = RedPointModel.Instance.CheckBuildingBubbleDrillGround();

            switch (bubbleState)
            {
                case 0:
                    break;

                case 1:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            OnFreeSpeedQueue(BuildingSID.DrillGround);
                        });
                    }
                    break;
                case 7:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            BuildingManager.Inst.AskSociatyHelp(BuildingSID.DrillGround);
                        });
                    }
                    break;
            }

            UpdateView(bubbleState != 0);
        }

        /// <summary>
        /// Besides speed-up and help, state 3 shows a Receive icon with a deposit count and moves
        /// troops on click.
        /// </summary>
        private void CheckBuildingBubble_WarHall()
        {
            int bubbleState = RedPointModel.Instance.CheckBuildingBubbleWarHall();

            switch (bubbleState)
            {
                case 0:
                    break;

                case 1:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            OnFreeSpeedQueue(BuildingSID.WarHall);
                        });
                    }
                    break;
                case 3:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.Receive), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");

                        // The text is the localized Receive label plus the formatted deposit
                        // number, starting with a line break; vertical overflow keeps the extra
                        // line from being clipped by the text box.
                        m_txtBuildingFunctionHintWriting.text = "\n" + Lang.get(BuildingBubbleState.Receive.ToString()) + GameUtils.NumToFormatString(WarHallModel.Inst.Data.SolderDepostiNum);
                        m_txtBuildingFunctionHintWriting.verticalOverflow = VerticalWrapMode.Overflow;
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            WarHallModel.Inst.WarToDrill();
                        });
                    }
                    break;
                case 7:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            BuildingManager.Inst.AskSociatyHelp(BuildingSID.WarHall);
                        });
                    }
                    break;
            }

            UpdateView(bubbleState != 0);
        }

        /// <summary>
        /// States 1 and 7 behave as in other buildings; state 3 builds one online-award button per
        /// award box.
        /// </summary>
        private void CheckBuildingBubble_TradeDock()
        {
            int bubbleState = RedPointModel.Instance.CheckBuildingBubble_TradeDock();

            switch (bubbleState)
            {
                case 0:
                    break;

                case 1:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            OnFreeSpeedQueue(BuildingSID.TradeDock);
                        });
                    }
                    break;
                case 3:
                    {
                        //获取在线奖励
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMainViewUpgrade);
                        // The award boxes are shown without the tip animation and in the neutral
                        // pose.
                        isPlayAnimation = false;
                        m_objTip.transform.localScale = Vector3.one;
                        m_objTip.transform.rotation = Quaternion.Euler(0, 0, 0);
                        var battime = TradeDockModel.Inst.Data;
                        // The bubble button itself becomes entry 0 of TradeDockModel's shared list
                        // the first time; later refreshes reuse the stored entries.
                        if (TradeDockModel.Inst.CurAwardBoxImgList.Count == 0)
                        {
                            TradeDockModel.Inst.CurAwardBoxImgList.Add(m_btnBuildingFunctionHintBtn);
                        }
                        // Example: CurAwardBoxNum 3 on an empty list gives the original button
                        // plus two clones at 20 and 40 degrees, all calling GetAwardBox. Entries
                        // beyond the current count are not removed here.
                        for (int i = 0; i < battime.CurAwardBoxNum; i++)
                        {
                            // (i + 1) > Count means index i has no button yet, so one is cloned
                            // next to the bubble; with the original at index 0, cloning starts at
                            // i = 1.
                            if ((i + 1) > TradeDockModel.Inst.CurAwardBoxImgList.Count)
                            {
                                GameObject go = UIUtils.AddChild(m_btnBuildingFunctionHintBtn.gameObject, m_btnBuildingFunctionHintBtn.transform.parent.transform);
                                // Each clone is tilted by a further 20 degrees per index, fanning
                                // the boxes out around the original.
                                go.transform.localEulerAngles += new Vector3(0, 0, 20 * i);
                                TradeDockModel.Inst.CurAwardBoxImgList.Add(go.GetComponent<AorButton>());
                            }
                            var awardBoxBtn = TradeDockModel.Inst.CurAwardBoxImgList[i];
                            // Listeners are replaced on every refresh so each box keeps exactly
                            // one GetAwardBox handler.
                            awardBoxBtn.onClick.RemoveAllListeners();
                            awardBoxBtn.onClick.AddListener(() =>
                            {
                                TradeDockModel.Inst.GetAwardBox();
                            });
                            // Each box loads the online-award icon into its own InnerIcon child,
                            // which must exist; the callback resizes the main bubble icon.
                            awardBoxBtn.transform.Find("InnerIcon").GetComponent<AorImage>().LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA",
                                GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.GetOnlineAward), (_ReturnImage) =>
                            {
                                m_imgBuildingFunctionHintIcon.SetNativeSize();
                            }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        }
                    }
                    break;
                case 7:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            BuildingManager.Inst.AskSociatyHelp(BuildingSID.TradeDock);
                        });
                    }
                    break;
            }

            UpdateView(bubbleState != 0);
        }

        /// <summary>
        /// States 1 and 7 as elsewhere; 3 shows the in-defence icon, and 6 shows the idle icon with
        /// a building guide.
        /// </summary>
        private void CheckBuildingBubble_DefensiveWall()
        {
            int bubbleState = RedPointModel.Instance.CheckBuildingBubbleDefensiveWall();
            switch (bubbleState)
            {
                case 0:
                    break;

                case 1:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            OnFreeSpeedQueue(BuildingSID.DefensiveWall);
                        });
                    }
                    break;
                case 3:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.InDefensiveWall), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");

                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            AorButton.IsDisableAllBtn = true;
                            // Guides to the city-defence upgrade page, pre-selecting
                            // CityDefenceModel's current upgrade id.
                            FunctionGuide.Instance.GuideDefenciveWallWithPreShowId(CityDefenceTag.CityDefenceUpgrade, CityDefenceModel.Instance.CurUpgradeId);
                        });
                    }
                    break;
                case 6:
                    {
                        isPlayAnimation = false;
                        m_objTip.transform.localScale = Vector3.one;
                        m_objTip.transform.rotation = Quaternion.Euler(0, 0, 0);
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.Idle), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            AorButton.IsDisableAllBtn = true;
                            FunctionGuide.Instance.GuideBuildingFunction_NoTween(BuildingSID.DefensiveWall, ELoadType.Default);
                        });
                    }
                    break;
                case 7:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            BuildingManager.Inst.AskSociatyHelp(BuildingSID.DefensiveWall);
                        });
                    }
                    break;
            }

            UpdateView(bubbleState != 0);
        }

        /// <summary>
        /// Mirrors the barrack bubble: bounce text for state 3 from the InvalidesTreating child, a
        /// treat icon for state 4, idle for 6, plus speed-up and help.
        /// </summary>
        private void CheckBuildingBubble_Invalides()
        {
            int type = RedPointModel.Instance.CheckBuildingBubbleInvalides();
            // The InvalidesTreating child must exist under the bubble button.
            TextBounceEffect FunctionHint = m_btnBuildingFunctionHintBtn.transform.Find("InvalidesTreating").GetComponent<TextBounceEffect>();
            switch (type)
            {
                case 0:
                    break;

                case 1:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            OnFreeSpeedQueue(BuildingSID.Invalides);
                        });
                    }
                    break;
                case 3:
                    {
                        isPlayAnimation = false;
                        m_objTip.transform.localScale = Vector3.one;
                        m_objTip.transform.rotation = Quaternion.Euler(0, 0, 0);

                        ShowSpecialFunctionBubble(FunctionHint, () =>
                        {
                            AorButton.IsDisableAllBtn = true;
                            FunctionGuide.Instance.GuideBuildingFunction_NoTween(BuildingSID.Invalides, ELoadType.Default);
                        });
                    }
                    break;
                case 4:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.CanTreat), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            AorButton.IsDisableAllBtn = true;
                            FunctionGuide.Instance.GuideBuildingFunction_NoTween(BuildingSID.Invalides, ELoadType.Default);
                        });
                    }
                    break;
                case 6:
                    {
                        isPlayAnimation = false;
                        m_objTip.transform.localScale = Vector3.one;
                        m_objTip.transform.rotation = Quaternion.Euler(0, 0, 0);
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.Idle), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            AorButton.IsDisableAllBtn = true;
                            FunctionGuide.Instance.GuideBuildingFunction_NoTween(BuildingSID.Invalides, ELoadType.Default);
                        });
                    }
                    break;
                case 7:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            BuildingManager.Inst.AskSociatyHelp(BuildingSID.Invalides);
                        });
                    }
                    break;
            }
            // As for the barrack, only state 3 swaps the plain bubble for the bounce text.
            FunctionHint.gameObject.SetActive(type == 3);
            m_imgBuildingFunctionHintBg.enabled = !(type == 3);
            m_imgBuildingFunctionHintIcon.gameObject.SetActive(!(type == 3));
            UpdateView(type != 0);
        }

        /// <summary>
        /// Only speed-up (1) and help (7) set an icon; other non-zero states show the tip with the
        /// previous icon.
        /// </summary>
        private void CheckBuildingBubble_LordMansion()
        {
            int type = RedPointModel.Instance.CheckBuildingBubbleLordMansion();
            switch (type)
            {
                case 0:
                    break;

                case 1:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            OnFreeSpeedQueue(BuildingSID.LordMansion);
                        });
                    }
                    break;
                case 7:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            BuildingManager.Inst.AskSociatyHelp(BuildingSID.LordMansion);
                        });
                    }
                    break;
            }
            UpdateView(type != 0);
        }

        /// <summary>
        /// The market only toggles the tip; no icon or listener is set here.
        /// </summary>
        private void CheckBuildingBubble_Market()
        {
            int bubbleState = RedPointModel.Instance.CheckBuildingBubbleMarket();
            UpdateView(bubbleState != 0);
        }
        /// <summary>
        /// Same layout as the barrack and invalides bubbles, using the TechnologyUpgrading bounce
        /// text for state 3.
        /// </summary>
        private void CheckBuildingBubble_Technology()
        {
            int type = RedPointModel.Instance.CheckBuildingBubbleTechnology();
            // The TechnologyUpgrading child must exist under the bubble button.
            TextBounceEffect FunctionHint = m_btnBuildingFunctionHintBtn.transform.Find("TechnologyUpgrading").GetComponent<TextBounceEffect>();
            switch (type)
            {
                case 0:
                    break;

                case 1:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            OnFreeSpeedQueue(BuildingSID.TechnologyAcademy);
                        });
                    }
                    break;
                case 3:
                    {
                        isPlayAnimation = false;
                        m_objTip.transform.localScale = Vector3.one;
                        m_objTip.transform.rotation = Quaternion.Euler(0, 0, 0);
                        //显示科技研究文字动画
                        ShowSpecialFunctionBubble(FunctionHint, () =>
                        {
                            AorButton.IsDisableAllBtn = true;
                            // Guides to the technology page pre-selecting the technology currently
                            // being upgraded.
                            FunctionGuide.Instance.GuideTechnologyWithPreShowId(TechnologyModel.Instance.CurUpgradeTechId);
                        });
                    }
                    break;
                case 6:
                    {
                        isPlayAnimation = false;
                        m_objTip.transform.localScale = Vector3.one;
                        m_objTip.transform.rotation = Quaternion.Euler(0, 0, 0);
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.Idle), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            AorButton.IsDisableAllBtn = true;
                            FunctionGuide.Instance.GuideBuildingFunction_NoTween(BuildingSID.TechnologyAcademy, ELoadType.Default);
                        });
                    }
                    break;
                case 7:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            BuildingManager.Inst.AskSociatyHelp(BuildingSID.TechnologyAcademy);
                        });
                    }
                    break;
            }
            // Only state 3 shows the bounce text; the plain bubble returns for every other state.
            FunctionHint.gameObject.SetActive(type == 3);
            m_imgBuildingFunctionHintBg.enabled = !(type == 3);
            m_imgBuildingFunctionHintIcon.gameObject.SetActive(!(type == 3));
            UpdateView(type != 0);
        }
        /// <summary>
        /// Only speed-up (1) and help (7) set an icon; any other non-zero state shows the tip
        /// unchanged.
        /// </summary>
        private void CheckBuildingBubble_WareHouse()
        {
            int type = RedPointModel.Instance.CheckBuildingBubbleWareHouse();
            switch (type)
            {
                case 0:
                    break;

                case 1:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            OnFreeSpeedQueue(BuildingSID.WareHouse);
                        });
                    }
                    break;
                case 7:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            BuildingManager.Inst.AskSociatyHelp(BuildingSID.WareHouse);
                        });
                    }
                    break;
            }

            UpdateView(type != 0);
        }

        /// <summary>
        /// Recomputes on every activation, so a badge that was inactive while its data changed
        /// catches up as soon as it is shown.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateData(m_Type);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Resets the tip scale on deactivation so a scale left by the tip animation does not
            // carry over; this needs the Tip child to exist.
            m_objTip.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// m_Data must hold the area SID as a boxed long, as set by InitBuildingBubbleResource; the
        /// direct unbox fails for anything else.
        /// </summary>
        private void CheckBuildingBubble_Resource()
        {
            // The area is resolved on every check, so the bubble follows whichever building
            // currently occupies the area.
            BuildingAreaItemData itemData = BuildingManager.Inst.GetMatchBuildingAreaModel((long)m_Data);
            // When an event named a building SID other than this area's, the filter is cleared and
            // the method returns, leaving the tip as it was.
            if (mUpdatePassArgsResBuildingSID != -1 && mUpdatePassArgsResBuildingSID != itemData.BuildingItemData.SID)
            {
                mUpdatePassArgsResBuildingSID = -1;
                return;
            }
            // States set here: 1 free speed-up, 2 harvest icon for the building's output resource,
            // 7 ask for help; 0 hides the tip.
            int type = RedPointModel.Instance.CheckBuildingBubbleResource((BuildingSID)itemData.BuildingItemData.SID);
            switch (type)
            {
                case 0:
                    break;

                case 1:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            OnFreeSpeedQueue((BuildingSID)itemData.BuildingItemData.SID);
                        });
                    }
                    break;
                case 2:
                    {
                        isPlayAnimation = true;
                        // The icon name is derived from the building's output type, so different
                        // resource buildings show different harvest icons.
                        string resName = GameUtils.GetHarvestShowResIconPath((ResType)itemData.BuildingItemData.GetOutputType());
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", resName,
                        (_ReturnImage) =>
                        {
                            // A null image in the callback hides the whole tip instead of showing
                            // an empty bubble.
                            if (_ReturnImage == null)
                            {
                                m_objTip.SetActive(false);
                                return;
                            }
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            // Harvests with _IsHarvestSameType set to true.
                            OnResBuildingHarvest(true);
                        });
                    }
                    break;
                case 7:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA",
                            GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp), (_ReturnImage) =>
                            {
                                m_imgBuildingFunctionHintIcon.SetNativeSize();
                            }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            BuildingManager.Inst.AskSociatyHelp((BuildingSID)itemData.BuildingItemData.SID);
                        });
                    }
                    break;
            }
            UpdateView(type != 0);
        }

        /// <summary>
        /// Only state 3 sets the free-lottery icon; its click sets the global button lock, plays a
        /// sound and guides to the Lottery building.
        /// </summary>
        private void CheckBuildingBubble_WineShop()
        {
            int bubbleState = RedPointModel.Instance.CheckBuildingBubbleWineShop();
            if (bubbleState == 3)
            {

                isPlayAnimation = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.CanFreeLottery), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    GameAudioManager.Inst.PlayAudioByID(300023);
                    FunctionGuide.Instance.GuideBuildingFunction_NoTween(BuildingSID.Lottery, ELoadType.Default);
                });
            }
            UpdateView(bubbleState != 0);
        }
        private void CheckBuildingBubble_EagleTower()
        {
            int type = RedPointModel.Instance.CheckBuildingBubbleEagTower();
            // Without a case for 0 the switch simply does nothing, and the later UpdateView hides
            // the tip.
            switch (type)
            {
                case 1:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            OnFreeSpeedQueue(BuildingSID.EagleTower);
                        });
                    }
                    break;
                case 7:
                    {
                        isPlayAnimation = true;
                        m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp), (_ReturnImage) =>
                        {
                            m_imgBuildingFunctionHintIcon.SetNativeSize();
                        }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                        UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                        {
                            BuildingManager.Inst.AskSociatyHelp(BuildingSID.EagleTower);
                        });
                    }
                    break;
            }

            UpdateView(type != 0);
        }

        private void CheckBuildingBubble_Carnival()
        {
            var bShow = RedPointModel.Instance.CheckBuildingBubbleCarnival();
            // The carnival state is an int; any non-zero value shows the tip, with no icon or
            // listener set.
            UpdateView(bShow != 0);
        }


        /// <summary>
        /// 国家英雄殿任务
        /// </summary>
        public void CheckKnightGloryTask()
        {
            // The task id must be a boxed int in m_Data; TaskSystemModel decides whether that task
            // shows a badge.
            if (m_Data is int Id)
            {
                var bShow = TaskSystemModel.Inst.CheckKnightGloryTaskRed(Id);
                UpdateView(bShow);
            }
        }

        #region Btn_CallBack

        /// <summary>
        /// Resolves the building currently on the bound area and asks BuildingManager to harvest
        /// it, passing _IsHarvestSameType through; the bubble click passes true.
        /// </summary>
        public void OnResBuildingHarvest(bool _IsHarvestSameType)
        {
            // Like the resource check, this unboxes m_Data as the area's long SID.
            BuildingItemData data = BuildingManager.Inst.GetMatchBuildingAreaModel((long)m_Data).BuildingItemData;
            if (data == null)
            {
                return;
            }
            BuildingManager.Inst.HarvestResource(data.SID, _IsHarvestSameType);
        }

        /// <summary>
        /// Plays only the fly-out effect; the output time passed in decides how many icons fly.
        /// </summary>
        public void OnJustShowHarvestFly(int _ResHasOutPutTime)
        {
            ResBuildingHasOutputTime = _ResHasOutPutTime;
            OnHarvestBtnCallBack();
        }

        void OnHarvestBtnCallBack()
        {
            // Icons = output time / 50, capped at 15, and 3 when the quotient is below 1.
            // Examples: 120 gives 2, 49 gives 3, 1000 gives 15.
            int HarvestFlyNum = ResBuildingHasOutputTime / 50;
            if (HarvestFlyNum > 15)
            {
                //最多15个飞丸子
                HarvestFlyNum = 15;
            }
            if (HarvestFlyNum < 1)
            {
                HarvestFlyNum = 3;
            }
            // Unity cannot start a coroutine on an inactive object, so a hidden bubble skips the
            // effect.
            if (base.gameObject.activeInHierarchy)
            {
                // Started by name, which allows a single argument, here the icon count.
                StartCoroutine("FlyHarvestUnit", HarvestFlyNum);
            }
        }
        /// <summary>
        /// Spawns one icon, then waits 0.15 s, until the count runs out; three icons appear at 0,
        /// 0.15 and 0.30 s.
        /// </summary>
        IEnumerator FlyHarvestUnit(int _HarvestFlyNum)
        {
            while (_HarvestFlyNum > 0)
            {
                // Clones the template found by InitBuildingBubble, which must therefore have run.
                GameObject go = UIUtils.AddChild(ResBuildingFlyUnit);
                RectTransform rt = go.transform.GetComponent<RectTransform>();
                // Moves the clone to the UI manager's floating layer so it is drawn above the
                // bubble's own hierarchy.
                mUIManager.AddToFloatingLayer(rt, MainGameBuildingShowItem.SubFloatLayer);
                // Converts the bubble button's world position to screen pixels through the UI
                // camera and uses them directly as the anchored position.
                Vector2 pos = mUIManager.UICamera.WorldToScreenPoint(m_btnBuildingFunctionHintBtn.transform.position);
                // Matches the stage scale so the clone keeps its size after leaving its original
                // parent.
                rt.localScale = mUIManager.StageScale;
                rt.anchoredPosition = new Vector2(pos.x, pos.y);
                //初始化收取图标
                HarvestAninationUnit HvestUnit = go.GetComponent<HarvestAninationUnit>();
                // The building is looked up again for every icon, so each icon uses the output
                // type of whatever stands on the area at that moment.
                BuildingItemData data = BuildingManager.Inst.GetMatchBuildingAreaModel((long)m_Data).BuildingItemData;
                HvestUnit.Init((ResType)data.GetOutputType());
                yield return new WaitForSeconds(0.15f);
                _HarvestFlyNum--;
            }
        }

        /// <summary>
        /// 建筑队列剩余时间在免费加速时间内时，直接完成该队列
        /// </summary>
        /// <param name="_BuildingSID"></param>
        void OnFreeSpeedQueue(BuildingSID _BuildingSID)
        {
            // Fetches the building's upgrade or dismantle queue by SID; only those two queue types
            // are considered.
            var tempQueue = MSGQuequeManager.Inst.GetMSGQueue(
                (long)_BuildingSID, new List<MSGQueueType>()
                {
                    MSGQueueType.BuildingUpgrade,
                    MSGQueueType.BuildingDismantle,
                });

            // Acts only when a queue exists and LeftTime is at most VipCanFreeSpeedTime, equality
            // included. Example: 200 s left with a 300 s window finishes it; 400 s left does
            // nothing.
            if (tempQueue != null && tempQueue.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                tempQueue.NeedTime = 0;
            }
        }

        public void CheckHeroPalaceHvaeRedPoint()
        {
            // m_Data is the group id and m_Data_2 the palace id, both boxed longs; the tip shows
            // when the palace can level up or the group has a palace that can take a hero.
            if (m_Data is long GroupID && m_Data_2 is long PlaceId)
            {
                bool bShow = HeroPalaceModel.Instance.GetPalaceIsCanUpByPalaceID(PlaceId) || HeroPalaceModel.Instance.GroupIsHavePalaceCanSetHero(GroupID, PlaceId);
                UpdateView(bShow);
            }
        }
        /// <summary>
        /// Uses the same palace level-up query as the item badge but needs only the palace id.
        /// </summary>
        public void CheckHeroPalaceIsCanUpLevel()
        {
            if (m_Data is long PlaceId)
            {
                bool bShow = HeroPalaceModel.Instance.GetPalaceIsCanUpByPalaceID(PlaceId);
                UpdateView(bShow);
            }
        }


        /// <summary>
        /// Level-up takes priority over seating a hero: state 2 is picked first, state 1 only
        /// otherwise, and both guide to the HeroPalace building.
        /// </summary>
        public void CheckHeroPalaceMainRed()
        {
            int bubbleState = 0;
            if (HeroPalaceModel.Instance.PalaceIsCanUpLevel())
            {
                bubbleState = 2;
                isPlayAnimation = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.CanUpgrade), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                {
                    FunctionGuide.Instance.GuideBuildingFunction_NoTween(BuildingSID.HeroPalace, ELoadType.Default);
                });
            }
            else if (HeroPalaceModel.Instance.GroupIsCanSetHero())
            {
                bubbleState = 1;
                isPlayAnimation = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.CanGoFormation), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat");
                UIUtils.JustAddOneButtonEvent(m_btnBuildingFunctionHintBtn, () =>
                {
                    FunctionGuide.Instance.GuideBuildingFunction_NoTween(BuildingSID.HeroPalace, ELoadType.Default);
                });
            }
            // The icon and click are set before these tests, so a locked building or closed
            // function still forces the state to 0 and hides the tip.
            if (BuildingManager.Inst.IsLock(BuildingSID.HeroPalace))
            {
                bubbleState = 0;
            }
            if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.HeroPalace))
            {
                bubbleState = 0;
            }
            UpdateView(bubbleState != 0);
        }

        private void CheckFirstWeekActivity_All()
        {
            bool bShow = RedPointModel.Instance.CheckFirstWeekActivity_All();
            UpdateView(bShow);
        }

        private void CheckFirstWeekActivity_Type()
        {
            // Needs the ShowPanelType in m_Data and an int day in m_Data_2.
            if (m_Data is ShowPanelType type && m_Data_2 is int day)
            {
                bool bShow = RedPointModel.Instance.CheckFirstWeekActivity_Type(type, day);
                UpdateView(bShow);
            }
        }

        /// <summary>
        /// Needs the int day stored by InitFirstWeekActivity_Day.
        /// </summary>
        private void CheckFirstWeekActivity_Day()
        {
            if (m_Data is int day)
            {
                bool bShow = RedPointModel.Instance.CheckFirstWeekActivity_Day(day);
                UpdateView(bShow);
            }
        }
        /// <summary>
        /// Shows its own result and returns it so the main-view activity badge can combine it.
        /// </summary>
        private bool CheckSignIn()
        {
            var bShow = RedPointModel.Instance.CheckSignIn();
            UpdateView(bShow);

            return bShow;
        }
        private void CheckMainBottom()
        {
        }

        /// <summary>
        /// RedPointModel.CheckMainViewUp decides this main-view badge.
        /// </summary>
        private void CheckMainUpBottom()
        {
            bool bShow = RedPointModel.Instance.CheckMainViewUp();
            UpdateView(bShow);
        }


        /// <summary>
        /// RedPointModel decides this one; no count is shown.
        /// </summary>
        private void CheckQuickQueueMilitary()
        {
            bool bShow = RedPointModel.Instance.CheckQuickQueueMilitary();
            UpdateView(bShow);
        }

        private void CheckWorshipFreeTime_ByType()
        {
            if (m_Data is WorshipResType type)
            {
                // The free-use count is printed in the tip; zero hides it.
                int num = RedPointModel.Instance.GetWorshipFreeTime(type);
                UpdateView(num > 0, num);
            }
        }


        /// <summary>
        /// Needs the activity script name stored by InitActivityTip.
        /// </summary>
        private void CheckActivityShowRedPoint()
        {
            if (m_Data is string scriptName)
            {
                bool bShow = RedPointModel.Instance.CheckActivityRedPoint(scriptName);
                UpdateView(bShow);
            }
        }
        /// <summary>
        /// Needs the int sid stored by InitActivityTip_Sid.
        /// </summary>
        private void CheckActivityShowRedPoint_Sid()
        {
            if (m_Data is int sid)
            {
                bool bShow = RedPointModel.Instance.CheckActivityRedPoint_Sid(sid);
                UpdateView(bShow);
            }
        }

        /// <summary>
        /// 活动部队奖励领取红点
        /// </summary>
        private void CheckActivityTroopAward()
        {
            // Reads only RedPointModel, not the index stored by InitActivtyTroopAward.
            bool bShow = RedPointModel.Instance.CheckTroopAwardRedPoint();
            UpdateView(bShow);
        }
        /// <summary>
        /// 主界面右侧活动红点
        /// </summary>
        private void CheckActivityShowRedPoint_MainView()
        {
            // Combines the activity result with the sign-in check; CheckSignIn calls UpdateView
            // itself, and the final call with the combined value decides. Example: activity false,
            // sign-in true gives views true, then true.
            var showRed = RedPointModel.Instance.CheckActivityRedPoint_MainView();
            showRed |= CheckSignIn();
            UpdateView(showRed);
        }

        private void CheckGrowUpFundHasAwardEnableGet()
        {
            bool bShow = GrowUpFundsModel.Instance.CheckHasFundEnableGet();
            UpdateView(bShow);
        }

        /// <summary>
        /// 国家任务
        /// </summary>
        private void CheckTownTaskData_FinishNotAward()
        {
            // The show flag and the count come from two different models, so the tip can appear
            // with an empty label when the count is 0.
            bool bShow = RedPointModel.Instance.CheckTownTask_HasFinishNotAward();
            int num = MapTownTaskModel.Inst.FinishButNotAwardTsakNum();
            UpdateView(bShow, num);
        }

        private void CheckFirstJoinSociatyAward()
        {
            var bShow = JoinSociatyAwardModel.Inst.IsShowRedPoint();
            UpdateView(bShow);
        }

        /// <summary>
        /// RedPointModel decides the temporary-queue badges on the main view and on the building.
        /// </summary>
        public void CheckTempQueue_MainView()
        {
            bool bShow = RedPointModel.Instance.CheckTempQueue_MainView();
            UpdateView(bShow);
        }

        public void CheckTempQueue_Building()
        {
            bool bShow = RedPointModel.Instance.CheckTempQueue_Building();
            UpdateView(bShow);
        }

        /// <summary>
        /// Needs the MapTileTownBuildingData stored by Init.
        /// </summary>
        private void CheckTownBuildingState()
        {
            if (m_Data is MapTileTownBuildingData building)
            {
                bool bShow = RedPointModel.Instance.CheckBuildingState(building);
                UpdateView(bShow);
            }
        }

        private void CheckTypeBuildingState()
        {
            if (m_Data is MapTileTownData data)
            {
                // m_Data_2 is unboxed directly to Def.TownBuildingType, so it must hold one
                // whenever m_Data is a MapTileTownData.
                var type = (Def.TownBuildingType)m_Data_2;
                UpdateView(RedPointModel.Instance.CheckTypeBuildingState(data, type));
            }
        }

        /// <summary>
        /// Checks every building of the town passed in m_Data at once.
        /// </summary>
        private void CheckTownAllBuildingsState()
        {
            if (m_Data is MapTileTownData data)
            {
                UpdateView(RedPointModel.Instance.CheckTownAllBuildingsState(data));
            }
        }

        /// <summary>
        /// 帮会联盟管理红点
        /// </summary>
        public void CheckSociatyAllyManage()
        {
            // The alliance badges below each forward one RedPointModel query with no arguments.
            bool bShow = RedPointModel.Instance.CheckSociatyManage();
            UpdateView(bShow);
        }

        /// <summary>
        /// 帮会联盟邀请红点
        /// </summary>
        public void CheckSociatyAllyInvite()
        {
            bool bShow = RedPointModel.Instance.CheckSociatyInvite();
            UpdateView(bShow);
        }

        /// <summary>
        /// 帮会联盟种子领取红点
        /// </summary>
        public void CheckSociatyAllySeed()
        {
            bool bShow = RedPointModel.Instance.CheckSociatySeed();
            UpdateView(bShow);
        }

        /// <summary>
        /// 城防条目红点
        /// </summary>
        public void CheckCityDefenceItemRed()
        {
            // The city-defence item id must be a boxed long in m_Data.
            if (m_Data is long id)
            {
                bool bShow = CityDefenceModel.Instance.CheckCityDefencrByID(id);
                UpdateView(bShow);
            }
        }

        /// <summary>
        /// 城防主界面红点
        /// </summary>
        public void CheckCityDefenceMainRed()
        {
            // Recomputed whenever a CityDefenceItemRed badge refreshes, because that case raises
            // the event for this type.
            bool bShow = CityDefenceModel.Instance.CheckCityDefenceRedPoint();
            UpdateView(bShow);
        }

        /// <summary>
        /// 古树领取红点(鲜花系统是否挑战boss)
        /// </summary>
        public void CheckSociatyAward()
        {
            // Same flag as CheckSociatyCityAward.
            bool bShow = SociatySystemModel.Inst.IsCanSociatyAward;
            UpdateView(bShow);
        }

        /// <summary>
        /// 聚贤阁主界面红点
        /// </summary>
        public void CheckMagicDragon()
        {
            // Global dragon badge with no arguments.
            bool bShow = RedPointModel.Instance.CheckMagicDragon();
            UpdateView(bShow);
        }

        /// <summary>
        /// Final step of the checks: shows or hides the tip, destroys the guide clone once hidden,
        /// formats the count, then syncs the animation with isPlayAnimation without restarting one
        /// already playing. Examples: 7 prints "7", 150 prints "N", 0 clears the label.
        /// </summary>
        private void UpdateView(bool bShowTip, int tipNum = 0)
        {
            // Covers checks that run before OnAwake, such as an Init on an object that has not
            // woken yet.
            if (!m_bInit)
            {
                InitWidget();
            }
            // Requires the Tip child; the call is not null-guarded here.
            m_objTip.SetActive(bShowTip);

            // The guide clone is removed only when the badge turns off, so while the red point
            // stays on, the clone stays too.
            if (!bShowTip && m_objTipTemp != null)
            {
                UnityEngine.Object.Destroy(m_objTipTemp);
            }
            // Only positive counts are printed, and anything above 99 collapses to "N" to fit the
            // dot.
            if (tipNum > 0)
            {
                if (tipNum > 99)
                {
                    m_txtTipNum.text = "N";

                }
                else
                {
                    m_txtTipNum.text = tipNum.ToString();
                }
            }
            else
            {
                m_txtTipNum.text = "";
            }


            // The animation is optional; without one the tip is simply shown or hidden.
            if (mTipAnimation != null)
            {
                if (isPlayAnimation && !mTipAnimation.isPlaying)
                {
                    mTipAnimation.Play();
                }
                else if (!isPlayAnimation && mTipAnimation.isPlaying)
                {
                    mTipAnimation.Stop();
                }
            }
        }

        protected override void OnDestroy()
        {
            // Removes the RedPoint_Update handler added in OnAwake.
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.RedPoint_Update, OnReceiveRedPointUpdate);
            base.OnDestroy();
            // The award-box list in TradeDockModel is shared and holds this badge's button and its
            // clones, so destroying any badge empties it.
            TradeDockModel.Inst.CurAwardBoxImgList?.Clear();
        }
        #endregion
    }
}
