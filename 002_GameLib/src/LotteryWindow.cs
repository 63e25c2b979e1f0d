/*
 * Runs the lottery window. On awake it swaps the main background music for its own looped track
 * and loads a 3D effect scene. On start it finds its UI parts, subscribes to global events and
 * loads a bottom view that holds the draw controls. When a draw-result event arrives, the top
 * panel slides away, a mask blocks input, and draw effects play until a timer or the Jump button
 * opens the award window. That window reports back through a callback, which either slides the
 * panel back or sends another draw with the same type and count, and OnDestroy undoes the music,
 * timer, event and scene setup.
 */
using HonorFore;
using DG.Tweening;
using HonorFore.Asset;
using System;
using System.Collections.Generic;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Time;
using HonorCore.Misc;
using HonorFore.Scene;
using UnityEngine;
namespace GameLib
{
    public class LotteryWindow : AorWindowBase
    {
        /// <summary>
        /// Top panel that slides between its start y (m_nTop_y_1) and its own height (m_nTop_y_2)
        /// while results are shown.
        /// </summary>
        private RectTransform m_rectTop;
        /// <summary>
        /// Stays active for the whole result sequence, from the start of the slide-out until the
        /// slide-back tween completes.
        /// </summary>
        private GameObject m_objMask;

        /// <summary>
        /// Stays null until the bottom view prefab finishes loading, so every use checks for null.
        /// </summary>
        private LotteryBottomView m_kHero;

        private GameObject m_objBottom;

        private CanvasGroup tencentRmb;

        /// <summary>
        /// Turned off while the award window is open and turned on again when that window reports
        /// back.
        /// </summary>
        GameObject m_GuideTarget;
        private ResTitleView topResTitleView;
        #region override method
        public override void OnAwake()
        {
            base.OnAwake();
            // Parent for the resource widget built in InitResTittle.
            resTittleRoot = UIUtils.GetChild(transform, "ViewTop/ResTopTitle", true);
            InitBackGroundModel();
            // Remembers the playing main track so OnDestroy can restart it; 0 means none was
            // playing, and then nothing is stopped or restored.
            mainBg = GameAudioManager.Inst.mainMusic;
            if (mainBg != 0)
            {
                GameAudioManager.Inst.StopAudioByID(mainBg, true);
            }
            // The window's own looped track, which OnDestroy stops again.
            GameAudioManager.Inst.PlayAudioByID(300024L, true);
        }
        void InitBackGroundModel(CallBack callBack = null)
        {
            m_SceneManager = AppMain.Instance.GetManager<SceneManager>();
            // Loads asynchronously, so mEffect, m_SceneRoot and mIdelObj stay null until the
            // callback runs; SetEffectShow parents its effects under mEffect.
            m_SceneManager.EnterScene("Effect/uiEffect/chouka/chouka_scene_Combined_chouka", effect =>
            {
                mEffect = effect.sceneRoot;
                m_SceneRoot = effect;
                // Idle model shown while no draw animation runs; SetEffectShow always toggles it
                // opposite to the animation.
                mIdelObj = effect.sceneRoot.transform.Find("static_chushi");
                mIdelObj.gameObject.SetActive(true);
            });
        }
        void InitResTittle()
        {
            // Resource types the widget displays, money first, then Rmb.
            List<object> resList = new List<object>();
            resList.Add(ResType.Res_Money);
            resList.Add(ResType.Res_Rmb);
            ResourceTool.CreatObj("CommRes/Common/ResTittleWidget", (GameObject view) =>
            {
                // Passing false keeps the widget's local layout rather than its world position
                // when it is re-parented under the UI root.
                view.transform.SetParent(resTittleRoot,false);
                RestittleWidget script = view.GetComponent<RestittleWidget>();
                script.InitResTittle(resList);

            });

        }

        Transform resTittleRoot;
        private RectTransform ViewTop;
        /// <summary>
        /// OnStart overwrites this with the panel height, so 426 applies only before OnStart runs.
        /// </summary>
        private float m_nTop_y_2 = 426;
        private float m_nTop_y_1;
        /// <summary>
        /// Length of each top-panel tween, used for both the slide-out and the slide-back.
        /// </summary>
        private float m_nDuration = 0.5f;

