/*
 * A Unity window for setting up the player's level-battle formation against a fixed enemy lineup.
 * OnAwake caches child nodes, subscribes global events, wires the buttons and publishes the static
 * Instance. OnStart reads the start arguments (enemy data and a fight callback), takes formation 0
 * from FormationManager and builds the 3D show panel, which then loads the hero list prefab and
 * sky texture asynchronously. Once the user formation and the enemy list are both present,
 * RefreshView fills in the fighting values and the hero count. SwitchView swaps the 3D scene
 * between the user and enemy sides with scripted animation steps, and OnDestroy undoes the
 * subscriptions and the floating items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorFore;
using UnityEngine.UI;
using HonorCore.Config;
using GameLib;
using DG.Tweening;
using BattleSystem;
using HonorCore.Enent;
using HonorCore.Net.Erl;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Components;
using HonorFore.Asset;
using HonorCore.Misc;

namespace GameLib
{
    class LevelFormationView : HonorFore.GUI.AorUI.layout.AorWindowBase
    {
        /// <summary>
        /// How far the bottom hero-list node slides: down by 200 when the enemy view opens, and
        /// back up by the same amount when the user view returns.
        /// </summary>
        readonly float moveYDistance = 200f;
        #region UI notes
        private Transform m_Transform;

        private AorButton armPropertyBtn;
        private FormationSelectHero mSelectHeroView;
        private ShowFormationPanelView mShowFormationPanel;

        /// <summary>
        /// Shows the player formation's fighting value; fightValue further down shows the summed
        /// enemy power.
        /// </summary>
        private Text mFightValue;
        private Text mFormationHeroCount;

        private AorButton m_close;

        private Transform mLeftRoot;
        private Transform mRightRoot;

        private FormationData m_Data;
        private EnemyFormationPanel enemyFormationPanel;
        private AorButton m_fightBtn;
        private CallBack fightCallBack;
        private List<FightRoleData> m_EnemyList;
        private long m_EnemyDragonSid;
        /// <summary>
        /// Tracks which side the 3D scene shows. SwitchView flips it as soon as a switch starts,
        /// not when the animation ends.
        /// </summary>
        private ShowFormationViewType m_ShowView = ShowFormationViewType.User;
        private RectTransform m_Rect;

        /// <summary>
        /// Active from the start of a switch until its completion callback runs.
        /// </summary>
        private GameObject Mask;
        private AorButton lookEnemyBtn;
        private Transform m_BottomRoot;
        /// <summary>
        /// Stays null until the hero list prefab has loaded in InitShowFormationPanel; while it is
        /// null, SwitchView does nothing.
        /// </summary>
        private Transform m_BottomMoveRoot;
        /// <summary>
        /// Created once in InitSceneUIItem and destroyed in OnDestroy.
        /// </summary>
        private FloatingItemHandler mEnemyPanelInfoFloatItem;
        private FloatingItemHandler mMyPanelInfoFloatItem;
        private Text fightValue;
        private AorButton mGroupBtn;
        private AorText mGroupName;
        /// <summary>
        /// Set in OnAwake and cleared in OnDestroy, so it is null whenever no window is alive.
        /// </summary>
        private static LevelFormationView m_Instance;
        public static LevelFormationView Instance { get { return m_Instance; } }
        public bool IsGuide = false;

        #endregion
        #region UI method
        public override void OnAwake()
        {
            base.OnAwake();
            m_Transform = this.transform;
            m_Rect = m_Transform.Find("WindowInfo").GetComponent<RectTransform>();

            m_close = m_Transform.Find("closeBtn").GetComponent<AorButton>();
            m_BottomRoot = this.m_Rect.Find("Bottom");
            mLeftRoot = m_Transform.Find("WindowInfo/LeftRoot");
            mFightValue = UIUtils.GetChild<Text>(mLeftRoot, "FightVaue/Text");
            mFormationHeroCount = UIUtils.GetChild<Text>(mLeftRoot, "HeroCount");

            mRightRoot = m_Transform.Find("WindowInfo/RightRoot");
            fightValue = UIUtils.GetChild<AorText>(mRightRoot, "Text/fightValue");
            enemyFormationPanel = m_Transform.Find("WindowInfo/EnemyPanel").GetComponent<EnemyFormationPanel>();
            lookEnemyBtn = m_Transform.Find("WindowInfo/LookEnemyBtn").GetComponent<AorButton>();

            armPropertyBtn = m_Transform.Find("armPropertyBtn").GetComponent<AorButton>();
            m_fightBtn = m_Transform.Find("FightBtn").GetComponent<AorButton>();
            Mask = m_Transform.Find("Mask").gameObject;

            // These paths are relative to the window root, not to WindowInfo, so this RightRoot is
            // looked up separately from mRightRoot.
            mGroupBtn = m_Transform.Find("RightRoot/GroupBtn").GetComponent<AorButton>();
            mGroupName = m_Transform.Find("RightRoot/GroupBtn/Text").GetComponent<AorText>();
            // Subscriptions made here are matched by RemoveEvent in OnDestroy.
            InitEvent();
            InitBtnEvent();
            m_ShowView = ShowFormationViewType.User;
            m_Instance = this;
        }
        /// <summary>
        /// mShowFormationPanel is assigned only in InitShowFormationPanel, which OnStart calls, so
        /// an enable that comes before that skips restoring the models.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if (mShowFormationPanel)
            {
                mShowFormationPanel.SetAllModel(true);
            }
        }

        /// <summary>
        /// Runs inside the show panel's init callback, so the panel's scene roots and camera
        /// already exist. It shows the figure platform, binds the enemy icons to the scene camera,
        /// and pins two floating info items to the left and right UI roots.
        /// </summary>
        void InitSceneUIItem()
        {
            AorUIManager mUIManager = AppMain.Instance.GetManager<AorUIManager>();
            mShowFormationPanel.FigurePlaformTran.gameObject.SetActive(true);
            mShowFormationPanel.CommonPlatformTran.gameObject.SetActive(false);
            enemyFormationPanel.InitSceneUIRoot(mShowFormationPanel.EnemyFormationPanelIconRoot, mShowFormationPanel.SceneCamera);
            // The null checks make repeated calls reuse the existing floating items instead of
            // adding more.
            if (mEnemyPanelInfoFloatItem == null)
            {
                var mRect = mRightRoot.GetComponent<RectTransform>();
                mEnemyPanelInfoFloatItem = mUIManager.AddFloatingUiItemToUIBackLayerB(mShowFormationPanel.EnemyFormationPanelInfoRoot,
                    mRect, mShowFormationPanel.SceneCamera, new Vector2(0, 0.5f), Vector2.zero, HonorFore.GUI.AorUI.Components.ScaleType.Height, 35);
            }
            if (mMyPanelInfoFloatItem == null)
            {
                var mRect = mLeftRoot.GetComponent<RectTransform>();
                mMyPanelInfoFloatItem = mUIManager.AddFloatingUiItemToUIBackLayerB(mShowFormationPanel.LevelFormationViewInfoUIRoot,
                    mRect, mShowFormationPanel.SceneCamera, new Vector2(0, 0.5f), Vector2.zero, HonorFore.GUI.AorUI.Components.ScaleType.Height, 35);
            }
        }

        void GetStartargs()
        {
            // The window's start arguments are expected to be the enemy ErlList at index 0 and the
            // fight CallBack at index 1. With none, the enemy list stays null and OnStart skips
            // InitView.
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.LevelFormationView);
            if (args == null || args.Length == 0) return;
            var list = args[0] as ErlList;
            fightCallBack = args[1] as CallBack;
            InitData(list);
        }

        void InitEvent()
        {
            Main.Inst.GlobalEvent.AddEvent(eName.OnFormationHeroStateUpdate, OnFormationHeroStateUpdate);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationViewOnRefresh, OnReceiveFormationUpdate);
            // Besides the subscriptions, this runs any story plot of the formation type for the
            // current chapter and level, so LevelModel must already have a current chapter and
            // level item.
            StoryNodeManager.Instance.CheckAndExecute(PlotType.FormationType, null, null, LevelModel.Instance.CurrentChapter.id, LevelModel.Instance.CurrentLevelItemData.config.id);

        }
        void RemoveEvent()
        {
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnFormationHeroStateUpdate, OnFormationHeroStateUpdate);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationViewOnRefresh, OnReceiveFormationUpdate);
        }

        void LookEnemyBtnHandle()
        {
            GameAudioManager.Inst.PlayAudioByID(110);
            SwitchView();
        }
        /// <summary>
        /// Toggles the 3D scene between the user and enemy formations. Each branch fills hero and
        /// dragon callbacks into shared animation step lists and plays them; the completion
        /// callback restores the UI and the dragon's idle animation.
        /// </summary>
        void SwitchView()
        {
            RectTransform rect = m_Transform.GetComponent<RectTransform>();
            // The bottom node belongs to the asynchronously loaded hero list, so clicks that
            // arrive before it loads are ignored.
            if (m_BottomMoveRoot == null)
            {
                return;
            }
            switch (m_ShowView)
            {
                case ShowFormationViewType.User:
                    m_ShowView = ShowFormationViewType.Enemy;
                    // 开关
                    Mask.SetActive(true);

                    // Loads the enemy roles and dragon into the scene before the switch animation
                    // plays.
                    mShowFormationPanel.OnInitView(m_EnemyList, m_EnemyDragonSid);
                    mShowFormationPanel.IsLeft = false;
                        // pveShowEnemy is a static list on ShowFormationPanelView, so the
                        // UpdateList and StartCall assigned below modify shared AnimationInfo
                        // objects and replace whatever an earlier switch put there.
                        List<AnimationInfo> enemyAnimInfos = ShowFormationPanelView.pveShowEnemy;
                        List<AnimationUpdateCall> enemyHeroCalls = new List<AnimationUpdateCall>();
                        // Enemy hero info is filled in blocks of four starting at slots 12, 8, 4
                        // and 0, at trigger values 1, 0.8, 0.6 and 0.4.
                        enemyHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.InitEnemyShowHeroInfo(4 * 3, 4);
                        }, 1f));
                        enemyHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.InitEnemyShowHeroInfo(4 * 2, 4);
                        }, 0.8f));
                        enemyHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.InitEnemyShowHeroInfo(4 * 1, 4);
                        }, 0.6f));
                        enemyHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.InitEnemyShowHeroInfo(0, 4);
                        }, 0.4f));

                        // These four steps call SetModelAndModelUIState(false, …) on the slot
                        // ranges 16 to 12, 12 to 8, 8 to 4 and 4 to 0, at trigger values 0 to 0.6.
                        enemyHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.SetModelAndModelUIState(false, 16, 12);
                        }, 0f));
                        enemyHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.SetModelAndModelUIState(false, 12, 8);
                        }, 0.2f));
                        enemyHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.SetModelAndModelUIState(false, 8, 4);
                        }, 0.4f));
                        enemyHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.SetModelAndModelUIState(false, 4, 0);
                        }, 0.6f));

                        // The comparer returns 1 when a's trigger is lower, which orders the list
                        // from the highest trigger value down: 1, 0.8, 0.6, 0.4, 0.2, 0.
                        enemyHeroCalls.Sort((a, b) =>
                        {
                            int value = -1;
                            if (a.TriggerValue < b.TriggerValue)
                            {
                                value = 1;
                            }
                            return value;
                        });
                        enemyFormationPanel.SetShowUIState(false);
                        // The hero list slides down out of the way while the enemy side plays. The
                        // matching move back up happens only in the user branch's completion
                        // callback.
                        this.m_BottomMoveRoot.DOLocalMoveY(m_BottomMoveRoot.localPosition.y - moveYDistance, 0.5f);
                        List<AnimationUpdateCall> enemyDragonCalls = new List<AnimationUpdateCall>();
                        // At trigger 0.5 of the TakeRD step, the glow effect event is dispatched
                        // twice, first with true and then with false as the last argument.
                        enemyDragonCalls.Add(new AnimationUpdateCall(() =>
                        {
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationDragonEffect, true, "Effect/uiEffect/UI_buzhen/UI_buzhen_glow", true);
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationDragonEffect, true, "Effect/uiEffect/UI_buzhen/UI_buzhen_glow", false);
                        }, 0.5f));

                        AnimationInfo enemyTakeRD = enemyAnimInfos.Find(v => v.Type == ShowFormationAnimationType.TakeRD);
                        if (enemyTakeRD != null)
                            enemyTakeRD.UpdateList = enemyDragonCalls;

                        // When the TakeLU step starts, the scene rotates, the enemy dragon's info
                        // is set up and the dragon plays UItangdi if it has an animator.
                        AnimationInfo enemyTakeLU = enemyAnimInfos.Find(v => v.Type == ShowFormationAnimationType.TakeLU);
                        if (enemyTakeLU != null)
                        {
                            enemyTakeLU.StartCall = () =>
                            {
                                this.mShowFormationPanel.RotateScenePoint();
                                mShowFormationPanel.InitEnemyShowDragonInfo();
                                if (mShowFormationPanel.DragonItem.ModelAnimator != null)
                                {
                                    mShowFormationPanel.DragonItem.ModelAnimator.Play("UItangdi", 0);
                                }
                            };
                        }
                        AnimationInfo enemyTakeXR = enemyAnimInfos.Find(v => v.Type == ShowFormationAnimationType.TakeXR);
                        if (enemyTakeXR != null)
                            enemyTakeXR.UpdateList = enemyHeroCalls;
                        // On completion the enemy panel is refreshed with the player's formation
                        // data, so the side panel shows the opposing side of whatever the scene
                        // currently displays.
                        mShowFormationPanel.PlaySwitchAnimation(enemyAnimInfos, () =>
                        {
                            enemyFormationPanel.RefreshView(m_Data);
                            enemyFormationPanel.SetShowUIState(true);
                            Mask.SetActive(false);
                            if (mShowFormationPanel.DragonItem.ModelAnimator != null)
                            {
                                mShowFormationPanel.DragonItem.ModelAnimator.Play("UIqishen", 0);
                                // Plays UIqishen, then waits for it to finish on layer 0 and
                                // returns the dragon to stand.
                                mShowFormationPanel.StartCoroutine(GameUtils.YieldAniFinish(mShowFormationPanel.DragonItem.ModelAnimator, "UIqishen", 0, () =>
                                {
                                    mShowFormationPanel.DragonItem.ModelAnimator.Play("stand", 0);
                                }));
                            }
                        });
                        break;
                // The reverse switch uses the same step structure with the pveShowUser list; the
                // scene's user models are refreshed from formation m_Data.id.
                case ShowFormationViewType.Enemy:
                    m_ShowView = ShowFormationViewType.User;
                    // 开关
                    Mask.SetActive(true);
                    List<AnimationInfo> userAnimInfos = ShowFormationPanelView.pveShowUser;
                        List<AnimationUpdateCall> userHeroCalls = new List<AnimationUpdateCall>();
                        // User hero positions are refreshed in blocks of four in the opposite slot
                        // order to the enemy branch: 0, 4, 8 and 12 at triggers 1, 0.8, 0.6 and
                        // 0.4.
                        userHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.RefreshShowHeroPositionInfo((int)m_Data.id, 4 * 0, 4);
                        }, 1f));
                        userHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.RefreshShowHeroPositionInfo((int)m_Data.id, 4, 4);
                        }, 0.8f));
                        userHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.RefreshShowHeroPositionInfo((int)m_Data.id, 4 * 2, 4);
                        }, 0.6f));
                        userHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.RefreshShowHeroPositionInfo((int)m_Data.id, 4 * 3, 4);
                        }, 0.4f));

                        userHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.SetModelAndModelUIState(false, 16, 12);
                        }, 0f));
                        userHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.SetModelAndModelUIState(false, 12, 8);
                        }, 0.2f));
                        userHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.SetModelAndModelUIState(false, 8, 4);
                        }, 0.4f));
                        userHeroCalls.Add(new AnimationUpdateCall(() =>
                        {
                            mShowFormationPanel.SetModelAndModelUIState(false, 4, 0);
                        }, 0.6f));

                        userHeroCalls.Sort((a, b) =>
                        {
                            int value = -1;
                            if (a.TriggerValue < b.TriggerValue)
                            {
                                value = 1;
                            }
                            return value;
                        });

                        mShowFormationPanel.IsLeft = true;
                        enemyFormationPanel.SetShowUIState(false);

                        List<AnimationUpdateCall> userDragonCalls = new List<AnimationUpdateCall>();
                        userDragonCalls.Add(new AnimationUpdateCall(() =>
                        {
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationDragonEffect, true, "Effect/uiEffect/UI_buzhen/UI_buzhen_glow", true);
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationDragonEffect, true, "Effect/uiEffect/UI_buzhen/UI_buzhen_glow", false);
                        }, 0.5f));

                        // TakeLD carries the dragon glow calls, and its start re-enables the show
                        // panel's own event handling.
                        AnimationInfo userTakeLD = userAnimInfos.Find(v => v.Type == ShowFormationAnimationType.TakeLD);
                        if (userTakeLD != null)
                        {
                            userTakeLD.UpdateList = userDragonCalls;
                            userTakeLD.StartCall = () =>
                            {
                                mShowFormationPanel.isEnableInitEvent = true;
                                mShowFormationPanel.InitEvent();
                            };
                        }
                        // On TakeRU the scene rotates back, and the dragon is reloaded by
                        // dispatching a dragon refresh for the player formation id.
                        AnimationInfo userTakeRU = userAnimInfos.Find(v => v.Type == ShowFormationAnimationType.TakeRU);
                        if (userTakeRU != null)
                        {
                            userTakeRU.StartCall = () =>
                            {
                                this.mShowFormationPanel.RotateScenePoint();
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationViewDragonOnRefresh, (int)m_Data.id);
                                if (mShowFormationPanel.DragonItem.ModelAnimator != null)
                                {
                                    mShowFormationPanel.DragonItem.ModelAnimator.Play("UItangdi", 0);
                                }
                            };
                        }
                        AnimationInfo userTakeXR = userAnimInfos.Find(v => v.Type == ShowFormationAnimationType.TakeXR);
                        if (userTakeXR != null)
                            userTakeXR.UpdateList = userHeroCalls;

                        // Only after the animation do the scene, the enemy panel and the bottom
                        // node go back to the user layout. During the animation m_ShowView already
                        // reads User.
                        mShowFormationPanel.PlaySwitchAnimation(userAnimInfos, () =>
                        {
                            mShowFormationPanel.RefreshView((int)m_Data.id);
                            enemyFormationPanel.RefreshView(m_EnemyList);

                            Mask.SetActive(false);
                            enemyFormationPanel.SetShowUIState(true);
                            this.m_BottomMoveRoot.DOLocalMoveY(m_BottomMoveRoot.localPosition.y + moveYDistance, 0.5f);
                            if (mShowFormationPanel.DragonItem.ModelAnimator != null)
                            {
                                mShowFormationPanel.DragonItem.ModelAnimator.Play("UIqishen", 0);
                                mShowFormationPanel.StartCoroutine(GameUtils.YieldAniFinish(mShowFormationPanel.DragonItem.ModelAnimator,
                                    "UIqishen", 0, () =>
                                {
                                    mShowFormationPanel.DragonItem.ModelAnimator.Play("stand", 0);
                                }));
                            }
                        });
                        break;
                }

        }

        void ArmPropertyOnClick()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArmPropertyWindow, ELoadType.Default);
        }

        /// <summary>
        /// Expects the role id, a RoleData and a state in args[0..2]. It asks role fighting UIs to
        /// update only when RoleData is present and the state parses to a nonzero value.
        /// </summary>
        void OnFormationHeroStateUpdate(params object[] args)
        {
            int roleId = 0;
            RoleData roldData = null;
            int state = 0;
            roleId = StringUtils.Str2Int(args[0].ToString());
            roldData = args[1] as RoleData;
            state = StringUtils.Str2Int(args[2].ToString());
            if (roldData != null && state != 0)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eName.RoleFightingUpdateUI);
            }
        }

        void InitBtnEvent()
        {
            // The group button is shown only when the HeroPalace function is open. The check is
            // made once, in OnAwake.
            mGroupBtn.gameObject.SetActive(FunctionModel.Instance.IsOpen(FUNCTION_ID.HeroPalace, false));
            UIUtils.JustAddOneButtonEvent(mGroupBtn, GroupSelectClick);
            UIUtils.JustAddOneButtonEvent(m_close, ClosePage);
            UIUtils.JustAddOneButtonEvent(m_fightBtn, FightBtnHandle);
            UIUtils.JustAddOneButtonEvent(armPropertyBtn, ArmPropertyOnClick);

            UIUtils.JustAddOneButtonEvent(lookEnemyBtn, LookEnemyBtnHandle);
        }

        void GroupSelectClick()
        {
            // Opens group selection with the formation's current group id, the FormationLevel
            // selection type and the formation id, so the picked group can be applied to this
            // formation.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroPalaceGroupWindow, ELoadType.Default, m_Data.mGroupID, (int)eGroupSelctType.FormationLevel, m_Data.id);
        }

        void FightBtnHandle()
        {
            // The callback is supplied through the start arguments; without one the button only
            // plays its sound.
            GameAudioManager.Inst.PlayAudioByID(114);
            if (fightCallBack != null)
                fightCallBack();
        }

        void InitEnemyData()
        {
            enemyFormationPanel.RefreshView(m_EnemyList);
        }

        void ClosePage()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.LevelFormationView);
        }

        /// <summary>
        /// Needs both m_Data and m_EnemyList. Callers reach it through InitView after checking
        /// both, or from OnReceiveFormationUpdate.
        /// </summary>
        void RefreshView()
        {
            mFightValue.text = Lang.get("LevelFormationView_2", m_Data.GetFighting());
            long enemyFight = 0;
            // The enemy fighting value is the sum of each role's power as a long; for example,
            // enemy powers 1200 and 800 show 2000.
            for (int i = 0; i < m_EnemyList.Count; i++)
            {
                enemyFight += m_EnemyList[i].power;
            }
            fightValue.text = Lang.get("LevelFormationView_2", enemyFight.ToString());
            string power = "";
            // The count is red while fewer than maxInFormationCount heroes are placed and green
            // once the formation is full; for example, 3 placed with a maximum of 5 gives a red 3
            // in "3/5".
            if (m_Data.GetRoleList().Count < FormationData.maxInFormationCount)
            {
                power = "<color=#ff0000>" + m_Data.GetRoleList().Count.ToString() + "</color>";
            }
            else
            {
                power = "<color=#00ff0c>" + m_Data.GetRoleList().Count.ToString() + "</color>";
            }
            // An unknown group id leaves the group label empty.
            HeroPalaceGroupData groupData = HeroPalaceModel.Instance.FindGroupDataByID(m_Data.mGroupID);
            if (groupData != null)
            {
                mGroupName.text = groupData.mName;
            }
            else
            {
                mGroupName.text = "";
            }

            mFormationHeroCount.text = Lang.get("LevelFormationView1", power, FormationData.maxInFormationCount.ToString());
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroRefresh);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationViewOnRefresh, (int)m_Data.id);
        }

        /// <summary>
        /// Order matters: GetStartargs runs before m_Data is set, so InitData on the first start
        /// only refreshes the enemy panel. InitView then runs here once formation 0 is known.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            GetStartargs();
            // Key 0 of FormationDic is the formation this window edits; OnReceiveFormationUpdate
            // reloads the same key.
            m_Data = FormationManager.Instance.FormationDic[0];
            InitShowFormationPanel();
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroRefresh);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ShowFormationViewOnRefresh, (int)m_Data.id);
            if (m_EnemyList != null)
            {
                InitView();
            }
        }

        /// <summary>
        /// Public so enemy data can also be supplied after the window has started; in that case
        /// m_Data is already set and the full view refreshes at once.
        /// </summary>
        public void InitData(ErlList _list)
        {
            ErlList mList = _list;   // 敌军
            m_EnemyList = FightRoleData.GetFormationInfo(mList);
            m_EnemyDragonSid = FightRoleData.GetLoongSidByErl(mList);
            InitEnemyData();
            if (m_Data != null)
            {
                InitView();
            }
        }

        void InitView()
        {
            RefreshView();
        }

        /// <summary>
        /// Reuses the ShowFormationPanelView component if it is present, otherwise adds one. The
        /// hero list, sky box and scene UI are set up only in the panel's init callback.
        /// </summary>
        private void InitShowFormationPanel()
        {
            Transform modelShowTransform = m_Rect.Find("ShowFormationPanel");
            mShowFormationPanel = modelShowTransform.GetComponent<ShowFormationPanelView>();
            if (mShowFormationPanel == null)
            {
                mShowFormationPanel = modelShowTransform.gameObject.AddComponent<ShowFormationPanelView>();
            }
            mShowFormationPanel.OnInitView(0, ShowFormationType.LevelFormation, () =>
            {
                // 加载角色列表
                ResourceTool.CreatObj("TSUprefabs/FormationView/HeroList", (GameObject go) =>
                {
                    // A failed prefab load leaves mSelectHeroView and m_BottomMoveRoot null, so
                    // SwitchView stays inert and GetSelectItem has nothing to return.
                    if (go == null)
                    {
                        return;
                    }

                    // Unity's overloaded null check is true once the window is destroyed. The
                    // loaded object is then destroyed instead of being parented to a dead
                    // hierarchy.
                    if (this == null)
                    {
                        UnityEngine.Object.Destroy(go);
                        return;
                    }

                    mSelectHeroView = GameUtils.AddComponent<FormationSelectHero>(go);
                    mSelectHeroView.transform.SetParent(m_BottomRoot, false);
                    mSelectHeroView.transform.localScale = Vector3.one;
                    // Zero offsets stretch the list to fill the bottom root's rect.
                    RectTransform mGO = go.GetComponent<RectTransform>();
                    mGO.offsetMin = Vector2.zero;
                    mGO.offsetMax = Vector2.zero;
                    mSelectHeroView.gameObject.SetActive(true);
                    // Runs after mSelectHeroView is assigned, because the guide check writes its
                    // IsGuide flag.
                    this.CheckTheBattleGuide();
                    // Assigning the move node is what enables SwitchView.
                    m_BottomMoveRoot = mSelectHeroView.MoveNode;
                    mSelectHeroView.InitRoleData(ShowFormationType.LevelFormation, (int)m_Data.id, mShowFormationPanel);
                });


                // 加载场景信息
                base.AorLoadObj(FormationWindow.showFormationViewSkyPath,(UnityEngine.Object texture) =>
                {
                    // The sky texture may arrive after the window is closed, so the callback drops
                    // it in that case.
                    if (this == null)
                    {
                        return;
                    }
                    mShowFormationPanel.InitSkyBox(texture as Texture);
                });
                InitSceneUIItem();
            }, true);

        }
        /// <summary>
        /// Mirrors the setup: clears the static Instance, removes the event subscriptions and
        /// destroys both floating info items.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_Instance = null;
            RemoveEvent();
            if (mEnemyPanelInfoFloatItem != null)
            {
                GameObject.Destroy(mEnemyPanelInfoFloatItem.gameObject);
            }
            if (mMyPanelInfoFloatItem != null)
            {
                GameObject.Destroy(mMyPanelInfoFloatItem.gameObject);
            }
            // showFormationViewSkyPath is a static on FormationWindow, so a custom sky path
            // applies for one lifetime of this window and then falls back to the default.
            FormationWindow.showFormationViewSkyPath = FormationWindow.defaultSkyPath;
        }

        void OnReceiveFormationUpdate(params object[] args)
        {
            // args[0] must be a boxed int; only 0, the key of this window's formation, reloads and
            // redraws.
            int roleId = (int)args[0];
            if (roleId == 0)
            {
                m_Data = FormationManager.Instance.FormationDic[0];
                RefreshView();
            }
        }
        /// <summary>
        /// 检查角色是否上阵
        /// </summary>
        /// <param name="roleSid">角色SID</param>
        /// <returns>上阵返回true，否则false</returns>
        public bool CheckRoleIsBattle(long roleSid)
        {
            // True when a role with this sid is in the current formation's role list.
            int pos = m_Data.GetRoleList().FindIndex(p => p.sid == roleSid);
            if (pos == -1)
            {
                return false;
            }
            return true;
        }
        private void CheckTheBattleGuide()
        {
            // Global config 139 holds a role SID as a string. The guide triggers only when that
            // role is in the bag and flagged isResidue, and the select view is then told whether
            // guide 5000 is running.
            var dra = BagManager.Inst.GetRoleBySID(StringUtils.Str2Long(HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(139).value));
            if (dra != null && dra.isResidue)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TriggerGuideCheckExcute, 5000L);
                this.mSelectHeroView.IsGuide = TriggerGuideModel.Instance.IsGuidingById(5000);
            }
        }
        /// <summary>
        /// mSelectHeroView is assigned only after the hero list prefab loads, so this must not be
        /// called earlier.
        /// </summary>
        public FormationHeroItem GetSelectItem()
        {
            return mSelectHeroView.GetHeroItem();
        }
        /// <summary>
        /// Delegates to the show panel's role point for the given slot index.
        /// </summary>
        public Vector3 GetModelScencePos(int index)
        {
            return mShowFormationPanel.GetRolePointByIndex(index);
        }
        /// <summary>
        /// Both properties expose the asynchronously created views and can be null before loading
        /// finishes.
        /// </summary>
        public FormationSelectHero SelectHeroView { get { return mSelectHeroView; } }
        public ShowFormationPanelView FromationPanel { get { return mShowFormationPanel; } }
        #endregion
    }
}
