/*
 * Shows a ring of function buttons floating over a clicked city building, and hides it again. A
 * click comes in through PassClickEvent, which does one of three things: unlocks a locked
 * building, opens a window directly for several building kinds, or rebuilds the buttons with
 * RefreshBtnS and animates them in through ShowFuncitonCircle. Buttons are children of the circle
 * layout, reused by index through InitBtn. Most button actions close the ring with
 * HideFunctionCircle, which runs the stored callback when the hide animation ends, or at once if
 * nothing is visible. Global events rebuild or close the ring while it is shown; their listeners
 * are added in OnStart and removed in OnDestroy.
 */
namespace GameLib
{
    using DG.Tweening;
    using HonorCore;
    using HonorCore.Enent;
    using HonorCore.Misc;
    using HonorCore.Time;
    using HonorFore.App;
    using HonorFore.Asset;
    using HonorFore.GUI.AorUI;
    using HonorFore.GUI.AorUI.Components;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI; /// <summary>
                          /// 点击自创建在模型上的colliider弹出建筑功能图
                          /// </summary>
    public class BuildingCircleSelect : MonoSwitch
    {
        /// <summary>
        /// Layout under the child "BtnS" that holds the button instances; its child indices are the
        /// slot numbers that RefreshBtnS fills.
        /// </summary>
        FuncMenuCircleLayout mCircleLayout;
        /// <summary>
        /// Scale applied to the highlighted button after the reveal animation. Its index comes from
        /// m_BiggerIndex.
        /// </summary>
        private float m_BiggerNum = 1.5f;
        /// <summary>
        /// Index of the button to enlarge, or -1 for none. It is set when
        /// TaskSystemModel.Inst.BiggerType is 1 (upgrade button) or 2 (Technology Academy function
        /// button), and reset to -1 after the reveal finishes. For example, with the upgrade button
        /// at slot 0, child 0 grows to 1.5 over 0.1 seconds.
        /// </summary>
        private int m_BiggerIndex = -1;
        /// <summary>
        /// Template under the child "Btn" that is cloned when the layout has fewer children than
        /// the slot being filled.
        /// </summary>
        GameObject mBtnObj;
        /// <summary>
        /// Button whose gray and interactable state OnUpdate toggles every frame for resource
        /// buildings. It is assigned by the default branch of RefreshBtnS and by
        /// SetBtnItemDismantleCancle.
        /// </summary>
        AorButton mHarvestBtn;
        FloatingItemHandler mFloatingHandler;
        /// <summary>
        /// Building area SID of the last click that reached the end of PassClickEvent. Button
        /// actions use it to open windows and to focus the camera.
        /// </summary>
        long mSelectBuildingAreaSID;
        /// <summary>
        /// SID of the clicked building. PassClickEvent sets it before any early return, so OnUpdate
        /// and OnUpgradeBtn use it even for buildings that open a window directly.
        /// </summary>
        long mBuildingSID;
        MajorCityBuildingItemData mBeforeMajorCityItemData, mMajorCityItemData;
        /// <summary>
        /// Callback handed in by PassClickEvent. It is passed as the completion action to the show
        /// and hide animations, and HideFunctionCircle calls and clears it at once when there is
        /// nothing to animate.
        /// </summary>
        CallBack mCallBack;

        /// <summary>
        /// Building model looked up from BuildingManager by mBuildingSID. RefreshBtnS reads its
        /// dispatch flag, link role and queue SID from this, not from the click data.
        /// </summary>
        BuildingItemData mBuildingItemData;