        /// <summary>
        /// True from the start of a result until the panel has slid back; while it is true, a new
        /// award-list event skips the slide-out and goes straight to ShowViewResult.
        /// </summary>
        private bool m_bIsShowAnimation;
        private GameScene m_SceneRoot;
        /// <summary>
        /// Switches the draw effects on or off for one lottery type. The charge-up effect is
        /// shared, while gold draws use one animation and coin draws another, each loaded on first
        /// use and only toggled afterwards. Other types get only the sound, the Jump button and the
        /// shared effect.
        /// </summary>
        public void SetEffectShow(bool isShow, LotteryType type)
        {
            if (isShow)
                GameAudioManager.Inst.PlayAudioByID(100033, false);
            else
                GameAudioManager.Inst.StopAudioByID(100033, false);


            // The Jump button shows only while effects play, and it stays hidden while guide 105
            // runs.
            mJump.gameObject.SetActive(isShow && !TriggerGuideModel.Instance.IsGuidingById(105));
            if (mEffect1 == null)
            {
                ResourceTool.CreatObj("Effect/uiEffect/chouka/jiasu_juqi", (GameObject obj) =>
                {
                    // The load completes later; Unity's null check on this and gameObject stops
                    // the callback from touching a window destroyed meanwhile.
                    if (this == null || gameObject == null)
                    {
                        return;
                    }
                    obj.transform.SetParent(mEffect.transform, false);
                    mEffect1 = obj;
                    mEffect1.SetActive(isShow);
                });
            }
            else
            {
                mEffect1.SetActive(isShow);
            }

            if (type == LotteryType.Hero_GoldLottery)
            {
                if (mAnimObj2 == null)
                {
                    ResourceTool.CreatObj("Effect/uiEffect/chouka/Chouka_high", (GameObject obj) =>
                    {
                        // A second call made before the first load finishes starts another load;
                        // destroying the earlier instance here leaves only the newest one.
                        if (mAnimObj2 != null)
                            GameObject.Destroy(mAnimObj2.gameObject);
                        if (this == null || gameObject == null)
                        {
                            return;
                        }
                        obj.transform.SetParent(mEffect.transform, false);
                        mAnimObj2 = obj.transform;
                        mAnimObj2.gameObject.SetActive(isShow);
                        mIdelObj.gameObject.SetActive(!isShow);
                    });
                }
                else
                {
                    mAnimObj2.gameObject.SetActive(isShow);
                    mIdelObj.gameObject.SetActive(!isShow);
                }




            }
            // This is checked separately, not as else-if; a type matching neither branch leaves
            // the idle model as it is.
            if (type == LotteryType.Hero_CoinLottery)
            {
                if (mAnimObj3 == null)
                {
                    ResourceTool.CreatObj("Effect/uiEffect/chouka/Chouka_low", (GameObject obj) =>
                    {
                        if (mAnimObj3 != null)
                            GameObject.Destroy(mAnimObj3.gameObject);
                        if (this == null || gameObject == null)
                        {
                            return;
                        }
                        obj.transform.SetParent(mEffect.transform, false);
                        mAnimObj3 = obj.transform;
                        mAnimObj3.gameObject.SetActive(isShow);
                        mIdelObj.gameObject.SetActive(!isShow);
                    });
                }
                else
                {
                    mAnimObj3.gameObject.SetActive(isShow);
                    mIdelObj.gameObject.SetActive(!isShow);

                }



            }

        }
        Transform mIdelObj = null;
        Transform mAnimObj2 = null;
        Transform mAnimObj3 = null;
        GameObject mEffect = null;
        GameObject mEffect1 = null;
        /// <summary>
        /// 抽卡页面初始化
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            // Guide anchor that is turned off while the award window is open.
            m_GuideTarget = UIUtils.GetChild(gameObject, "guideTarget", true).gameObject;
            m_rectTop = UIUtils.GetChild(gameObject, "ViewTop", true).GetComponent<RectTransform>();
            // Original y, which is the target of the slide back after results.
            m_nTop_y_1 = m_rectTop.transform.GetComponent<RectTransform>().anchoredPosition.y;
            // For example, a panel 426 high slides to y = 426 when results appear.
            m_nTop_y_2 = m_rectTop.sizeDelta.y;
            m_objMask = UIUtils.GetChild(gameObject, "Mask", true);

            AorButton close = UIUtils.GetChild<AorButton>(gameObject, "ViewTop/closeBtn", true);

