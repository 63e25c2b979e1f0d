/*
 * Queues one-off popups and tutorial prompts after login and shows them one at a time. Each
 * SpecialWindowInfo pairs a pending flag with a can-show check and a show action, and the list
 * order is the priority: fixed popups are added in the constructor and tutorial entries are
 * appended last. Events and SetNeedShowWindow start a pass that opens the first pending entry
 * whose check passes and sets IsInSpecialWindow. That flag blocks further passes until the entry's
 * close callback clears its pending flag and calls SpecialWindowFinishCallBack, which starts the
 * next pass. Tutorial-done bits are mirrored from a server-stored bitmask into mGuideDataDics.
 */
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Game;
using System;
using System.Collections.Generic;
using UnityEngine;
using static GameLib.Def;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// Holds one level-up step: the level before, the level after and the awards granted. These are
    /// parsed from the server reply in TryShowUserLVUpWindow.
    /// </summary>
    public class UserlVUpItemData
    {
        public int OldLV;
        public int NowLV;
        public List<AwardData> GetAward;
        public UserlVUpItemData(int _OldLV, int _NowLV,List<AwardData> _GetAward)
        {
            this.OldLV = _OldLV;
            this.NowLV = _NowLV;
            this.GetAward = _GetAward;
        }
    }
    /// <summary>
    /// One entry in the popup chain. IsNeedShow starts false and is changed by SetNeedShowWindow
    /// and FinishSkippingWindow.
    /// </summary>
    public class SpecialWindowInfo
    {
        public SpecialWindowType WindowType;
        public bool IsNeedShow;
        public CallbackBool IsCanTriggerCallBack;
        public CallBack TriggerCallBack;
        public SpecialWindowInfo(SpecialWindowType _WindowType, CallbackBool _IsCanTriggerCallBack, CallBack _TriggerCallBack)
        {
            this.WindowType = _WindowType;
            this.TriggerCallBack = _TriggerCallBack;
            this.IsCanTriggerCallBack = _IsCanTriggerCallBack;
        }
    }
    public class SpecialWindowModel : ModelBase
    {
        static SpecialWindowModel instance;
        /// <summary>
        /// An extra gate for TriggerSpecialWindowEvent that starts true. While it is false, no pass
        /// opens anything.
        /// </summary>
        public bool IsJumpFinish = true;
        public List<SpecialWindowInfo> mNeedTriggerWindowInfos;
        /// <summary>
        /// Filled from the level-up award reply. The queue object itself is handed to the level-up
        /// window.
        /// </summary>
        Queue<UserlVUpItemData> LVUpQueue;
        /// <summary>
        /// Maps a building-area precondition value to the id of the first config that has that
        /// precondition.
        /// </summary>
        Dictionary<int, long> mBuildingAreaOpenLVs;
        bool mIsLoginInGame;
        /// <summary>
        /// Set when a pass opens an entry, and cleared by SpecialWindowFinishCallBack or directly
        /// by the tutorial show methods. While it is set, every pass does nothing.
        /// </summary>
        bool IsInSpecialWindow;
        /// <summary>
        /// One flag per GuideDataType. All are false until SetGuideData reads the server mask.
        /// </summary>
        public Dictionary<GuideDataType, bool> mGuideDataDics;

        /// <summary>
        /// Created lazily on first access. Dispose sets the field back to null, so the next access
        /// builds a new model and registers its event handlers again.
        /// </summary>
        public static SpecialWindowModel Inst
        {
            get
            {
                if (instance == null)
                {
                    instance = new SpecialWindowModel();
                }
                return instance;
            }
        }
        public bool IsLoginInGame
        {
            get
            {
                return this.mIsLoginInGame;
            }
            set
            {
                // Only a real change does anything. Becoming true shows the float view, and either
                // change runs a pass, but a pass only opens something while the value is true.
                if (value != this.mIsLoginInGame)
                {
                    this.mIsLoginInGame = value;
                    if (value)
                    {
                        PopViewManager.Instance.ShowFloatView(false);
                    }
                    this.TriggerSpecialWindowEvent();
                }
            }
        }
        /// <summary>
        /// Builds the flag dictionary and the popup list before subscribing to events, because any
        /// handler may start a pass over the list.
        /// </summary>
        SpecialWindowModel()
        {
            LVUpQueue = new Queue<UserlVUpItemData>();
            mNeedTriggerWindowInfos = new List<SpecialWindowInfo>();

            mGuideDataDics = new Dictionary<GuideDataType, bool>();
            Array typeArry = Enum.GetValues(typeof(GuideDataType));
            for (int i = 0; i < typeArry.Length; i++)
            {
                GuideDataType type = (GuideDataType)typeArry.GetValue(i);
                mGuideDataDics.Add(type, false);
            }


            GetBuildingAreaOpenLv();
            // The insertion order below is the pass order: the city attack entry is checked first
            // and the VIP exp entry last among these.
            mNeedTriggerWindowInfos.Add(new SpecialWindowInfo(SpecialWindowType.CITYBATTLEATTACK, IsCanShowCityAttackWindow, TryShowCityAttackWindow));
            mNeedTriggerWindowInfos.Add(new SpecialWindowInfo(SpecialWindowType.CITYEXLIE, IsCanShowCityExlieWindow, TryShowCityExliWindow));
            mNeedTriggerWindowInfos.Add(new SpecialWindowInfo(SpecialWindowType.USERLVUP, IsCanShowUserLVUpWindow, TryShowUserLVUpWindow));
            mNeedTriggerWindowInfos.Add(new SpecialWindowInfo(SpecialWindowType.VIPLVUP, IsCanShowVipLVUpWindow, TryShowVipLVUpWindow));
            mNeedTriggerWindowInfos.Add(new SpecialWindowInfo(SpecialWindowType.USESHEILDTOKEN, IsCanShowUseSheildTokenWindow, TryShowUseSheildTokenWindow));
            mNeedTriggerWindowInfos.Add(new SpecialWindowInfo(SpecialWindowType.DEFENCEWALLGARRISON, IsCanShowDefenceWallGarrisionnWindow, TryShowDefenceWallGarrisionWindow));//城墙驻守打开弹窗
            mNeedTriggerWindowInfos.Add(new SpecialWindowInfo(SpecialWindowType.VIPEXPADD, IsCanShowVIPAddWindow, TryShowVIPAddWindow));//VIP自动得经验

            //新手教学
            InitGuide();


            Main.Inst.Game.GuiStackManager.AddEvent(GameEvent.GUI_CLOSED, TriggerSpecialWindowEvent);///打开界面未关闭，弹特殊界面后面打开的界面会在一层(防止在新手引导中，弹出nonclose界面导致无法关闭)
            Main.Inst.GlobalEvent.AddEvent(eNameUI.RookieGuideFinish, TriggerSpecialWindowEvent);///新手引导结束，弹一次
            Main.Inst.GlobalEvent.AddEvent(eName.OnLvUpdate, SetCanLVUPLogo);///领主等级升级，弹一次
            Main.Inst.GlobalEvent.AddEvent(GameEvent.GAME_INIT, TriggerSpecialWindowEvent);
            Main.Inst.GlobalEvent.AddEvent(eName.OnSpecialWindowFinish, SpecialWindowFinishCallBack);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.MainSceneViewMoveFinish, TriggerSpecialWindowEvent);
            Main.Inst.GlobalEvent.AddEvent(eName.EndGuide, SetGuideEndGame);
            // With tutorials on and the opening animation not yet shown, this subscription is
            // skipped. Login is then marked by SetGuideEndGame once the novice flow has ended.
            if (!Main.Inst.IsShowTeach || MainGameController.HasShowBeginAnimation)
            {
                AppMain.Instance.GlobalEvent.AddEvent(eNameUI.LoadingComplete, SetIsInGame, true);
            }
        }
        private void GetBuildingAreaOpenLv()
        {
            mBuildingAreaOpenLVs = new Dictionary<int, long>();
            long[] sids = ConfigManager.Instance.GetConfigSidDic<BuildingAreaConfig>();
            for (int i = 0; i < sids.Length; i++)
            {
                BuildingAreaConfig temConfig = ConfigManager.Instance.GetConfigFromDic<BuildingAreaConfig>(sids[i]);
                // Preconditions of 0 or 1 are skipped. When several configs share a precondition,
                // the first one in the returned sid order is kept.
                if(temConfig.IsNeedBuild && temConfig.Precondition > 1 && !mBuildingAreaOpenLVs.ContainsKey(temConfig.Precondition))
                {
                    mBuildingAreaOpenLVs.Add(temConfig.Precondition, temConfig.id);
                }
            }
        }


        #region 城市攻占
        public bool IsCanShowCityAttackWindow()
        {
            return TownChangeEffectModel.Inst.NeedShowEffect;
        }
        public void TryShowCityAttackWindow()
        {
            // The effect panel calls this when it is done. Clearing the flag before finishing
            // keeps the next pass from choosing this entry again.
            CallBack listener = () =>
            {
                SetNeedShowWindow(SpecialWindowType.CITYBATTLEATTACK, false);
                SpecialWindowFinishCallBack();
            };
            TownChangeEffectModel.Inst.OpenEffectPanel(listener);
        }
        #endregion
        #region 角色升级弹框
        void SetIsInGame(params object[] _Args)
        {
            // Goes through the property setter, so on the first change the float view is shown and
            // a pass runs.
            IsLoginInGame = true;
        }
        void SetGuideEndGame(params object[] _Args)
        {
            if (TriggerGuideModel.Instance.IsNoviceEnd)
            {
                // Writes the field directly. Unlike SetIsInGame, it neither shows the float view
                // nor starts a pass, so pending entries wait for the next event-driven pass.
                mIsLoginInGame = true;
            }
        }
        /// <summary>
        /// 保证Instance创建
        /// </summary>
        public void CreateInstance()
        {
        }
        /// <summary>
        /// 缓存登录时玩家等级
        /// </summary>
        public void Init(int _NeedShowStartLV)
        {
            if (PlayerPrefsManager.Instance.HasCityExlieInfo())
            {
                SetNeedShowWindow(SpecialWindowType.CITYEXLIE, true);//有城市会自动弹出
            }
            // Example: logging in at level 10 with the player now at 12 requests the level-up
            // popup, while equal levels request nothing.
            if (_NeedShowStartLV < PlayerModel.Inst.Lv)
            {
                SetNeedShowWindow(SpecialWindowType.USERLVUP, true);
            }
        }
        public void SetNeedShowWindow(SpecialWindowType _WindowType, bool _IsNeedShow)
        {
            // During a reconnect every call is ignored, including calls that clear a flag.
            if (PlayerModel.Inst.IsInReconnect)//重连不弹
            {
                return;
            }
            // Only the first entry of that type is updated. If no entry of that type exists, such
            // as a tutorial entry InitGuide skipped, nothing is stored, yet a true value still
            // starts a pass.
            for (int i = 0; i < mNeedTriggerWindowInfos.Count; i++)
            {
                if (mNeedTriggerWindowInfos[i].WindowType == _WindowType)
                {
                    mNeedTriggerWindowInfos[i].IsNeedShow = _IsNeedShow;
                    break;
                }
            }
            // Clearing a flag never starts a pass by itself.
            if (_IsNeedShow)
            {
                TriggerSpecialWindowEvent();
            }
        }
        void TriggerSpecialWindowEvent(params object[] _Args)
        {
            // A pass needs login done, no entry already open, a non-empty player uid and
            // IsJumpFinish.
            if (IsLoginInGame && !IsInSpecialWindow && !string.IsNullOrEmpty(PlayerModel.Inst.Uid) && IsJumpFinish)
            {
                // Pending entries whose check fails are passed over for now and stay pending. At
                // most one entry is opened per pass.
                for (int i = 0; i < mNeedTriggerWindowInfos.Count; i++)
                {
                    SpecialWindowInfo info = mNeedTriggerWindowInfos[i];
                    if (info.IsNeedShow)
                    {
                        if (info.IsCanTriggerCallBack())
                        {
                            // Set before the callback runs, so any pass started from inside the
                            // callback does nothing until this entry finishes.
                            IsInSpecialWindow = true;
                            info.TriggerCallBack();
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true as soon as one formation hero can rise a star, and false for an empty list.
        /// </summary>
        bool HasFormationHeroCanRiseStar()
        {
            List<RoleData> temRole = new List<RoleData>();
            temRole = FormationManager.Instance.GetAllRoleInFormation();
            for (int i = 0; i < temRole.Count; i++)
            {
                bool IsCan = temRole[i].CanRiseStar(false);
                if (IsCan)
                {
                    return true;
                }
            }
            return false;
        }
        bool HasFormationHeroCanRiseStage()
        {
            List<RoleData> temRole = new List<RoleData>();
            temRole = FormationManager.Instance.GetAllRoleInFormation();
            for (int i = 0; i < temRole.Count; i++)
            {
                bool IsCan = temRole[i].CanOneKeyRiseStage(false);
                if (IsCan)
                {
                    return true;
                }
            }
            return false;
        }
        public void SetCanLVUPLogo(params object[] _Args)
        {
            SetNeedShowWindow(SpecialWindowType.USERLVUP, true);
        }
        public bool IsCanShowUserLVUpWindow()
        {
            // Needs no window open, only the main UI showing with no scene move, and no guide
            // running.
            return !ShowWindowManager.Instance.isInOpenWindow && ShowWindowManager.Instance.IsMainUIOnlyAndNoMainSceneMove() && !TriggerGuideModel.Instance.IsInGuide;
        }
        public void TryShowUserLVUpWindow()
        {
            CallBack<ErlArray> listener = (ErlArray _GetArray) =>
            {
                // Only the last element of the reply is read. With 3 entries startIndex is 2, so
                // one step is enqueued. With none, the loop is skipped and the listener finishes
                // at once.
                int startIndex = _GetArray.Value.Length == 0 ? 0 : _GetArray.Value.Length - 1;
                for (int i = startIndex; i < _GetArray.Value.Length; i++)//领主升级奖励
                {
                    // Each entry is read as [old level, new level, award array].
                    ErlArray array = _GetArray.Value[i] as ErlArray;
                    int oldLV = StringUtils.Str2Int(array.Value[0].GetValueString());
                    int newLV = StringUtils.Str2Int(array.Value[1].GetValueString());
                    List<AwardData> gainAward = PlayerModel.Inst.ParseAward(array.Value[2] as ErlArray);
                    LVUpQueue.Enqueue(new UserlVUpItemData(oldLV, newLV, gainAward));
                }
                TryShowUserLvUpQueueWindow();
            };
            GameNetBase.getNet<UserInfoNet>().GetUserLVUpAward(listener);
        }
        public void TryShowUserLvUpQueueWindow()
        {
            CallBack listener = (() =>
            {
                SetNeedShowWindow(SpecialWindowType.USERLVUP, false);
                SpecialWindowFinishCallBack();
            });
            // The window receives the queue and the finish callback. With an empty queue the entry
            // finishes immediately so the chain keeps going.
            if (LVUpQueue.Count > 0)//升级弹窗
            {
                ShowWindowManager.Instance.OpenUI(eWindowType.UserLvUpWindow,ELoadType.Default,new object[] { LVUpQueue, listener });
            }
            else
            {
                listener();
            }
        }
        #endregion
        #region VIP升级
        public bool IsCanShowVipLVUpWindow()
        {
            return !PlayerModel.Inst.isCanShowVIPAddWindow;
        }
        public void TryShowVipLVUpWindow()
        {
            // While the VIP-exp popup is pending, IsCanShowVipLVUpWindow holds this one back, so
            // it opens after that popup.
            if (!PlayerModel.Inst.isCanShowVIPAddWindow)
            {
                CallBack _action = () =>
                {
                    SetNeedShowWindow(SpecialWindowType.VIPLVUP, false);
                    SpecialWindowFinishCallBack();
                };
                // The VIP level-up window calls _action when it closes, which clears this entry
                // and resumes the chain.
                ShowWindowManager.Instance.OpenUI(eWindowType.VIPLVUPWindow, ELoadType.Default, new object[] { _action });
            }
        }
        #endregion
        #region 自动抽卡提示
        void TryShowTenLotteryGuide()
        {
        }
        #endregion
        #region 城市轮换界面
        public bool IsCanShowCityExlieWindow()
        {
            // Unlike the other fixed-popup checks, this one does not test for open windows or the
            // main UI.
            return !TriggerGuideModel.Instance.IsInGuide;
        }
        public void TryShowCityExliWindow()
        {
            CallBack aciton = () =>
            {
                SetNeedShowWindow(SpecialWindowType.CITYEXLIE, false);
                SpecialWindowFinishCallBack();
            };
            // CityExlieModel calls aciton when the rotation flow ends.
            CityExlieModel.Inst.OnCityExlie(aciton);
        }
        #endregion

        public void SetGuideData(int _Data)
        {
            // The raw mask is kept so that later SetServerSelfData calls can change single bits
            // and send the whole value.
            bitMaskData = _Data;
            Array typeArry = Enum.GetValues(typeof(GuideDataType));
            for (int i = 0; i < typeArry.Length; i++)
            {
                GuideDataType type = (GuideDataType)typeArry.GetValue(i);
                // Each enum value is used as a bit mask. If a type's value is 4, data 5 gives 5 &
                // 4 = 4, so true, while data 2 gives 0, so false.
                mGuideDataDics[type] = (_Data & (int)type) != 0;
            }
            // Requests the wall-garrison prompt when its bit is unset, the wall is unlocked and no
            // garrison team exists yet.
            if (mGuideDataDics[GuideDataType.DEFENCEWALLGARRISION] == false)
            {
                if(BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.DefensiveWall).IsUnLock() == true)
                {
                    if (FormationManager.Instance.CheckHasGarrisonTeam() == false)
                    {
                        Inst.SetNeedShowWindow(SpecialWindowType.DEFENCEWALLGARRISON, true);
                    }
                }
            }
        }
        /// <summary>
        /// 1号阵容 3号位有空位
        /// </summary>
        /// <returns></returns>
        bool Formation1Pos3Empty()
        {
            // Reads formation key 1 and treats position index 0 as empty when its State is 0.
            FormationData _formation = FormationManager.Instance.FormationDic[1];
            var _pos = _formation.PositionDataArray[0];
            return _pos.State == 0;
        }
        bool IsCanShowTroopPosOpenWindow()
        {
            FormationData _formation = FormationManager.Instance.FormationDic[1];
            bool _isOpen = _formation.CanEdite();//部队阵容开放中
            // All conditions must hold, and evaluation stops at the first one that fails.
            return !ShowWindowManager.Instance.isInOpenWindow//界面未打开
                && _isOpen
                && ShowWindowManager.Instance.IsMainUIOnlyAndNoMainSceneMove()
                && !TriggerGuideModel.Instance.IsInGuide
                && Formation1Pos3Empty()
                && BagManager.Inst.HasIdleAttackNearRole();
        }
        #region 服务器数据存储
        int bitMaskData;//服务器存储
        void SetServerSelfData(GuideDataType _GuideDataType, bool _IsGuided = true, CallBack<object[]> callBack = null)
        {
            if (_IsGuided)
            {
                // Example: mask 1 with a type value of 4 becomes 5 when guided and stays 1 when
                // cleared, since only that type's bits change.
                bitMaskData |= (int)_GuideDataType;
            }
            else
            {
                bitMaskData &= ~(int)_GuideDataType;
            }
            // The full mask is sent every time. The callback, not this method, decides what
            // happens after the send.
            GameNetBase.getNet<UserInfoNet>().SendSelfData(bitMaskData, callBack);
        }
        #endregion
        #region 使用庇护所提示
        public void UseSheildTokenTimer()//领主创建出城提示
        {
            // Requests the prompt only while its guide flag is false, so once shown it is not
            // requested again.
            if (!mGuideDataDics[GuideDataType.USESHEILDTOKEN])
            {
                Inst.SetNeedShowWindow(SpecialWindowType.USESHEILDTOKEN, true);
            }
        }
        bool IsCanShowUseSheildTokenWindow()
        {
            return !ShowWindowManager.Instance.isInOpenWindow //界面未打开
                && ShowWindowManager.Instance.IsMainUIOnlyAndNoMainSceneMove()
                && !TriggerGuideModel.Instance.IsInGuide;
        }
        void TryShowUseSheildTokenWindow()
        {
            // This entry opens no view of its own. It marks the flag locally and stores the bit on
            // the server, and the chain resumes only inside the send's callback.
            mGuideDataDics[GuideDataType.USESHEILDTOKEN] = true;
            SetServerSelfData(GuideDataType.USESHEILDTOKEN, true, (object[] args) =>
            {
                SetNeedShowWindow(SpecialWindowType.USESHEILDTOKEN, false);
                SpecialWindowFinishCallBack();
            });
        }
        #endregion
        #region 城墙驻守提示
        /// <summary>
        /// 是否可以弹出城墙驻守的界面
        /// </summary>
        /// <returns>true弹出 false不弹出</returns>
        bool IsCanShowDefenceWallGarrisionnWindow()
        {
            return !ShowWindowManager.Instance.isInOpenWindow                                   //界面未打开
                && ShowWindowManager.Instance.IsMainUIOnlyAndNoMainSceneMove()                  //城内
                && !TriggerGuideModel.Instance.IsInGuide                                        //不再引导
                && !FormationManager.Instance.CheckHasGarrisonTeam();                           //没有设置过城墙驻守
        }
        /// <summary>
        /// 城墙驻守
        /// </summary>
        void TryShowDefenceWallGarrisionWindow()
        {
            // Same flow as the shield-token entry, so the chain also waits here on the server
            // callback.
            mGuideDataDics[GuideDataType.DEFENCEWALLGARRISION] = true;
            SetServerSelfData(GuideDataType.DEFENCEWALLGARRISION, true, (object[] args) =>
            {
                SetNeedShowWindow(SpecialWindowType.DEFENCEWALLGARRISON, false);
                SpecialWindowFinishCallBack();
            });
        }
        #endregion
        /// <summary>
        /// VIP自动得经验
        /// </summary>
        #region VIP自动得经验
        bool IsCanShowVIPAddWindow()
        {
            return PlayerModel.Inst.isCanShowVIPAddWindow
                && !TriggerGuideModel.Instance.IsInGuide;       //不再引导
        }
        void TryShowVIPAddWindow()
        {
            CallBack _action = () =>
                {
                    // Clearing this value is what lets a pending VIP level-up entry pass its check
                    // on a later pass.
                    PlayerModel.Inst.isCanShowVIPAddWindow = false;
                    SetNeedShowWindow(SpecialWindowType.VIPEXPADD, false);
                    SpecialWindowFinishCallBack();
                };
            ShowWindowManager.Instance.OpenUI(eWindowType.VIPAutoAddExpWindow, ELoadType.Default, new object[] { _action });
        } 
        #endregion

        #region 新手教学
        void InitGuide()
        {
            // Tutorial entries go after the fixed popups, so they rank last, and a guide that is
            // already done is never added.
            if (!Main.Inst.IsShowTeach) { return; }
            if (!TriggerGuideModel.Instance.IsDidGuideById(5200))
            {
                mNeedTriggerWindowInfos.Add(new SpecialWindowInfo(SpecialWindowType.WarHallGuide, IsCanShowWarHallGuide, ShowWarHallGuide));
            }
            if(!TriggerGuideModel.Instance.IsDidGuideById(5800))
            {
                mNeedTriggerWindowInfos.Add(new SpecialWindowInfo(SpecialWindowType.DragonCrystalGuide, IsCanShowDragonCrystalGuide, ShowDragonCrystalGuide));
            }
            if (!TriggerGuideModel.Instance.IsDidGuideById(5700))
            {
                mNeedTriggerWindowInfos.Add(new SpecialWindowInfo(SpecialWindowType.MonsterGuide, IsCanShowMonsterGuide, ShowMonsterGuide));
            }
            if (!TriggerGuideModel.Instance.IsDidGuideById(6100))
            {
                mNeedTriggerWindowInfos.Add(new SpecialWindowInfo(SpecialWindowType.EquipGudie, IsCanEquipGudie, ShowEquipGudie));
            }
        }
        bool IsCanShowWarHallGuide()
        {
            // The done test is repeated here because the guide can finish after the entry was
            // added.
            return Main.Inst.IsShowTeach
                && !TriggerGuideModel.Instance.IsDidGuideById(5200)
                && !TriggerGuideModel.Instance.IsInGuide
                && BuildingManager.Inst.IsBuildingCanUnlockById(BuildingSID.WarHall)
                && ShowWindowManager.Instance.CurrentWindow == eWindowType.TS_MainPage;
        }
        void ShowWarHallGuide()
        {
            // Tutorial entries do not wait for a close callback. The guide check event is
            // dispatched, IsInSpecialWindow is cleared at once, and the pending flag is cleared
            // only if the guide actually started.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TriggerGuideCheckExcute, 5200L);
            IsInSpecialWindow = false;
            if (TriggerGuideModel.Instance.IsGuidingById(5200))
            {
                SetNeedShowWindow(SpecialWindowType.WarHallGuide, false);
            }
            else
            {
                // If the guide did not start, the flag stays pending for a later pass, and
                // FinishSkippingWindow lets the remaining entries be tried now.
                this.FinishSkippingWindow(SpecialWindowType.WarHallGuide);
            }
        }
        bool IsCanShowDragonCrystalGuide()
        {
            return Main.Inst.IsShowTeach
                && !TriggerGuideModel.Instance.IsDidGuideById(5800)
                && !TriggerGuideModel.Instance.IsInGuide
                && CrystalManager.Instance.IsGuide
                && ShowWindowManager.Instance.CurrentWindow == eWindowType.TS_MainPage;
        }
        void ShowDragonCrystalGuide()
        {
            // Same handling as ShowWarHallGuide, for guide 5800.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TriggerGuideCheckExcute, 5800L);
            IsInSpecialWindow = false;
            if (TriggerGuideModel.Instance.IsGuidingById(5800))
            {
                SetNeedShowWindow(SpecialWindowType.DragonCrystalGuide, false);
            }
            else
            {
                this.FinishSkippingWindow(SpecialWindowType.DragonCrystalGuide);
            }
        }

        bool IsCanShowMonsterGuide()
        {
            return Main.Inst.IsShowTeach
                && !TriggerGuideModel.Instance.IsDidGuideById(5700)
                && !TriggerGuideModel.Instance.IsInGuide
                && FunctionModel.Instance.IsOpen(FUNCTION_ID.Map, false)
                && ShowWindowManager.Instance.CurrentWindow == eWindowType.TS_MainPage;
        }
        void ShowMonsterGuide()
        {
            // Same handling as ShowWarHallGuide, for guide 5700.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TriggerGuideCheckExcute, 5700L);
            IsInSpecialWindow = false;
            if (TriggerGuideModel.Instance.IsGuidingById(5700))
            {
                SetNeedShowWindow(SpecialWindowType.MonsterGuide, false);
            }
            else
            {
                this.FinishSkippingWindow(SpecialWindowType.MonsterGuide);
            }
        }

        bool IsCanEquipGudie()
        {
            // Beyond the guide state, this needs a finished task, more than one hero, the first
            // hero after sorting holding a weapon, and the main page as the current window.
            if (Main.Inst.IsShowTeach
                && !TriggerGuideModel.Instance.IsDidGuideById(6100)
                && !TriggerGuideModel.Instance.IsInGuide
                && TaskSystemModel.Inst.IsTaskAwardByTaskId(724001))
            {
                List<RoleData> Hero = BagManager.Inst.GetAllRole();
                Hero = GameUtils.HeroSortOrder(Hero, RoleSortViewOrder.HeroView, false);
                // Count > 1 means a single hero never qualifies.
                if (Hero != null && Hero.Count > 1 && BagManager.Inst.CheckHeroHasEquipByEquipPart(Hero[0], EquipPart.weapon))
                {                   
                    return ShowWindowManager.Instance.CurrentWindow == eWindowType.TS_MainPage;
                }
            }
            return false;
        }
        void ShowEquipGudie()
        {
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TriggerGuideCheckExcute, 6100L);
            IsInSpecialWindow = false;
            if (TriggerGuideModel.Instance.IsGuidingById(6100))
            {
                SetNeedShowWindow(SpecialWindowType.EquipGudie, false);
            }
            else
            {
                this.FinishSkippingWindow(SpecialWindowType.EquipGudie);
            }
        }
        // Runs the next pass without picking the given entry again, then restores its pending flag.
        private void FinishSkippingWindow(SpecialWindowType _WindowType)
        {
            SpecialWindowInfo info = mNeedTriggerWindowInfos.Find(x => x.WindowType == _WindowType);
            bool needShow = info.IsNeedShow;
            // Without hiding the flag, the pass started below would find this entry still pending
            // with a passing check and could call its show method again.
            info.IsNeedShow = false;
            this.SpecialWindowFinishCallBack();
            info.IsNeedShow = needShow;
        }
        #endregion

        public void SpecialWindowFinishCallBack(params object[] _Arsg)
        {
            // Called by each entry's close callback and by the OnSpecialWindowFinish event.
            // Clearing the flag first is what lets the next pass open something.
            IsInSpecialWindow = false;
            TriggerSpecialWindowEvent();
        }
        public override void Dispose()
        {
            base.Dispose();
            // Clears the model's collections, removes the timer and event handlers listed below,
            // then drops the singleton so Inst builds a new one.
            this.LVUpQueue.Clear();
            this.mNeedTriggerWindowInfos.Clear();
            this.mBuildingAreaOpenLVs.Clear();
            TimerManager.RemoveTimer(UseSheildTokenTimer);
            Main.Inst.Game.GuiStackManager.RemoveEvent(GameEvent.GUI_CLOSED, TriggerSpecialWindowEvent);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RookieGuideFinish, TriggerSpecialWindowEvent);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnLvUpdate, SetCanLVUPLogo);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnSpecialWindowFinish, SpecialWindowFinishCallBack);
            Main.Inst.GlobalEvent.RemoveEvent(GameEvent.GAME_INIT, TriggerSpecialWindowEvent);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.MainSceneViewMoveFinish, TriggerSpecialWindowEvent);
            Main.Inst.GlobalEvent.RemoveEvent(eName.EndGuide, SetGuideEndGame);
            instance = null;
        }
    }
}