        protected override void OnStart()
        {
            // The root starts hidden. Its four global listeners stay registered for the object's
            // lifetime and are matched one to one in OnDestroy.
            base.OnStart();
            mCircleLayout = transform.Find("BtnS").GetComponent<FuncMenuCircleLayout>();
            mBtnObj = transform.Find("Btn").gameObject;
            gameObject.SetActive(false);
            AppMain.Instance.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshBtnSEvent);
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshBtnsEvent2);
            AppMain.Instance.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, RefreshBtnsEvent2);
            AppMain.Instance.GlobalEvent.AddEvent(eName.HideBuildingCircleSelect, HideBuildingCircleSelect);
        }

        /// <summary>
        /// 主动关闭建筑圆形UI
        /// </summary>
        /// <param name="args"></param>
        void HideBuildingCircleSelect(params object[] args)
        {
            // Handler for the explicit hide event. The optional first argument must be a bool when
            // present, because the cast throws otherwise; without arguments the main scene stays
            // clickable.
            bool _IsMainSceneCanClick = true;
            if (args.Length > 0)
            {
                _IsMainSceneCanClick = (bool)args[0];
            }
            HideFunctionCircle(_IsMainSceneCanClick);
        }

        /// <summary>
        /// 在点击后调用
        /// </summary>
        /// <param name="_MajorCityBuildingData"></param>
        public void PassClickEvent(MajorCityBuildingItemData _MajorCityBuildingData, CallBack _CallBack)
        {
            // The event system is disabled before any branch runs. Whatever runs later must
            // re-enable it, since this method itself never does.
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.DisableEventSystem);
            mCallBack = _CallBack;
            // The incoming data replaces mMajorCityItemData. Everything after this point,
            // including the animation callbacks, reads the new building.
            mBeforeMajorCityItemData = mMajorCityItemData;
            mMajorCityItemData = _MajorCityBuildingData;
            var _ItemData = _MajorCityBuildingData.BuildingAreaItemData.BuildingItemData;
            mBuildingSID = _ItemData.SID;
            // Refreshed on every click so that RefreshBtnS and OnUpdate see the current model for
            // this SID.
            mBuildingItemData = BuildingManager.Inst.GetMatchBuildingModel(mBuildingSID);

            // A building that is neither unlocked nor being unlocked gets no ring. The ring is
            // closed with a tween and the main scene stays clickable.
            if (!_ItemData.IsUnLock() && !_ItemData.IsInUnlock())
            {
                HideFunctionCircle(true, true);

                string _TechName; int _TechLV;
                // IsCanUnlock also fills the tech name and level through its out parameters. The
                // failure message uses them to say which prerequisite is missing.
                if (_ItemData.IsCanUnlock(out _TechName, out _TechLV))
                {
                    BuildingManager.Inst.StartUpgradeOrDirectlyFinish(_MajorCityBuildingData.BuildingAreaSID, mBuildingSID, BuildingOperatorType.DirectlyFinish);
                }
                else
                {
                    string _StrInfo = Lang.get("BuildingUpgrade_PreBuildingRequest", _TechName, _TechLV);
                    PopViewManager.Instance.ShowFloatView(_StrInfo);
                    GameAudioManager.Inst.PlayAudioByID(10005);
                }
            }
            else
            {
                // If the ring is already open for another building, it is closed without a tween.
                // With isHideLast set, the building-name event goes to mSelectBuildingAreaSID,
                // which still holds the previous area because it is only updated at the end of
                // this method.
                if (gameObject.activeInHierarchy)
                {
                    HideFunctionCircle(true, false, true);
                }
                long _AudioID = mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetCircleFunctionAudioID();

                // These building kinds skip the ring entirely. Each case opens its own window,
                // plays the building's audio when its ID is non-zero, hides with the main scene
                // left unclickable, and returns before mSelectBuildingAreaSID is updated.
                switch ((BuildingSID)_MajorCityBuildingData.BuildingAreaItemData.BuildingItemData.SID)
                {
                    case BuildingSID.Altar:
                        {
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.WorshipWindow);
                            if (_AudioID != 0) GameAudioManager.Inst.PlayAudioByID(_AudioID);
                            HideFunctionCircle(false);
                            return;
                        }

                    case BuildingSID.MarketPlace:
                        {
                            ShopMallModel.Inst.OpenPanel(Def.ShopType.Mall, 0);
                            if (_AudioID != 0) GameAudioManager.Inst.PlayAudioByID(_AudioID);
                            HideFunctionCircle(false);
                            return;
                        }
                    case BuildingSID.Lottery:
                        {
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.LotteryWindow);
                            if (_AudioID != 0) GameAudioManager.Inst.PlayAudioByID(_AudioID);
                            HideFunctionCircle(false);
                            return;
                        }
                    case BuildingSID.Portal:
                        {
                            // CheckAndExecute returning true means a story node took over the
                            // click. In that case the level window and the audio are skipped, but
                            // the ring is still hidden.
                            if (!StoryNodeManager.Instance.CheckAndExecute(PlotType.CityPortalClick, null, null, PlayerModel.Inst.Lv, BuildingSID.Portal.ToString()))
                            {
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.LevelWindow);
                                if (_AudioID != 0) GameAudioManager.Inst.PlayAudioByID(_AudioID);
                            }
                            HideFunctionCircle(false);
                            return;
                        }
                    case BuildingSID.BulletinBoard:
                        {
                            // The static isThisOpen flag is set before opening, so a second click
                            // while the notice window is open does not open another one.
                            if (!ServerNoticeWindow.isThisOpen)
                            {
                                ServerNoticeWindow.isThisOpen = true;
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ServerNoticeWindow);
                            }
                            if (_AudioID != 0) GameAudioManager.Inst.PlayAudioByID(_AudioID);
                            HideFunctionCircle(false);
                            return;
                        }
                    case BuildingSID.Sociaty:
                        {
                            SociatySystemModel.Inst.SociatyButton();
                            if (_AudioID != 0) GameAudioManager.Inst.PlayAudioByID(_AudioID);
                            HideFunctionCircle(false);
                            return;
                        }
                    case BuildingSID.KnightGlory:
                        {
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.KnightGloryWindow);
                            if (_AudioID != 0) GameAudioManager.Inst.PlayAudioByID(_AudioID);
                            HideFunctionCircle(false);
                            return;
                        }
                }

                // A building without a position collider has no anchor for the floating ring, so
                // no buttons are built. The area SID below is still recorded.
                if (_MajorCityBuildingData.BuildingPosReferCollider != null)
                {
                    // Buttons are built before ShowFuncitonCircle, because its animation collects
                    // the layout's active children at the moment it is called.
                    RefreshBtnS(_MajorCityBuildingData.BuildingAreaItemData.BuildingItemData.SID);
                    ShowFuncitonCircle(_MajorCityBuildingData);
                }
            }
            mSelectBuildingAreaSID = _MajorCityBuildingData.BuildingAreaSID;
        }

        public void PassClickNoThing()
        {
            // Click on empty ground: the ring closes with a tween and the main scene accepts
            // clicks again.
            HideFunctionCircle(true, true);
        }

        /// <summary>
        /// 当前显示的是否当前建筑
        /// </summary>
        /// <param name="_BuildingAreaSID"></param>
        /// <returns></returns>
        public bool IsCurrentBuildingAndShow(long _BuildingAreaSID)
        {
            // True only while the ring is visible and was last opened for this building area. A
            // hidden ring or a different area gives false.
            return _BuildingAreaSID == mSelectBuildingAreaSID && gameObject.activeSelf;
        }

        /// <summary>
        /// 刷新圆形菜单UI事件
        /// </summary>
        /// <param name="_Args"></param>
        void RefreshBtnSEvent(params object[] _Args)
        {
            // Rebuilds the buttons when a normal upgrade finishes, so the upgrade and speed-up
            // slots match the new queue state. It does nothing if no building was ever clicked or
            // the ring is not in the hierarchy.
            if (mMajorCityItemData == null) return;
            if (!gameObject.activeInHierarchy) return;
            RefreshBtnS(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID);

            // Puts every active button back to full scale after the rebuild.
            ResetShowCircleScale();
        }

        void RefreshBtnsEvent2(params object[] _Args)
        {
            // Shared handler for queue changes and the VIP free-speed event. Argument 0 is read as
            // the queue type and argument 1 as the building SID, so both events must pass
            // arguments in that order.
            if (!gameObject.activeInHierarchy) return;

            MSGQueueType _Type = (MSGQueueType)_Args[0];
            long _SID = (long)_Args[1];

            if (mMajorCityItemData == null) return;

            // When a dismantle queue entry changes for the shown building, the ring is closed.
            if (_Type == MSGQueueType.BuildingDismantle && _SID == mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID)
            {
                HideFunctionCircle(true, true);
            }
            // When an upgrade queue entry changes for the shown building, the ring is rebuilt in
            // place, for example to swap the cost label for the free label.
            if (_Type == MSGQueueType.BuildingUpgrade && _SID == mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID ||
                (int)_Type == mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID)
            {
                RefreshBtnS(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID);
                ResetShowCircleScale();
            }
        }

        /// <summary>
        /// Fills slot _index and returns its button. Only one child is created per call, so callers
        /// must fill slots in order 0, 1, 2 and so on. For example, with 3 existing children, index
        /// 3 gives 3 + 1 &gt; 3 and clones one template, while index 5 would fail at GetChild.
        /// </summary>
        AorButton InitBtn(int _index,
            string _iconPath = "",
            string _downDesc = "",
            string _upDesc = "",
            CallBack _call = null)
        {
            Transform _TransCurrent;
            if (_index + 1 > mCircleLayout.ChildCount)
            {
                GameObject _One = UIUtils.AddChild(mBtnObj);
                _TransCurrent = _One.transform;
                mCircleLayout.AddChild(_TransCurrent);
            }
            // The slot is fetched by index in both paths, whether newly added or reused. The icon,
            // the lower label "Writing" and the upper label "UpWriting" are overwritten on each
            // call.
            _TransCurrent = mCircleLayout.GetChild(_index);
            var _Btn = _TransCurrent.GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(_Btn, () =>
            {
                // The click action may be null, in which case the button does nothing.
                if (_call != null) _call();
            });
            var _Icon = _TransCurrent.Find("Icon").GetComponent<AorRawImage>();
            // The icon keeps its native size after loading, so differently sized textures are not
            // stretched to the slot.
            _Icon.LoadImage(_iconPath, image => image.SetNativeSize());
            var _Writing = _TransCurrent.Find("Writing").GetComponent<AorText>();
            _Writing.text = _downDesc;
            var _UpWriting = _TransCurrent.Find("UpWriting").GetComponent<AorText>();
            _UpWriting.text = _upDesc;

            return _Btn;
        }

        /// <summary>
        /// 更新建筑功能图
        /// </summary>
        /// <param name="_BuildingSID"></param>
        void RefreshBtnS(long _BuildingSID)
        {
            // _Count is both the next free slot and, at the end, the number of buttons passed to
            // SetShowNum. Helpers that may or may not add a button take it by ref.
            int _Count = 0;
            MSGQueueItemData _ItemData;

            // A dispatchable building gets a link-role button in slot 0 and every later button
            // shifts by one. The icon is the linked role's icon if one is assigned, otherwise a
            // default texture.
            if (mBuildingItemData.ConfigData.IsCanDispatch)
            {
                string _iconPath = mBuildingItemData.LinkRole != null ? mBuildingItemData.LinkRole.baseConfig.icon : "Texture/BuildingFunctionCircle/LinkRole";
                InitBtn(_Count++, _iconPath, Lang.get("BuildingLinkRoleView_6"), "", (() => { OnLinkRoleBtn(); HideFunctionCircle(true, true); }));
            }

            // The upgrade queue entry for this building is looked up once here. Most cases choose
            // between the speed-up layout and the plain upgrade layout based on whether it exists.
            _ItemData = MSGQuequeManager.Inst.GetMSGQueue(mBuildingItemData.SID, MSGQueueType.BuildingUpgrade);
            switch ((BuildingSID)_BuildingSID)
            {
                case BuildingSID.LordMansion:
                case BuildingSID.EagleTower:
                    {
                        // With an upgrade running, the layout is RMB speed-up, item speed-up (only
                        // if a suitable item exists), then upgrade. For example, with one matching
                        // item the slots are 0, 1, 2 and _Count ends at 3; without one it ends at
                        // 2.
                        if (_ItemData != null)
                        {
                            SetBtnRmbUpgradeSpeed(_Count++, _ItemData);
                            SetBtnItemUpgradeSpeed(ref _Count);
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        else
                        {
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        break;
                    }
                case BuildingSID.HeroPalace:
                    {
                        // The palace button appears only when its function is open. The hero
                        // button always appears, in slot 0 or 1.
                        if (FunctionModel.Instance.IsOpen(FUNCTION_ID.HeroPalace))
                            SetBtnHeroPalace(_Count++);

                        OnBtnHeroView(_Count++);
                        break;
                    }

                case BuildingSID.WareHouse:
                    {
                        if (_ItemData != null)
                        {
                            SetBtnRmbUpgradeSpeed(_Count++, _ItemData);
                            SetBtnItemUpgradeSpeed(ref _Count);
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        else
                        {
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        // The building's own function button is added only after it is unlocked,
                        // so a building still being unlocked shows only the upgrade-related
                        // buttons.
                        if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                        {
                            InitBtn(_Count++, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath(0), Lang.get("BuildingUpgradeBar_WareHouse"),
                                "", () =>
                                {
                                    // All buttons are disabled before hiding and opening the
                                    // panel. This keeps further presses from running while the
                                    // panel loads.
                                    AorButton.IsDisableAllBtn = true;
                                    HideFunctionCircle(true, true);
                                    WarehouseModel.Inst.OpenPanel();
                                });
                        }
                        break;
                    }

                case BuildingSID.Barrack:
                    {
                        if (_ItemData != null)
                        {
                            SetBtnRmbUpgradeSpeed(_Count++, _ItemData);
                            SetBtnItemUpgradeSpeed(ref _Count);
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        else
                        {
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                        {
                            string _name = "";
                            // The label switches to the resource text while recruitment is waiting
                            // to be harvested, and shows the barrack text otherwise. The icon and
                            // the action are the same either way.
                            if (BarracksModel.Inst.RecruitType != BarrackRecruitType.WaitHavest)
                            {
                                _name = Lang.get("BuildingUpgradeBar_Barrack");
                            }
                            else
                            {
                                _name = Lang.get("BuildingUpgradeBar_Resource");
                            }
                            string _iconPath = mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath(0);
                            InitBtn(_Count++, _iconPath, _name, "", () =>
                             {
                                 AorButton.IsDisableAllBtn = true;
                                 HideFunctionCircle(true, true);
                                 BarracksModel.Inst.OpenPanel();
                             });
                        }
                        break;
                    }

                case BuildingSID.DrillGround:
                    {
                        if (_ItemData != null)
                        {
                            SetBtnRmbUpgradeSpeed(_Count++, _ItemData);
                            SetBtnItemUpgradeSpeed(ref _Count);
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        else
                        {
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                        {
                            InitBtn(_Count++, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath(0), Lang.get("BuildingUpgradeBar_DrillGround"), "", () =>
                            {
                                AorButton.IsDisableAllBtn = true;
                                HideFunctionCircle(true, true);
                                DrillGroundModel.Inst.OpenPanel();
                            });
                        }
                        break;
                    }

                case BuildingSID.WarHall:
                    {
                        if (_ItemData != null)
                        {
                            SetBtnRmbUpgradeSpeed(_Count++, _ItemData);
                            SetBtnItemUpgradeSpeed(ref _Count);
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        else
                        {
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                        {
                            InitBtn(_Count++, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath(0), Lang.get("BuildingUpgradeBar_Warhall"), "", () =>
                            {
                                AorButton.IsDisableAllBtn = true;
                                HideFunctionCircle(true, true);
                                WarHallModel.Inst.OpenPanel();
                            });
                        }
                        break;
                    }

                case BuildingSID.TradeDock:
                    {
                        if (_ItemData != null)
                        {
                            SetBtnRmbUpgradeSpeed(_Count++, _ItemData);
                            SetBtnItemUpgradeSpeed(ref _Count);
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        else
                        {
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                        {
                            InitBtn(_Count++, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath(0), Lang.get("BuildingUpgradeBar_TradeDock"),
                                "", () =>
                                {
                                    AorButton.IsDisableAllBtn = true;
                                    HideFunctionCircle(true, true);
                                    TradeDockModel.Inst.OpenPanel();
                                });
                        }
                        break;
                    }

                case BuildingSID.Invalides:
                    {
                        if (_ItemData != null)
                        {
                            SetBtnRmbUpgradeSpeed(_Count++, _ItemData);
                            SetBtnItemUpgradeSpeed(ref _Count);
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        else
                        {
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                        {
                            InitBtn(_Count++, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath(0), Lang.get("BuildingUpgradeBar_Invalides"), "", () =>
                             {
                                 AorButton.IsDisableAllBtn = true;
                                 HideFunctionCircle(true, true);
                                 InvalidesModel.Inst.OpenPanel();
                             });
                        }
                        break;
                    }

                case BuildingSID.TechnologyAcademy:
                    {
                        if (_ItemData != null)
                        {
                            SetBtnRmbUpgradeSpeed(_Count++, _ItemData);
                            SetBtnItemUpgradeSpeed(ref _Count);
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        else
                        {
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                        {
                            // BiggerType 2 marks the Technology Academy function button for
                            // enlargement. It is cleared to 0 right away, so only the next build
                            // highlights it.
                            if (TaskSystemModel.Inst.BiggerType == 2)
                            {
                                m_BiggerIndex = _Count;
                                TaskSystemModel.Inst.BiggerType = 0;
                            }
                            InitBtn(_Count++, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath(0), Lang.get("BuildingUpgradeBar_TechnologyAcademy"), "", () =>
                              {
                                  AorButton.IsDisableAllBtn = true;
                                  HideFunctionCircle(true, true);
                                  ShowWindowManager.Instance.OpenUI(Def.eWindowType.TechnologyTreeWindow);
                              });
                        }
                        break;
                    }

                case BuildingSID.DefensiveWall:
                    {
                        if (_ItemData != null)
                        {
                            SetBtnRmbUpgradeSpeed(_Count++, _ItemData);
                            SetBtnItemUpgradeSpeed(ref _Count);
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        else
                        {
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        if (mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsUnLock())
                        {
                            InitBtn(_Count++, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath(0), Lang.get("BuildingUpgradeBar_DefensiveWall"), "", () =>
                             {
                                 AorButton.IsDisableAllBtn = true;
                                 HideFunctionCircle(true, true);
                                 CityDefenceModel.Instance.OpenPanel(CityDefenceTag.CityDefenceUpgrade);
                             });
                        }
                        break;
                    }

                case BuildingSID.MagicDragonNest:
                    {
                        // The unlock level comes from a global definition string. The
                        // team-challenge button appears when the player's level is at least that
                        // value; for example, with a value of 30, a level 30 player sees it and a
                        // level 29 player does not.
                        int _DeBlock = StringUtils.ToInt(GameUtils.GetGlobalDef(GlobalDef.DragonHoleDeBlock));
                        SetBtnMagicDragon(_Count++);
                        if (_DeBlock <= PlayerModel.Inst.Lv)
                        {
                            InitBtn(_Count++, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath(0), Lang.get("BuildingUpgradeBar_MagicDragonHole_Btn_Name3"), "", () =>
                            {
                                // Team info is requested from the server and the challenge view
                                // opens in the response callback. The ring is hidden at once,
                                // without waiting for the reply.
                                GameNetBase.getNet<TeamNet>().GetMagicDragonHoleAllTeamInfo(new CallBack<HonorCore.Net.Erl.ErlArray>((erlarr) =>
                                {
                                    List<DragonHoleTeamInfo> TeamInfos = DragonHoleTeamInfo.GetTeamInfoListByErlArray(erlarr, TeamTypeEnum.dragonHole);
                                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChallengeMagicDragonHoleView, HonorFore.Asset.ELoadType.Default, TeamInfos);
                                }));

                                AorButton.IsDisableAllBtn = true;
                                HideFunctionCircle(true, true);
                            });
                        }
                        // The crystal button is appended last and only when the crystal feature is
                        // open, so _Count can end at 2 or 3 for this building, or one more with a
                        // dispatch button.
                        SetBtnCrystal(ref _Count);

                        break;
                    }

                case BuildingSID.Carnival:
                    {
                        // The activity building always gets exactly this one button, apart from a
                        // possible dispatch button.
                        InitBtn(_Count++, "Texture/BuildingFunctionCircle/Activity", Lang.get("ActivityWindow_Title"), "", () =>
                         {
                             ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityWindow);
                             AorButton.IsDisableAllBtn = true;
                             HideFunctionCircle(true, true);
                         });
                        break;
                    }
                default:
                    {
                        // For all other buildings, a running upgrade takes priority over a running
                        // dismantle. Only when neither exists are the upgrade, optional dismantle
                        // and harvest buttons shown.
                        MSGQueueItemData _ItemDataDismantle = MSGQuequeManager.Inst.GetMSGQueue(mBuildingItemData.SID, MSGQueueType.BuildingDismantle);
                        if (_ItemData != null)
                        {
                            SetBtnRmbUpgradeSpeed(_Count++, _ItemData);
                            SetBtnItemUpgradeSpeed(ref _Count);
                            SetBtnBuildingUpgrade(_Count++);
                        }
                        else if (_ItemDataDismantle != null)
                        {
                            SetBtnRmbDismantleSpeed(_Count++, _ItemDataDismantle);
                            SetBtnItemDismantleSpeed(ref _Count);
                            SetBtnItemDismantleCancle(_Count++);
                        }
                        else
                        {
                            SetBtnBuildingUpgrade(_Count++);
                            // Dismantling is offered only when BuildingManager allows it for this
                            // building kind in this area.
                            if (BuildingManager.Inst.IsAbleDismantle((BuildingSID)_BuildingSID, mMajorCityItemData.BuildingAreaItemData.BuildingAreaSID))
                            {
                                SetBtnBuildingDismantle(_Count++);
                            }

                            // The harvest button is stored so OnUpdate can gray it. Pressing it
                            // raises the global harvest event with the building SID.
                            mHarvestBtn = InitBtn(_Count++, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetFunctionCircleIconPath(0),
                                Lang.get("BuildingUpgradeBar_Resource"), "", () =>
                                      {
                                          HideFunctionCircle(true, true);
                                          AppMain.Instance.GlobalEvent.DispatchEvent(MainGame.Harvest, mBuildingSID);
                                      });
                        }
                        break;
                    }
            }
            // The number of filled slots goes to the layout before the reveal. The completion
            // action then enlarges the marked button and clears the mark, so the highlight happens
            // once per build.
            mCircleLayout.SetShowNum(_Count);
            mCircleLayout.ShowBtnCircle(0.2f, 1, 0.2f, true, () =>
            {
                if (m_BiggerIndex != -1)
                {
                    mCircleLayout.GetChild(m_BiggerIndex).DOScale(new Vector3(m_BiggerNum, m_BiggerNum, m_BiggerNum), 0.1f);
                }
                m_BiggerIndex = -1;
            });
        }

        /// <summary>
        /// Adds the crystal window button only when CrystalManager reports the feature open, and
        /// advances the caller's counter only in that case.
        /// </summary>
        private void SetBtnCrystal(ref int _index)
        {
            if (CrystalManager.Instance.IsOpen)
            {
                InitBtn(_index++, "Texture/BuildingFunctionCircle/MagicDragonHole", Lang.get("Team_40"), "", () =>
                {
                    MagicDragonCrystalWindow.OpenWindow();
                    HideFunctionCircle(true, true);
                });
            }
        }

        GameObject m_GuideEffect;
        void CrystalGuide(int index)
        {
            long id = 5800L;
            if (TriggerGuideModel.Instance.IsGuidingById(id))
            {
                if (m_GuideEffect == null)
                {
                    ResourceTool.CreatObj("Effect/uiEffect/UI_shouzhi_effect/ui_zhishi_effect", obj =>
                    {
                        if (obj == null)
                            return;
                        if (this == null || gameObject == null)
                        {
                            // 内存不够导致异步加载没有跑成功:上一条正在加载，下一条没加载到缓存，异步加载让出资源，上一条加载完了，mono也不会再回来了，也不会在release，
                            // 要在装载上了之后，mono消亡的时候删除obj，否则会内存泄漏，但是这个anim 和 coco_liuguang 在平常的Ngui中使用居然不会内存泄漏
                            // 内存发生错误经常发生在 下载特别快，并且replace下的逻辑都在当前页面，没有放在replace中
                            Destroy(obj);
                            return;
                        }
                        m_GuideEffect = obj as GameObject;
                        var lastbutton = mCircleLayout.GetChild(index);
                        m_GuideEffect.transform.SetParent(lastbutton, false);
                        var rect = m_GuideEffect.GetComponent<RectTransform>();
                        rect.anchoredPosition = new Vector2(70f, 90f);
                        TriggerGuideModel.Instance.SetNextById(id);
                    });
                }
                else
                {
                    TriggerGuideModel.Instance.SetNextById(id);
                    m_GuideEffect.SetActive(true);
                }
            }
        }

        void HideGuideEffect()
        {
            if (m_GuideEffect != null)
            {
                m_GuideEffect.SetActive(false);
            }
        }

        /// <summary>
        /// This button opens the dragon view without hiding the ring.
        /// </summary>
        void SetBtnMagicDragon(int _index)
        {
            InitBtn(_index, "Texture/BuildingFunctionCircle/MagicDragon", Lang.get("MagicDragon_Tab_52"), "", () =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MagicDragonView);
            });
        }

        /// <summary>
        /// 设置钻石点击事件
        /// </summary>
        /// <param name="_ItemData"></param>
        void SetBtnRmbUpgradeSpeed(int _index, MSGQueueItemData _ItemData)
        {
            // When more time is left than the VIP free-speed threshold, the lower label says speed
            // up and the upper label shows the cost, colored red when the player cannot afford it.
            // Otherwise the lower label says free and the upper label stays empty.
            string _DownCountDesc = "";
            string _UpSpeedDesc = "";
            if (_ItemData.LeftTime > MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                _DownCountDesc = Lang.get("Common_Speed");
                // The cost is computed for the queue entry's own type, so the same helper prices
                // both upgrade and dismantle speed-ups.
                int _GoldIngot = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID, true, _ItemData.QueueType);
                _UpSpeedDesc = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, _GoldIngot, false, "") ?
                       _GoldIngot.ToString() :
                       ColorTools.HandlerTextAddColor(ColorTools.Color_NewRed, _GoldIngot.ToString());
            }
            else
            {
                _DownCountDesc = Lang.get("Common_Free");
            }
            // The click handler receives the queue entry captured at build time, not a fresh
            // lookup.
            InitBtn(_index, "Texture/BuildingFunctionCircle/RMBSpeed", _DownCountDesc, _UpSpeedDesc, () =>
            {
                OnRmbSpeedUpgradeView(_ItemData);
                HideFunctionCircle(true, true);
            });
        }


        /// <summary>
        /// 设置加速按钮
        /// </summary>
        void SetBtnItemUpgradeSpeed(ref int _index)
        {
            // Scans the goods bag for speed items. One usable for all queues or for building
            // upgrades is enough to add the button; with none, no slot is used and the caller's
            // counter is unchanged.
            bool _CanUse = new bool();
            var _List = BagManager.Inst.GetItemListWithBagTypeAndChildType(ItemBagType.goods, ItemChildType.speed_item);
            for (int i = 0; i < _List.Count; i++)
            {
                var _Result = _List[i].GetQueueSpeedItemUseResult();
                if (_Result.ContainsKey(MSGQueueType.All))
                {
                    _CanUse = true;
                    break;
                }

                if (_Result.ContainsKey(MSGQueueType.BuildingUpgrade))
                {
                    _CanUse = true;
                    break;
                }
            }

            if (_CanUse)
            {
                InitBtn(_index++, "Texture/BuildingFunctionCircle/ItemSpeed", Lang.get("Common_Speed"), "", () =>
                {
                    // The item speed-up flow is guided to the selected area with the upgrade speed
                    // type.
                    FunctionGuide.Instance.GuideBuildingQueueSpeed(mSelectBuildingAreaSID, BuildingSpeedOnType.BuildingUpgrade);
                    HideFunctionCircle(true, true);
                });
            }
        }

        /// <summary>
        /// 设置建筑升级按钮
        /// </summary>
        /// <param name="_index"></param>
        void SetBtnBuildingUpgrade(int _index)
        {
            // Always fills the given slot. BiggerType 1 marks this slot for enlargement after the
            // reveal and is then cleared.
            InitBtn(_index, GameUtils.GetBuildingCircleFunctionIconPath(1), Lang.get("BuildingUpgradeBar_Upgrade"), "", OnUpgradeBtn);
            if (TaskSystemModel.Inst.BiggerType == 1)
            {
                m_BiggerIndex = _index;
                TaskSystemModel.Inst.BiggerType = 0;
            }
        }

        /// <summary>
        /// 钻石马上升级
        /// </summary>
        /// <param name="_UpgradeItemData"></param>
        void OnRmbSpeedUpgradeView(MSGQueueItemData _UpgradeItemData)
        {
            // The free threshold applies only to upgrade entries; any other queue type compares
            // against 0. For example, with 200 seconds left and a threshold of 300, the entry is
            // not over the threshold and only NeedTime is set to 0.
            if (_UpgradeItemData.LeftTime > (_UpgradeItemData.QueueType == MSGQueueType.BuildingUpgrade ? MSGQuequeManager.Inst.VipCanFreeSpeedTime : 0))
            {
                int _GoldIngot = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID, true, _UpgradeItemData.QueueType);
                // Passing true lets CheckCoinEnough react when the player is short, and the method
                // stops there.
                if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, _GoldIngot, true, "")) return;
                // The confirmation shows the cost, the building name and the next level. On
                // confirm, the upgrade is finished directly for this area and building. The
                // entry's end time, StartTime + NeedTime, is passed as the last argument.
                GameUtils.UseRmbTips(Lang.get("QueueSpeed_Tip1", _GoldIngot, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetName(), mMajorCityItemData.BuildingAreaItemData.BuildingItemData.LV + 1),
                    "", "", (_Data) =>
                    {
                        BuildingManager.Inst.FinishUpgrade(mMajorCityItemData.BuildingAreaItemData.BuildingAreaSID, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID, BuildingOperatorType.DirectlyFinish);
                    }, null, _UpgradeItemData.StartTime + _UpgradeItemData.NeedTime);
            }
            else
            {
                _UpgradeItemData.NeedTime = 0;
            }
        }

        /// <summary>
        /// 建筑拆除按钮
        /// </summary>
        /// <param name="_index"></param>
        void SetBtnBuildingDismantle(int _index)
        {
            // Icon index 3 is the dismantle icon. The action opens the dismantle flow and then
            // hides the ring.
            InitBtn(_index, GameUtils.GetBuildingCircleFunctionIconPath(3), Lang.get("BuildingUpgradeBar_Dismantle"), "", () =>
            {
                OnDismantleBtn();
                HideFunctionCircle(true, true);
            });
        }

        /// <summary>
        /// 拆除建筑按钮
        /// </summary>
        void OnDismantleBtn()
        {
            AorButton.IsDisableAllBtn = true;
            HideFunctionCircle(true, true);
            // Opens the upgrade window in dismantle mode for the selected area. Its callback
            // raises the event that focuses the camera on that building in upgrade view.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingUpgradeWindow, ELoadType.Default, mSelectBuildingAreaSID, BuildingUpgradeWindow.BuildingOperationType.Dismantle,
                new CallBack(() => AppMain.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, mSelectBuildingAreaSID, BuildingLocateType.UpgradeView)));
        }

        /// <summary>
        /// 设置钻石点击事件
        /// </summary>
        /// <param name="_ItemData"></param>
        void SetBtnRmbDismantleSpeed(int _index, MSGQueueItemData _ItemData)
        {
            // Unlike the upgrade version, any remaining time above 0 shows the cost; the free
            // label appears only when nothing is left.
            string _UpSpeedDesc = "";
            string _DownCountDesc = "";
            if (_ItemData.LeftTime > 0)
            {
                _DownCountDesc = Lang.get("Common_Speed");
                int _GoldIngot = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID, true, _ItemData.QueueType);
                _UpSpeedDesc = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, _GoldIngot, false, "") ?
                       _GoldIngot.ToString() :
                       ColorTools.HandlerTextAddColor(ColorTools.Color_NewRed, _GoldIngot.ToString());
            }
            else
            {
                _DownCountDesc = Lang.get("Common_Free");
            }
            InitBtn(_index, "Texture/BuildingFunctionCircle/RMBSpeed", _DownCountDesc, _UpSpeedDesc, () =>
            {
                OnRmbSpeedDismantleView(_ItemData);
                HideFunctionCircle(true, true);
            });
        }

        /// <summary>
        /// 设置加速按钮
        /// </summary>
        void SetBtnItemDismantleSpeed(ref int _index)
        {
            // Uses the same bag scan and the same queue-type checks as the upgrade item button.
            // The guided flow is started with the dismantle speed type.
            bool _CanUse = new bool();
            var _List = BagManager.Inst.GetItemListWithBagTypeAndChildType(ItemBagType.goods, ItemChildType.speed_item);
            for (int i = 0; i < _List.Count; i++)
            {
                var _Result = _List[i].GetQueueSpeedItemUseResult();
                if (_Result.ContainsKey(MSGQueueType.All))
                {
                    _CanUse = true;
                    break;
                }

                if (_Result.ContainsKey(MSGQueueType.BuildingUpgrade))
                {
                    _CanUse = true;
                    break;
                }
            }

            if (_CanUse)
            {
                InitBtn(_index++, "Texture/BuildingFunctionCircle/ItemSpeed", Lang.get("Common_Speed"), "", () =>
                {
                    FunctionGuide.Instance.GuideBuildingQueueSpeed(mSelectBuildingAreaSID, BuildingSpeedOnType.BuildingDismantle);
                    HideFunctionCircle(true, true);
                });
            }
        }

        void SetBtnItemDismantleCancle(int _index)
        {
            // The cancel button hides the ring first and asks for confirmation. Only a confirmed
            // answer cancels the dismantle for the current area and building.
            mHarvestBtn = InitBtn(_index, "Texture/BuildingFunctionCircle/CancleDestroy", Lang.get("Common_Cancel"), "", () =>
            {
                HideFunctionCircle(true, true);
                PopViewManager.Instance.ShowConfirmView(Lang.get("Tip_CancleDismantle"), "", "", (_Data) =>
                {
                    BuildingManager.Inst.BuildingDismantleCancle(mMajorCityItemData.BuildingAreaItemData.BuildingAreaSID, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID);
                });
            });
        }

        /// <summary>
        /// 钻石马上拆除
        /// </summary>
        /// <param name="_UpgradeItemData"></param>
        void OnRmbSpeedDismantleView(MSGQueueItemData _UpgradeItemData)
        {
            // Any remaining time is charged. The confirmation text takes the cost, the current
            // level and the name; on confirm, the dismantle is finished directly.
            if (_UpgradeItemData.LeftTime > 0)
            {
                int _GoldIngot = BuildingAccountingCenter.GetUpgradeNeedGoldIngot(mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID, true, _UpgradeItemData.QueueType);
                if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, _GoldIngot, true, "")) return;
                GameUtils.UseRmbTips(Lang.get("QueueSpeed_Tip9", _GoldIngot,
                    mMajorCityItemData.BuildingAreaItemData.BuildingItemData.LV,
                    mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetName()), "", "", (_Data) =>
                     {
                         BuildingManager.Inst.FinishDismantle(mMajorCityItemData.BuildingAreaItemData.BuildingAreaSID, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID, BuildingOperatorType.DirectlyFinish);
                     }, null, _UpgradeItemData.StartTime + _UpgradeItemData.NeedTime);
            }
            else
            {
                _UpgradeItemData.NeedTime = 0;
            }
        }

        /// <summary>
        /// 英雄宫Btn
        /// </summary>
        /// <param name="_index"></param>
        void SetBtnHeroPalace(int _index)
        {
            InitBtn(_index, "Texture/BuildingFunctionCircle/Palace", Lang.get("Common_Palace"), "", () =>
            {
                HideFunctionCircle(true, true);
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroPalaceWindow);
            });
        }

        /// <summary>
        /// 英雄BtnView
        /// </summary>
        /// <param name="_index"></param>
        void OnBtnHeroView(int _index)
        {
            InitBtn(_index, "Texture/BuildingFunctionCircle/Hero", Lang.get("Common_Hero"), "", () =>
            {
                HideFunctionCircle(true, true);
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroView);
            });
        }

        /// <summary>
        /// 显示功能图
        /// </summary>
        void ShowFuncitonCircle(MajorCityBuildingItemData _ItemData)
        {
            // The root is turned off first so that the animation's start callback turns it back
            // on; a ring still showing for another building is reset. The building-name event is
            // raised only when the building has a show item.
            gameObject.SetActive(false);
            if (mMajorCityItemData.BuildingShowItem != null)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eName.ShowBuildingName, _ItemData.BuildingAreaItemData.BuildingAreaSID, true, false);
            }
            // The floating handler is fetched once and cached. Each building supplies its own
            // scale and screen offset; the offset is applied only when the array has at least two
            // entries, and otherwise the previous offset is kept.
            mFloatingHandler = mFloatingHandler ?? transform.GetComponent<FloatingItemHandler>();
            mFloatingHandler.ItemScaleDef = _ItemData.BuildingAreaItemData.BuildingItemData.GetFunctionShowScale();
            int[] _OffSetArray = _ItemData.BuildingAreaItemData.BuildingItemData.GetFunctionShowOffset();
            if (_OffSetArray.Length > 1)
            {
                mFloatingHandler.SrceenOffset = new Vector2(_OffSetArray[0], _OffSetArray[1]);
            }
            mFloatingHandler.FloatingTarget = _ItemData.BuildingPosReferCollider;
            // Moving the ring to the last sibling draws it above the other UI under the same
            // parent.
            transform.SetAsLastSibling();
            MainSceneView.IsMainSceneCanClick = true;
            // The reveal grows each button from 0.2 to 1 over 0.2 seconds and leaves the ring
            // active. The click callback runs when the reveal completes.
            ShowCircleEffect(0.2f, 1, 0.2f, true, mCallBack);
        }

        /// <summary>
        /// Sets the main scene click flag first, then either animates the ring away or, when the
        /// ring or layout is not active, runs the stored callback once and clears it.
        /// </summary>
        void HideFunctionCircle(bool IsMainSceneCanClick = true, bool isShowTween = true, bool isHideLast = false)
        {
            MainSceneView.IsMainSceneCanClick = IsMainSceneCanClick;

            if (gameObject.activeSelf && mCircleLayout.IsActive)
            {
                HideCircleEffect(1, 0.01f, 0.2f, false, mCallBack, isShowTween, isHideLast);
            }
            else
            {
                if (mCallBack != null)
                {
                    mCallBack();
                    mCallBack = null;
                }
            }
        }

        /// <summary>
        /// 重置按钮图缩放
        /// </summary>
        void ResetShowCircleScale()
        {
            // Forces every active button back to scale 1, but only while the ring object is
            // active.
            var _ChildrenBtnS = GetActiveChildren(mCircleLayout.transform);
            if (gameObject.activeSelf)
            {
                for (int i = 0; i < _ChildrenBtnS.Count; i++)
                {
                    _ChildrenBtnS[i].transform.localScale = new Vector3(1, 1, 1);
                }
            }
        }

        /// <summary>
        /// 显示建筑功能圆形图
        /// </summary>
        /// <param name="_StartValue"></param>
        /// <param name="_EndValue"></param>
        /// <param name="_Duration"></param>
        /// <param name="_IsActive"></param>
        void ShowCircleEffect(float _StartValue, float _EndValue, float _Duration, bool _IsActive, CallBack _OnCompelete = null)
        {
            // Children are collected when the method is called; activeSelf ignores the inactive
            // parent, so buttons count even while the ring is hidden. The start callback sets
            // their scale, plays the building audio when its ID is non-zero, and shows the ring.
            var ChildrenBtnS = GetActiveChildren(mCircleLayout.transform);
            var _Sequence = DOTween.Sequence();
            _Sequence.OnStart(() =>
            {
                for (int i = 0; i < ChildrenBtnS.Count; i++)
                {
                    ChildrenBtnS[i].transform.localScale = new Vector3(_StartValue, _StartValue, _StartValue);
                }
                var _AudioID = mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetCircleFunctionAudioID();
                if (_AudioID != 0) GameAudioManager.Inst.PlayAudioByID(_AudioID);
                gameObject.SetActive(true);
            });//动画开始执行
            _Sequence.OnComplete(() =>
            {
                // On completion the ring is left active or inactive according to _IsActive, and
                // the callback runs once.
                gameObject.SetActive(_IsActive);
                if (_OnCompelete != null)
                {
                    _OnCompelete();
                    _OnCompelete = null;
                }
            });//动画完成
            // Each button's tween starts 0.05 seconds after the previous one. For example, four
            // buttons with a duration of 0.2 start at 0, 0.05, 0.10 and 0.15, so the sequence ends
            // at 0.35.
            for (int i = 0; i < ChildrenBtnS.Count; i++)
            {
                _Sequence.Insert(i * 0.05f, ChildrenBtnS[i].transform.DOScale(_EndValue, _Duration));
            }
        }

        void HideCircleEffect(float _StartValue, float _EndValue, float _Duration, bool _IsActive, CallBack _OnCompelete = null, bool isShowShowItem = true, bool isHideLast = false)
        {
            // With the tween, the ring is activated so the layout can shrink the buttons.
            // Deactivation, the callback and the building-name event wait for the shrink to end.
            // Without the tween, all three happen at once.
            if (isShowShowItem)
            {
                gameObject.SetActive(true);
                mCircleLayout.ShowBtnCircle(_StartValue, _EndValue, _Duration, false, () =>
                {
                    gameObject.SetActive(_IsActive);
                    if (_OnCompelete != null)
                    {
                        _OnCompelete();
                        _OnCompelete = null;
                    }
                    if (mMajorCityItemData.BuildingShowItem != null)
                    {
                        // isHideLast sends the name event for the previously selected area instead
                        // of the area in mMajorCityItemData. The third argument tells the receiver
                        // whether the hide was animated.
                        Main.Inst.GlobalEvent.DispatchEvent(eName.ShowBuildingName, isHideLast ? mSelectBuildingAreaSID : mMajorCityItemData.BuildingAreaItemData.BuildingAreaSID, isShowShowItem, true);
                    }
                });
            }
            else
            {
                gameObject.SetActive(_IsActive);
                if (mMajorCityItemData.BuildingShowItem != null)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.ShowBuildingName, isHideLast ? mSelectBuildingAreaSID : mMajorCityItemData.BuildingAreaItemData.BuildingAreaSID, isShowShowItem, true);
                }
            }
        }

        /// <summary>
        /// Returns the RectTransforms of the direct children whose own active flag is set, in
        /// sibling order. That order is the slot order used for the staggered tweens.
        /// </summary>
        List<RectTransform> GetActiveChildren(Transform _Parent)
        {
            List<RectTransform> _BackTransL = new List<RectTransform>();
            foreach (Transform _OneTransform in _Parent)
            {
                if (_OneTransform.gameObject.activeSelf)
                {
                    _BackTransL.Add(_OneTransform.GetComponent<RectTransform>());
                }
            }
            return _BackTransL;
        }

        /// <summary>
        /// 升级按钮
        /// </summary>
        void OnUpgradeBtn()
        {
            // Buttons are disabled before any check. The max-level branch enables them again
            // because no window opens in that case.
            AorButton.IsDisableAllBtn = true;
            HideFunctionCircle(true, true);
            // The model is looked up again by SID at click time rather than reusing the one cached
            // by the last click.
            var _BuildingItemData = BuildingManager.Inst.GetMatchBuildingModel(mBuildingSID);
            // The "max level reached" message is shown only when the level is above GetMaxLV and
            // no upgrade is queued. Otherwise the upgrade window opens for the selected area.
            if (_BuildingItemData.LV > _BuildingItemData.GetMaxLV()
                && MSGQuequeManager.Inst.GetMSGQueue(mBuildingItemData.SID, MSGQueueType.BuildingUpgrade) == null)
            {
                AorButton.IsDisableAllBtn = false;
                PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxLV"));
                return;
            }
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingUpgradeWindow, ELoadType.Default,
                mSelectBuildingAreaSID, BuildingUpgradeWindow.BuildingOperationType.Upgrade, new CallBack(() => AppMain.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, mSelectBuildingAreaSID, BuildingLocateType.UpgradeView)));
        }

        /// <summary>
        /// 连线英雄按钮
        /// </summary>
        void OnLinkRoleBtn()
        {
            // Opens the link-role window for the selected area after disabling buttons and hiding
            // the ring.
            AorButton.IsDisableAllBtn = true;
            HideFunctionCircle(true, true);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingLinkRoleWindow, HonorFore.Asset.ELoadType.Default, mSelectBuildingAreaSID);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Runs every frame, but only for resource buildings. The last ring-built button is
            // grayed when fewer than 10 seconds have passed since output started and the building
            // is not being dismantled. For example, with output started at 1000 and the current
            // time at 1005, 5 < 10, so it is grayed.
            if (BuildingManager.Inst.IsResourceBuilding((BuildingSID)mBuildingSID))
            {
                if (TimeKit.GetSecondTime() - mBuildingItemData.OutputStartTime < 10 && !mBuildingItemData.IsInDismantle())
                {
                    // The null-conditional call skips buildings whose ring never stored a harvest
                    // or cancel button.
                    mHarvestBtn?.SetGrayWithInteractable(true);
                }
                else
                {
                    mHarvestBtn?.SetGrayWithInteractable(false);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes exactly the four handlers added in OnStart, so the global event no longer
            // calls into a destroyed object.
            AppMain.Instance.GlobalEvent.RemoveEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshBtnSEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshBtnsEvent2);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, RefreshBtnsEvent2);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.HideBuildingCircleSelect, HideBuildingCircleSelect);
        }
    }
}
