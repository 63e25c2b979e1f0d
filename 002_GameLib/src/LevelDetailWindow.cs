/*
 * Shows the detail popup for the stage held in LevelModel's current stage data, and lets the
 * player fight, sweep or reset it. OnStart finds the widgets under "root/Window#", stores the
 * current stage and calls RefreshAll, which draws the text, stars, rewards and buttons. Three
 * global events re-read the current stage and redraw (or only the stamina text), and OnDestroy
 * removes the same listeners. The reward list and the drop-bonus title wait on activity data that
 * may first be fetched from the network, so those parts can appear after the rest. Closing runs
 * the callback given as the first start argument and then clears the model's current stage and
 * drop-mode flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Misc;
using HonorCore.Config;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// 查看详情
    /// </summary>
    class LevelDetailWindow : AorWindowBase
    {
        /// <summary>
        ///  关卡标题
        /// </summary>
        private Text mLevelTitle;

        /// <summary>
        /// 描述文本
        /// </summary>
        private Text mDescription;

        /// <summary>
        /// 关卡头像
        /// </summary>
        private AorRawImage mIcon;

        /// <summary>
        /// 星星容器
        /// </summary>
        private Transform mStarSContent;

        /// <summary>
        /// 星星预设
        /// </summary>
        private GameObject mStarItemPref;

        /// <summary>
        /// 推荐战斗力
        /// </summary>
        private Text mRecommendFightPower;
        /// <summary>
        /// 剩余挑战次数
        /// </summary>
        private Text mFightNum;
        /// <summary>
        /// 敌方战力
        /// </summary>
        private AorText text_otherStrength;

        /// <summary>
        /// 奖励滚动容器
        /// </summary>
        private MyScrollList awardScrollList;

        /// <summary>
        /// Pve
        /// </summary>
        private Text mPveCostNum;

        /// <summary>
        /// 关闭按扭
        /// </summary>
        private AorButton mCloseBtn;

        /// <summary>
        /// 战斗按扭
        /// </summary>
        private AorButton mFightBtn;

        /// <summary>
        /// 重置按扭
        /// </summary>
        private AorButton mResetBtn;

        /// <summary>
        /// 扫荡按扭
        /// </summary>
        private AorButton mSweepBtn;
        /// <summary>
        /// 伤害排行按钮
        /// </summary>
        private AorButton mBattleRankBtn;

        /// <summary>
        /// 当前关卡索引数据
        /// </summary>
        private LevelItemData mCurrentLevelItemData;

        /// <summary>
        /// 是否是第一次阵法失败提示
        /// </summary>
        private bool isFirst = true;
        private AorWindowBase m_AorWindowBase;
      
        /// <summary>
        /// Taken from the first start argument of this window type; the as cast leaves it null when
        /// that argument is not a CallBack, so every use checks for null first.
        /// </summary>
        private CallBack m_CallBack;

        /// <summary>
        /// Normal rewards header; duplicate_drop_add and its one-second tick swap its visibility
        /// with m_ActivityTitle while the drop-bonus activity runs.
        /// </summary>
        private Transform m_Title;
        private Transform m_ActivityTitle;
        /// <summary>
        /// Cached transform, later used by RefreshBtns to find the cost icon.
        /// </summary>
        Transform cacheTrans;
        /// <summary>
        /// The widget lookups must finish before RefreshAll, and mCurrentLevelItemData must be set
        /// before it, because every refresh step dereferences both. Index 0 of the start arguments
        /// is read, so the window needs at least one start argument.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            cacheTrans = transform;
            Transform tempTransform = cacheTrans.Find("root/Window#");
            mLevelTitle = tempTransform.Find("UpNode/Text_Title").GetComponent<Text>();
            mDescription = tempTransform.Find("UpNode/descBg/Description").GetComponent<Text>();
            mIcon = tempTransform.Find("UpNode/Icon").GetComponent<AorRawImage>();
            mStarSContent = tempTransform.Find("UpNode/StarSRoot/StarSContent");
            mStarItemPref = tempTransform.Find("UpNode/StarSRoot/ItemPref").gameObject;
            mRecommendFightPower = tempTransform.Find("UpNode/RecommendTip/RecommendFightPower").GetComponent<Text>();
            mFightNum = tempTransform.Find("UpNode/FightNumTips/FightNum").GetComponent<Text>();
            text_otherStrength = tempTransform.Find("UpNode/OtherEnemyStrengthTip/text_OtherEnemyStrength").GetComponent<AorText>();
            awardScrollList = tempTransform.Find("DownNode/AwardScrollList").GetComponent<MyScrollList>();
            mPveCostNum = tempTransform.Find("DownNode/CostPve/Title/Num").GetComponent<Text>();
            m_Title = tempTransform.Find("DownNode/Title");
            m_ActivityTitle = tempTransform.Find("DownNode/ActivityTitle");

            mCloseBtn = tempTransform.Find("closeBtn/close").GetComponent<AorButton>();
            mFightBtn = tempTransform.Find("FightBtn").GetComponent<AorButton>();
            mResetBtn = tempTransform.Find("ResetBtn").GetComponent<AorButton>();
            mSweepBtn = tempTransform.Find("SweepBtn").GetComponent<AorButton>();
            mBattleRankBtn = tempTransform.Find("BattleRankBtn").GetComponent<AorButton>();
            m_CallBack = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.LevelDetailWindow)[0] as CallBack;
            // Each AddEvent here has a matching RemoveEvent in OnDestroy; a new listener needs its
            // removal added there too.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, PveUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.LevelDetailUpdate, OnReceiveLevelDetailUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eName.LevelTimeUpdate, OnReceiveLevelTimeUpdate);
           
            // Runs before the stage data is read because it does not use it; its title change may
            // land later, after a network reply.
            duplicate_drop_add();
            //检查从新来刷新
            mCurrentLevelItemData = LevelModel.Instance.CurrentLevelItemData;
            RefreshAll();
        }

        //重新刷新关卡，并且重置数据
        private void OnReceiveLevelDetailUpdate(params object[] args)
        {
            mCurrentLevelItemData = LevelModel.Instance.CurrentLevelItemData;
            RefreshAll();
        }

        /// <summary>
        /// Same re-read and full redraw as the detail update, triggered by the level time event.
        /// </summary>
        private void OnReceiveLevelTimeUpdate(params object[] args)
        {
            mCurrentLevelItemData = LevelModel.Instance.CurrentLevelItemData;
            RefreshAll();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, PveUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.LevelDetailUpdate, OnReceiveLevelDetailUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.LevelTimeUpdate, OnReceiveLevelTimeUpdate);
            // Stops the repeating duplicate_drop_addInvoke countdown, so it cannot keep touching
            // this window's children after destruction.
            CancelInvoke();
        }

        /// <summary>
        /// Reads the "active_addition" short info; when it is absent nothing changes and the normal
        /// header stays. If its details were already fetched (AccessedNet) the check runs at once;
        /// otherwise it runs in the reply of the network request.
        /// </summary>
        void duplicate_drop_add()
        {
            CallBack callBack = () =>
            {
                //如果活动已经开启
                if (ActivityModel.Inst.IsAdditionActivityOpen("duplicate_drop_add"))
                {
                    m_Title.gameObject.SetActive(false);
                    m_ActivityTitle.gameObject.SetActive(true);
   
                    // The check can run more than once, so any running countdown is cancelled
                    // first to keep a single one-second tick.
                    if (IsInvoking("duplicate_drop_addInvoke"))
                    {
                        CancelInvoke("duplicate_drop_addInvoke");
                    }
                    // Zero delay makes the first tick draw the remaining time at once, then every
                    // second.
                    InvokeRepeating("duplicate_drop_addInvoke", 0.0f, 1.0f);
                }
            };

            ActivityShortInfo activitShortInfo = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_addition");
            if (activitShortInfo != null)
            {
                //已请求
                if (activitShortInfo.AccessedNet)
                {
                    callBack();
                }
                else
                {
                    ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_addition", () =>
                    {
                        callBack();
                    });
                }
            }
        }

        /// <summary>
        /// Remaining seconds = startTime + durationTime - now; with start 1000, duration 3600 and
        /// now 4000 the header shows 600 seconds in text. When the result reaches zero or below,
        /// the headers swap back and the repeat stops. A null buff changes nothing and the tick
        /// keeps running.
        /// </summary>
        void duplicate_drop_addInvoke()
        {
            ActivityDataBuff activityDataBuff = ActivityModel.Inst.GetTheAdditionActivity("duplicate_drop_add");
            if (activityDataBuff != null)
            {
                long diffTime = activityDataBuff.durationTime + activityDataBuff.startTime - HonorCore.Time.TimeKit.GetNowUnixTime();
                // Looked up again on every tick rather than cached.
                Text _text = m_ActivityTitle.transform.Find("Text").GetComponent<Text>();

                if (diffTime > 0)
                {
                    _text.text = "(" + TimeUtils.GetTimeChineseDesc(diffTime) + Lang.get("LevelDetailWindow_16");
                }
                else
                {
                    m_Title.gameObject.SetActive(true);
                    m_ActivityTitle.gameObject.SetActive(false);
                    CancelInvoke("duplicate_drop_addInvoke");
                }
            }
        }

        /// <summary>
        /// Order matters: RefreshBtns runs last, so in reset mode its price text replaces the
        /// stamina text set through InitBaseInfo.
        /// </summary>
        void RefreshAll()
        {
            InitBaseInfo();
            RefreshStars();
            RefreshAwards();
            RefreshBtns();
        }

        /// <summary>
        /// Runs on every RefreshAll, so the button handlers are registered again each time through
        /// JustAddOneButtonEvent. Which of reset and sweep is shown depends on whether
        /// AllFightTimes has reached config.maxTimes.
        /// </summary>
        void RefreshBtns()
        {
            //关闭
            UIUtils.JustAddOneButtonEvent(mCloseBtn, () =>
            {
                if(m_CallBack !=null)
                {
                    m_CallBack();
                }
                
                // Same steps as CloseView: callback first, then close, then clear the model's
                // current stage and drop-mode flag.
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.LevelDetailWindow);
                LevelModel.Instance.CurrentLevelItemData = null;
                LevelModel.Instance.IsFromDropMode = false;

            });
            //战斗
            UIUtils.JustAddOneButtonEvent(mFightBtn, FightBtn);
            //排行
             UIUtils.JustAddOneButtonEvent(mBattleRankBtn, () =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.DuplicateRankWindow, ELoadType.Default);
            });
            //次数用完则显示重置，否则显示扫荡
             AorImage _img = cacheTrans.Find("root/Window#/DownNode/CostPve/Title/Num/Icon").GetComponent<AorImage>();
            // Attempts used up: show the reset button with a premium-currency icon and the price
            // of the next reset.
            if (mCurrentLevelItemData.AllFightTimes >= mCurrentLevelItemData.config.maxTimes)
            {
                mResetBtn.gameObject.SetActive(true);
                UIUtils.JustAddOneButtonEvent(mResetBtn, ResetBtn);
                mSweepBtn.gameObject.SetActive(false);
                int _resetTimes = LevelModel.Instance.CurrentLevelItemData.resetTimes;
                // Clamps the reset count to the last price index; with resetTimes 5 and three
                // prices the index is 2, so the last price repeats for every later reset.
                _resetTimes = Mathf.Clamp(_resetTimes, 0, LevelModel.Instance.CurrentLevelItemData.config.cost == null ? 0 : LevelModel.Instance.CurrentLevelItemData.config.cost.Length - 1);
                _img.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_Rmb), (_image) =>
                {
                    //设置大小
                    _image.SetNativeSize();
                });

                // A missing or empty price table leaves the cost text blank instead of indexing
                // into it.
                if (LevelModel.Instance.CurrentLevelItemData.config.cost != null)
                {
                    if (!LevelModel.Instance.CurrentLevelItemData.config.cost.Length.Equals(0))
                    {
                        mPveCostNum.text = LevelModel.Instance.CurrentLevelItemData.config.cost[_resetTimes].ToString();
                    }
                    else
                    {
                        mPveCostNum.text = string.Empty;
                    }
                }
              
                else
                {
                    mPveCostNum.text = string.Empty;
                }
            }
            else
            {
                // Attempts remain: sweep replaces reset and the icon shows the stamina resource.
                mResetBtn.gameObject.SetActive(false);
                mSweepBtn.gameObject.SetActive(true);
                _img.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_Pve), (_image) =>
                {
                    //设置大小
                    _image.SetNativeSize();
                });
                UIUtils.JustAddOneButtonEvent(mSweepBtn, DirectSweepBtn);
            }
        }

        /// <summary>
        /// Clears the container and adds one prefab copy per earned star; a GotStarCount of 0
        /// leaves it empty.
        /// </summary>
        void RefreshStars()
        {
            UIUtils.ClearChildren(mStarSContent);
            for (int index = 0; index < mCurrentLevelItemData.GotStarCount; index++)
            {
                UIUtils.AddChild(mStarItemPref, mStarSContent, true);
            }
        }

        /// <summary>
        /// Has the event handler signature and does the same close steps as the close button.
        /// </summary>
        void CloseView(params object[] args)
        {
            if(m_CallBack !=null)
            {
                m_CallBack();
            }
            
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.LevelDetailWindow);
            LevelModel.Instance.CurrentLevelItemData = null;
            LevelModel.Instance.IsFromDropMode = false;
        }

        /// <summary>
        /// With no award config the method returns and the previous list stays on screen. With
        /// "active_duplicate_drop" short info present, it waits for the activity details (possibly
        /// from the network) and appends the matching bonus; without it, only stage rewards are
        /// shown.
        /// </summary>
        void RefreshAwards()
        {
            AwardConfig _LevelAwardConfig = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(mCurrentLevelItemData.config.AwardSid);
            if (_LevelAwardConfig == null)
            {
                return;
            }

            //活动副本活动奖励
            CallBack callBack = () =>
              {
                  string[] awardSids = null;
                  List<ActivityDuplicateDrop> activityDuplicateDropList = ActivityModel.Inst.GetActivityListByType<ActivityDuplicateDrop>("active_duplicate_drop");
                  //目前只有一个活动
                  var theActivityDuplicateDrop = activityDuplicateDropList[0];
                  for (int i = 0; i < theActivityDuplicateDrop.ActivityDropDataList.Count; i++)
                  {
                      ActivityDropData activityDropData = theActivityDuplicateDrop.ActivityDropDataList[i];

                      //活动掉落类型，是否符合难度副本要求
                      if (activityDropData.Type == 0 || (activityDropData.Type == 1 && this.mCurrentLevelItemData.DifficultyType == LevelDifficultyType.Normal) || (activityDropData.Type == 3) && this.mCurrentLevelItemData.DifficultyType == LevelDifficultyType.Difficulty)
                      {
                          // Chapter range is inclusive: LowLevel 3 and HightLevel 5 match
                          // chapterIndex 3, 4 and 5. The first match wins through the break.
                          if (activityDropData.LowLevel <= this.mCurrentLevelItemData.config.chapterIndex && this.mCurrentLevelItemData.config.chapterIndex <= activityDropData.HightLevel)
                          {
                              awardSids = new string[activityDropData.PreAwardDataList.Count];
                              for (int j = 0; j < activityDropData.PreAwardDataList.Count; j++)
                              {
                                  awardSids[j] = activityDropData.PreAwardDataList[j].sid.ToString();
                              }
                              break;
                          }
                      }
                  }
                  // With no matching drop entry awardSids stays null and only the stage rewards
                  // are listed.
                  InitAward(_LevelAwardConfig, awardSids);
              };


            var activitShortInfo = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_duplicate_drop");
            if (activitShortInfo != null)
            {
                //已请求
                if (activitShortInfo.AccessedNet)
                {
                    callBack();
                }
                else
                {
                    ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_duplicate_drop", () =>
                    {
                        callBack();
                    });
                }
            }
            else
            {
                InitAward(_LevelAwardConfig, null);
            }
        }

        /// <summary>
        /// 初始化奖励
        /// </summary>
        /// <param name="awardConfig"></param>
        private void InitAward(AwardConfig awardConfig, string[] activityAwards)
        {
            // The list is built as first-pass rewards (only while the stage is not yet passed),
            // then regular rewards, then activity items.
            List<AwardData> _awardDataList = new List<AwardData>();

            //判断是否通关
            bool _isFirstPass = !LevelModel.Instance.OnHasPassed(mCurrentLevelItemData.config.id);
            if (_isFirstPass)
                _awardDataList = awardConfig.ParseAwardDataList(true);
            _awardDataList.AddRange(awardConfig.ParseAwardDataList(false));
            // The drop activity's rewards for this stage follow the stage's own.
            if (activityAwards != null)
            {
                for (int i = 0; i < activityAwards.Length; i++)
                {
                    // Each activity reward becomes a single item (num 1) whose sid is parsed from
                    // the string.
                    _awardDataList.Add(new AwardData() { sid = StringUtils.Str2Long(activityAwards[i]), num = 1 });
                }
            }

            // Gives the scroll list the item count and a fill callback per visible slot; the
            // callback captures this call's list, and isFirst marks first-pass items.
            awardScrollList.StartUpdataDragInfo(_awardDataList.Count, (_transform, index) =>
            {
                AwardData _awardData = _awardDataList[index];
                ItemPref itempref = _transform.GetComponent<ItemPref>();
                itempref.SetData(_awardData);
                itempref.ShowFirstPass(_awardData.isFirst);
            });
        }

        void InitBaseInfo()
        {
            mIcon.LoadImage(mCurrentLevelItemData.config.icon, img =>
            {
                // Unity's object check skips the resize when the window was destroyed before the
                // icon finished loading.
                if (this)
                {
                    img.SetNativeSize();
                }

            });
            // Title reads as "order. name", for example "3. " followed by the stage name.
            mLevelTitle.text = mCurrentLevelItemData.config.order + ". " + mCurrentLevelItemData.config.name;
            mDescription.text = mCurrentLevelItemData.config.desc;
            mRecommendFightPower.text = mCurrentLevelItemData.config.recommondFighting;
            RefreshPveText();

          
            int maxTimes = LevelModel.Instance.CurrentLevelItemData.config.maxTimes;
            // Remaining attempts = max - used; max 3 and used 1 shows a white 2 as "2/3", and used
            // 3 shows a red 0. A count above the max gives a negative value, also red.
            int lastTimes = maxTimes - mCurrentLevelItemData.AllFightTimes;
          
            mFightNum.text = ColorTools.HandlerTextAddColor(lastTimes>0?(Color32)Color.white:ColorTools.Color_NewRed, lastTimes.ToString()) + "/" + maxTimes;

            // Compares the recommended power, parsed from its config string, with formation 0.
            text_otherStrength.text = PlayerModel.Inst.GetStrengthCompare(StringUtils.Str2Int(mCurrentLevelItemData.config.recommondFighting),FormationManager.Instance.FormationDic[0]);
        }

        /// <summary>
        /// args[0] must be a ResType; only stamina changes redraw the cost text.
        /// </summary>
        void PveUpdate(params object[] args)
        {
            var _resType = (ResType)args[0];
            if (_resType == ResType.Res_Pve)
            {
                RefreshPveText();
            }
        }

        /// <summary>
        /// Shows "cost/current"; with strength 6 and 4 points, the 4 is colored red.
        /// </summary>
        void RefreshPveText()
        {
            if (PlayerModel.Inst.PvePoint >= mCurrentLevelItemData.config.strength)
            {
                mPveCostNum.text = mCurrentLevelItemData.config.strength.ToString() + "/" + PlayerModel.Inst.PvePoint;
            }
            else
            {
                mPveCostNum.text = mCurrentLevelItemData.config.strength.ToString() + "/" + ColorTools.HandlerTextAddColor(Color.red, PlayerModel.Inst.PvePoint.ToString());
            }
        }

        #region  响应
        /// <summary>
        /// 战斗响应
        /// </summary>
        void FightBtn()
        {
            // Player level gate comes first, then the stamina check, so a low-level player sees
            // only the level message.
            if (PlayerModel.Inst.Lv < mCurrentLevelItemData.config.openLevel)
            {
                
                PopViewManager.Instance.ShowFloatView(Lang.get("LevelView_6", mCurrentLevelItemData.config.openLevel));
                return;
            }

            //判断PVE是否已满，无法对战
            if (PlayerModel.Inst.PvePoint < LevelModel.Instance.CurrentLevelItemData.config.strength)
            {
                // Not enough stamina is handed to the shared resource-shortage handler and the
                // fight stops here.
                CommonModel.Inst.ResNotEought(ResType.Res_Pve, Lang.get("LevelDetailWindow_15"));
                return;
            }

            // When a story guide for the formation step runs, opening the formation view is left
            // to the guide's completion callback; otherwise it opens directly.
            var isGuiding = StoryNodeManager.Instance.CheckAndExecute(PlotType.FormationType, null, () =>
            {

                OpenLevelFormationView();
            },LevelModel.Instance.CurrentChapter.id, LevelModel.Instance.CurrentLevelItemData.config.id);
            if (!isGuiding)
            {
                OpenLevelFormationView();
            }

        }


        /// <summary>
        /// The formation view gets the enemy list, the confirm callback and the skybox, in that
        /// order. The callback goes on only if formation 0 passes CanGoOutToLevel(true).
        /// </summary>
        void OpenLevelFormationView()
        {
            CallBack callback = () =>
            {
                if (FormationManager.Instance.FormationDic[0].CanGoOutToLevel(true))
                {

                    // isFirst flips on the first warning, so the under-filled-formation confirm
                    // appears once per window instance; later fights go straight to battle.
                    if (isFirst && FormationManager.Instance.FormationDic[0].GetRoleList().Count < FormationData.maxInFormationCount)
                    {
                        isFirst = false;
                        PopViewManager.Instance.ShowConfirmView(Lang.get("FormationData_4"), "", "", (objs) =>
                          {
                              GotoBattle();
                          });
                    }
                    else
                    {
                        GotoBattle();
                    }
                }

            };   
            // Static field set before opening so the formation window can read the stage's skybox.
            FormationWindow.showFormationViewSkyPath = mCurrentLevelItemData.config.showSkyBox;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.LevelFormationView, ELoadType.Default, new object[] { mCurrentLevelItemData.CurLevelEnemyDataList, callback, mCurrentLevelItemData.config.showSkyBox });
        }

        /// <summary>
        /// 跳转战斗界面
        /// </summary>
        void GotoBattle()
        {
            // On the fight reply a loading screen is shown. Inside it the battle data is stored in
            // SGGame before the battle page opens, then config.costPve is deducted locally and the
            // stage is recorded under the current difficulty.
            GameNetBase.getNet<FightNet>()
                      .PveFight(0, (int)LevelModel.Instance.CurrentLevelItemData.config.id, (array) =>
                      {
                          StageManager _stageManager = AppMain.Instance.GetManager<StageManager>();
                          _stageManager.currentStage.ShowLoading(() =>
                          {
                              SGGame.isBattleReport = false;
                              SGGame.battleDataErlArray = array;

                              //资源加载回调
                              ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage.ToString(),
                                  false, null, ELoadType.Default);
                              PlayerModel.Inst.UseCoinResource(ResType.Res_Pve, LevelModel.Instance.CurrentLevelItemData.config.costPve);
                              LevelModel.Instance.SetRecordLevelItemData(LevelModel.Instance.CurrentDiffcultyType, LevelModel.Instance.CurrentLevelItemData);
                          }, ELoadType.Default, 0, eSceneType.PVE);
                      });

         
        }

        /// <summary>
        /// 重置响应
        /// </summary>
        void ResetBtn()
        {
            // A missing or empty price table blocks resetting with a floating message.
            if (LevelModel.Instance.CurrentLevelItemData.config.cost != null)
            {
                var length = LevelModel.Instance.CurrentLevelItemData.config.cost.Length;
                if (length.Equals(0))
                {
                    
                    PopViewManager.Instance.ShowFloatView(Lang.get("LevelDetailWindow_1"));
                    return;
                }              
            }
            else
            {
                
                PopViewManager.Instance.ShowFloatView(Lang.get("LevelDetailWindow_1"));
                return;
            }

            var _vipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>(PlayerModel.Inst.VipLv);

            // Remaining resets = VIP allowance - resets used, clamped to 0..allowance; allowance 2
            // with 1 used leaves 1, and the price comes from cost[1] (clamped to the last price).
            var _resetTimes = Mathf.Clamp(LevelModel.Instance.CurrentLevelItemData.resetTimes, 0, LevelModel.Instance.CurrentLevelItemData.config.cost.Length - 1);
            var _LastTimes = Mathf.Clamp(_vipConfig.levelReset - LevelModel.Instance.CurrentLevelItemData.resetTimes, 0, _vipConfig.levelReset);
            var _cost = LevelModel.Instance.CurrentLevelItemData.config.cost[_resetTimes];

            if (_LastTimes > 0)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Tips_LevelReset", _LastTimes, _vipConfig.levelReset), "", "", "", (objs) =>
                {
                    // On confirm the premium currency is checked; after the server reset, fights
                    // go to zero, the reset count rises, the window redraws and the price is
                    // deducted locally.
                    if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, _cost))
                    {
                        GameNetBase.getNet<LevelNet>().ResetNum((int)LevelModel.Instance.CurrentLevelItemData.config.id, () =>
                         {
                             mCurrentLevelItemData.AllFightTimes = 0;
                             LevelModel.Instance.CurrentLevelItemData.resetTimes += 1;
                             RefreshAll();
                             PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, _cost);
                         });
                    }
                }, null, ResType.Res_Rmb, _cost);
            }
            else if (_LastTimes == 0)
            {
                // No resets left: search for the first VIP config above the current level with a
                // higher allowance. If the level equals count - 1, or no higher allowance is
                // found, the found config's allowance equals the current one.
                var _lastVip = ConfigManager.Instance.GetConfigCount<VipConfig>();
                var _curVipLv = PlayerModel.Inst.VipLv;
                var _curVipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>(_curVipLv);
                VipConfig _nextvipConfig = null;
                if (_curVipLv.Equals(_lastVip - 1))
                {
                    _nextvipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>(_curVipLv);
                }
                else
                {
                    // Example: VIP 2 allows 1, VIP 3 allows 1 and VIP 4 allows 2; the scan checks
                    // 2, 3 and stops at 4.
                    for (int i = _curVipLv; i < _lastVip; i++)
                    {
                        _nextvipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>(i);
                        if (_nextvipConfig.levelReset > _curVipConfig.levelReset)
                        {
                            break;
                        }
                    }
                }
                _curVipLv = _curVipLv > _lastVip - 1 ? _lastVip - 1 : _curVipLv;
               
                var _msg = string.Empty;
                // Equal allowance means no VIP level gives more resets, so only a floating message
                // is shown.
                if (_nextvipConfig.levelReset == _curVipConfig.levelReset)
                {
                    // A chapter style of "PT" prefixes the normal label, any other style the elite
                    // label, before the stage name.
                    _msg = Lang.get("LevelDetailWindow_3", ((LevelModel.Instance.CurrentChapter.style == "PT" ? Lang.get("Common_Normal") : Lang.get("Common_Elete")) + LevelModel.Instance.CurrentLevelItemData.config.name));
                    PopViewManager.Instance.ShowFloatView(_msg);
                    return;
                }

                // Names the VIP level to reach and its allowance; confirming opens the recharge
                // guide.
                _msg = Lang.get("LevelDetailWindow_2", (LevelModel.Instance.CurrentChapter.style == "PT" ? Lang.get("Common_Normal") : Lang.get("Common_Elete")) + LevelModel.Instance.CurrentLevelItemData.config.name, _nextvipConfig.id, _nextvipConfig.levelReset); ;
                PopViewManager.Instance.ShowConfirmView(_msg, Lang.get("Common_Title"), null, (ok) =>
                {

                    FunctionGuide.Instance.GuideRecharge(false);

                });

            }

        }

        /// <summary>
        /// 扫荡
        /// </summary>
        void DirectSweepBtn()
        {
            // Sweep needs CanSweep, and it is blocked again when the attempts are used up.
            if (LevelModel.Instance.CurrentLevelItemData.CanSweep)
            {
                if (mCurrentLevelItemData.AllFightTimes >= mCurrentLevelItemData.config.maxTimes)
                {

                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_LevelTimeRunOut"));
                    // Redraw so the buttons switch to reset mode.
                    RefreshAll();
                    return;
                }

                CallBack sweepCallBack = () =>
                {
                    RefreshAll();
                };
                // The sweep window gets a callback that redraws this window once it is done.
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.LevelSweepWindow, ELoadType.Default, new object[] { sweepCallBack });
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_Sweep"));
            }
        }
        #endregion
    }
}