            close.onClick.AddListener(() =>
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.LotteryWindow);
            });

            // Each AddEvent here is matched by a RemoveEvent in OnDestroy; resource updates and
            // shop refreshes both just refresh the bottom view.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnReceiveRefreshView);

            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.WineShopView_GetHero, OnReceiveLotteryAwardList);
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.WineShopView_Refresh, OnReceiveRefreshView);

            mJump = UIUtils.GetChild<AorButton>(gameObject, "Jump", true);
            mJump.onClick.AddListener(JumpClick);

            m_objBottom = UIUtils.GetChild(gameObject, "Bottom", true);
            advancedLotteryData = LotteryModel.Instance.GetData(LotteryType.Hero_GoldLottery);

            InitResTittle();
            // The bottom view loads asynchronously, so the timer and the first refresh start only
            // once it exists.
            ResourceTool.CreatObj("TSUprefabs/LotteryWindow/LotteryBottomView", (GameObject objHero) =>
            {
                if (null == objHero)
                    return;

                objHero.transform.SetParent(m_objBottom.transform, false);
                m_kHero = new LotteryBottomView(objHero, this);
                AorButton.IsDisableAllBtn = false;
                MainSceneView.IsMainSceneCanClick = true;

                // UpdateTimer runs on interval 1 until OnDestroy removes it.
                TimerManager.AddTimer(1, UpdateTimer);
                InitView();
            });
        }

        protected override void OnDestroy()
        {
            // Restores the main track stopped in OnAwake, only if one was recorded.
            if (mainBg != 0)
            {
                GameAudioManager.Inst.PlayAudioByID(mainBg, true);
            }
            GameAudioManager.Inst.StopAudioByID(300024L, true);
            TimerManager.RemoveTimer(UpdateTimer);

            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.WineShopView_GetHero, OnReceiveLotteryAwardList);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.WineShopView_Refresh, OnReceiveRefreshView);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnReceiveRefreshView);
            base.OnDestroy();
            // m_SceneRoot stays null if the effect scene load never completed.
            if (m_SceneManager != null)
            {
                m_SceneManager.RemoveScene(m_SceneRoot);
            }
        }

        private LotteryData advancedLotteryData;

        AorButton mJump;
        bool isJump = false;
        /// <summary>
        /// Skips the remaining wait: jumpBack opens the award window at once and removes its own
        /// timer. SetEffectShow(false) inside it also hides this button.
        /// </summary>
        void JumpClick()
        {
            if (jumpBack != null)
            {
                isJump = true;
                jumpBack();
            }
        }


        System.Action jumpBack = null;
        /// <summary>
        /// Handles the draw-result event, whose args are the award list, the lottery type and the
        /// draw count, in that order; any other layout makes the casts fail.
        /// </summary>
        private void OnReceiveLotteryAwardList(object[] args)
        {
            List<AwardData> dataList = args[0] as List<AwardData>;
            LotteryType type = (LotteryType)(args[1]);
            int times = (int)(args[2]);
            if (!m_bIsShowAnimation)
            {
                if (null != m_kHero)
                {
                    m_kHero.HideWgt();
                }
                // On a first result, the bottom controls hide and the top panel slides out, and
                // results show only after the slide completes; the mask goes up at once.
                m_rectTop.DOAnchorPosY(m_nTop_y_2, m_nDuration).OnComplete(() =>
                {
                    ShowViewResult(dataList, type, times);
                });
                m_objMask.SetActive(true);
            }
            else
            {
                // On a repeat draw from the award window, the panel is already out, so results
                // play immediately.
                ShowViewResult(dataList, type, times);
            }
        }

        private void OnReceiveRefreshView(params object[] objs)
        {
            RefreshView();
        }

        /// <summary>
        /// Starts the effects for a result and schedules the award window; back is the callback
        /// that window calls with whether the player asked to draw again.
        /// </summary>
        private void ShowViewResult(List<AwardData> awardList, LotteryType type, int times)
        {
            m_bIsShowAnimation = true;
            CallBack<bool> back = (bool bRaffleOnceAgain) =>
            {
                m_GuideTarget.SetActive(true);
                isJump = false;
                RefreshView();
                if (!bRaffleOnceAgain)
                {
                    // The flag and mask clear only after the tween, so an event arriving during
                    // the slide-back still skips the slide-out.
                    m_rectTop.DOAnchorPosY(m_nTop_y_1, m_nDuration).OnComplete(() =>
                    {
                        m_bIsShowAnimation = false;
                        m_objMask.SetActive(false);
                    });
                    if (null != m_kHero)
                    {
                        m_kHero.ShowWgt();
                    }
                }
                else
                {
                    // Resends with the same type and times. On success the flag stays true, so the
                    // next award-list event goes straight to ShowViewResult; on failure the window
                    // returns to its idle state as in the no-repeat path.
                    LotteryModel.Instance.SendLottery(type, times, (bool bSucceed) =>
                    {
                        if (!bSucceed)
                        {
                            m_rectTop.DOAnchorPosY(m_nTop_y_1, m_nDuration).OnComplete(() =>
                            {
                                m_bIsShowAnimation = false;
                                m_objMask.SetActive(false);
                            });
                            if (null != m_kHero)
                            {
                                m_kHero.ShowWgt();
                            }
                        }
                    });
                }
            };
            jumpBack = null;
            // Kept in a field so JumpClick can run it before the timer fires; it removes its own
            // timer entry, so the award window opens once.
            jumpBack = () =>
            {
                 SetEffectShow(false,type);

                m_GuideTarget.SetActive(false);
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.LotteryAwardWindow, ELoadType.Default, awardList, type, back, times);
                TimerManager.RemoveTimer(jumpBack);
            };
            
            SetEffectShow(true,type);
            //1.6 挪到最后，否则Jump的时候，timeline可能会没走完。
            TimerManager.AddTimer(8, jumpBack, true);
        }

        private void UpdateTimer()
        {
            if (null != m_kHero)
            {
                // Called on each tick of the timer started in OnStart.
                m_kHero.UpdateGoldOnce();
            }
        }
        #endregion

        #region init view
        private void InitView()
        {
            RefreshView();
        }

        /// <summary>
        /// Events can arrive before the bottom view has loaded, and then nothing is refreshed.
        /// </summary>
        private void RefreshView()
        {
            if (null != m_kHero)
            {
                m_kHero.RefreshView();
            }
        }
        #endregion

        long mainBg;
        /// <summary>
        /// Set in InitBackGroundModel; OnDestroy uses it to remove the effect scene.
        /// </summary>
        SceneManager m_SceneManager;
    }
}
