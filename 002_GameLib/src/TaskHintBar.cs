/*
 * Shows a single task hint bar on the main screen. RefreshState picks one task from
 * TaskSystemModel, shows its description, and rewires the go-to button either to jump to the task
 * or to claim its reward. The bar hides itself when no unclaimed task remains. A pointing effect
 * is added for low-level players who have finished the novice stage. Its visibility is coordinated
 * with guide start and end events, and with a timed level-award box effect, through the
 * isShowingAwardBoxEffect flag. Handlers registered in OnAwake are removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using HonorFore.App;
using UnityEngine.UI;
using HonorFore.View;
using HonorFore.Asset;
using HonorCore.Net.Erl;
using HonorCore.Net;
using DG.Tweening;
using HonorCore.Misc;
using HonorCore.Time;
using BattleSystem;

namespace GameLib
{
    public class TaskHintBar : MonoSwitch
    {
        private Text mDescription;
        private AorButton mGoToBtn;
        private bool mIsShow;//是否是显示的
        private RectTransform mRectTransform;
        private AorButton mTaskBtn;
        private GameObject mGetAwardIcon;
        private Transform mGetEffectRoot;
        private Transform mTran;
        /// <summary>
        /// Set by RefreshState when the shown task is finished but not yet claimed.
        /// </summary>
        bool IsNeedEffect = false;
        private Transform mFinishAndNoAwardEffect;//已完成未领取提示特效
        private GameObject m_ZhiShiEffect;//指示特效
        private GameObject mEffectObj;
        /// <summary>
        /// True while the claim effect is loading, so repeated refreshes do not start a second
        /// load.
        /// </summary>
        bool isLoadAsync = false;
        bool isShowingAwardBoxEffect = false; //等级奖励宝箱特效
        private int m_guideNum;
        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            // mIsShow starts from the object's active flag, so OnBarShow and OnBarHide toggle the
            // object only on a real change.
            mIsShow = gameObject.activeSelf;
            mDescription = mTran.Find("Description").GetComponent<Text>();
            mGoToBtn = mTran.Find("GotoBtn").GetComponent<AorButton>();
            mGetAwardIcon = mGoToBtn.transform.Find("GetAwardIcon").gameObject;
            mGetEffectRoot = mGetAwardIcon.transform.Find("effect");
            mRectTransform = mTran.GetComponent<RectTransform>();
            mTaskBtn = UIUtils.GetChild<AorButton>(mTran, "TaskBtn");

            Main.Inst.GlobalEvent.AddEvent(TaskChangeEvent.RefreshView, RefreshStateEvent);
            Main.Inst.GlobalEvent.AddEvent(eName.OnLvUpdate, SetGuide);
            Main.Inst.GlobalEvent.AddEvent(eName.GuideEnd, SetGuide);
            Main.Inst.GlobalEvent.AddEvent(eName.StartGuide, OnStartGuide);
            Main.Inst.GlobalEvent.AddEvent(eName.EndGuide, OnEndGuide);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.MainLeftTopView_JunpEffect, JunpLvAwardBoxEffect);
        }
        /// <summary>
        /// Draws the initial state and pointer once; later updates come from the events registered
        /// in OnAwake.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            RefreshState();
            SetGuide();
            UIUtils.JustAddOneButtonEvent(mTaskBtn, TaskBtnOnClick);
        }
        /// <summary>
        /// Shows the pointing effect only when teaching is on, the player is below level 10, and
        /// the novice stage has ended. For example, level 9 qualifies and level 10 removes the
        /// effect. The effect is created once, through a load callback.
        /// </summary>
        private void SetGuide(params object[] args)
        {
            if (Main.Inst.IsShowTeach && PlayerModel.Inst.Lv < 10 && TriggerGuideModel.Instance.IsNoviceEnd)
            {
                if (m_ZhiShiEffect == null)
                {
                    ResourceTool.CreatObj("Effect/uiEffect/UI_shouzhi_effect/ui_zhishi_effect", (GameObject obj) =>
                    {
                        if (obj == null)
                        {
                            return;
                        }
                        // A destroyed Unity object compares equal to null, so if the bar is
                        // destroyed during the load, the new effect is discarded instead of being
                        // parented.
                        if (this == null)
                        {
                            Destroy(obj);
                            return;
                        }
                        m_ZhiShiEffect = obj;
                        obj.transform.SetParent(transform, false);
                        (obj.transform as RectTransform).anchoredPosition = new Vector2(248, 7);
                    });
                }
            }
            else
            {
                if (m_ZhiShiEffect != null)
                {
                    Destroy(m_ZhiShiEffect);
                }
            }
        }
        private void TaskBtnOnClick()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TaskSystemWindow, ELoadType.Sync);
        }
        private void RefreshStateEvent(params object[] args)
        {
            RefreshState();
        }
        /// <summary>
        /// Drops claimed tasks, moves the task with the highest TaskSortID to the front, and shows
        /// one task. A finished-but-unclaimed second task is shown in place of an unfinished first
        /// one. With A (sort 3, unfinished) and B (sort 5, finished), B moves to the front and is
        /// shown. With A (sort 5, unfinished) and B (sort 2, finished), A stays first but B is
        /// shown.
        /// </summary>
        private void RefreshState()
        {
            var _OriginCollection = TaskSystemModel.Inst.GetSortSpecialTaskList();
            _OriginCollection = ClearFinishAndGetAwardTask(_OriginCollection);
            _OriginCollection = TaksItemMainLineSort(_OriginCollection);
            if (_OriginCollection.Count == 0)
            {
                OnBarHide();
                return;
            }
            TaskItemData showItemData = _OriginCollection[0];
            if (_OriginCollection[0].State == TaskState.UnFinish && _OriginCollection.Count >= 2 && _OriginCollection[1].State == TaskState.FinishButNotAward)
            {
                showItemData = _OriginCollection[1];
            }
            OnBarShow();
            mDescription.text = showItemData.BaseData.TaskDescription;
            // Listeners are cleared before a new one is added, so each refresh leaves exactly one
            // handler on the button.
            mGoToBtn.onClick.RemoveAllListeners();
            IsNeedEffect = showItemData.State == TaskState.FinishButNotAward;
            if (IsNeedEffect)
            {
                if (mFinishAndNoAwardEffect != null)
                {
                    mFinishAndNoAwardEffect.gameObject.SetActive(true);
                }
            }
            else
            {
                if (mFinishAndNoAwardEffect != null)
                {
                    mFinishAndNoAwardEffect.gameObject.SetActive(false);
                }
            }
            if (showItemData.State == TaskState.UnFinish)
            {
                mGoToBtn.onClick.AddListener(() =>
                {
                    showItemData.TaskGoTo();
                });
            }
            else
            {
                // For any state other than unfinished: non-main tasks open the task window on
                // their type, and main tasks claim the reward and refresh the bar when the server
                // replies.
                mGoToBtn.onClick.AddListener(() =>
                {
                    if (showItemData.TaskType != TaskType.MainTask)
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.TaskSystemWindow, ELoadType.Sync, showItemData.TaskType);
                        return;
                    }
                    var _TownSid = showItemData.TaskType == TaskType.City ? (showItemData as TownTaskData).TownSid : 0;
                    GameNetBase.getNet<TaskSystemNet>().OnGetReward((int)showItemData.SID, _TownSid, _ReturnAward =>
                    {
                        ErlArray err = _ReturnAward as ErlArray;
                        var _AwardData = PlayerModel.Inst.ParseAward(err, 2);
                        GetAwardManager.Instance.ShowGetAwardWindow(_AwardData);
                        RefreshState();
                    });
                });
            }
            // The claim icon follows the finished-but-unclaimed state; the effect under it is
            // loaded only when no effect exists and no load is pending.
            mGetAwardIcon.SetActive(showItemData.State == TaskState.FinishButNotAward);
            if (mGetAwardIcon.activeSelf)
            {
                if (mEffectObj == null && !isLoadAsync)
                {
                    isLoadAsync = true;
                    GameUtils.CreateContinueEffect("Effect/uiEffect/UI_renwulingqu_effect/ui_renwulingqu_effect", mGetEffectRoot,
                      (obj) =>
                      {
                          if (this == null || this.gameObject == null)
                          {
                              Destroy(obj);
                              return;
                          }
                          // If an effect already exists when the load finishes, the old one is
                          // destroyed so only one remains under the root.
                          if (mEffectObj != null)
                          {
                              Destroy(mEffectObj);
                          }

                          mEffectObj = obj;
                          isLoadAsync = false;
                      }, Def.eWindowType.TS_MainPage);
                }
            }
        }
        /// <summary>
        /// The loaded claim effect; null until the first load completes.
        /// </summary>
        public GameObject EffectObj
        {
            get
            {
                return mEffectObj;
            }
        }
        private void OnBarShow()
        {
            if (!mIsShow)
            {
                mIsShow = !mIsShow;
                gameObject.SetActive(true);
            }
        }
        private void OnBarHide()
        {
            if (mIsShow)
            {
                mIsShow = !mIsShow;
                gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Returns a new list without claimed tasks, keeping the original order.
        /// </summary>
        private List<TaskItemData> ClearFinishAndGetAwardTask(List<TaskItemData> _SourceData)
        {
            var _Collection = new List<TaskItemData>();
            for (int i = 0; i < _SourceData.Count; i++)
            {
                if (_SourceData[i].State != TaskState.FinishAndGetAward)
                {
                    _Collection.Add(_SourceData[i]);
                }
            }
            return _Collection;
        }
        /// <summary>
        /// Moves the task with the largest TaskSortID to the front and keeps the rest in their
        /// original order. When several tasks share the maximum, the earliest one is moved because
        /// the comparison is strict. An empty list is returned unchanged.
        /// </summary>
        private List<TaskItemData> TaksItemMainLineSort(List<TaskItemData> _SortTaskItemData)
        {
            if (_SortTaskItemData.Count == 0)
            {
                return _SortTaskItemData;
            }
            List<TaskItemData> _After = new List<TaskItemData>();
            TaskItemData _MaxTask = _SortTaskItemData[0];
            for (int i = 1; i < _SortTaskItemData.Count; i++)
            {
                if (_MaxTask.BaseData.TaskSortID < _SortTaskItemData[i].BaseData.TaskSortID)
                {
                    _MaxTask = _SortTaskItemData[i];
                }
            }
            _After.Add(_MaxTask);
            for (int i = 0; i < _SortTaskItemData.Count; i++)
            {
                if (_SortTaskItemData[i] != _MaxTask)
                {
                    _After.Add(_SortTaskItemData[i]);
                }
            }
            return _After;
        }
        private List<TaskItemData> TaksItemInTecComparer(List<TaskItemData> _SortTaskItemData)
        {
            List<TaskItemData> _After = new List<TaskItemData>();
            for (int i = 0; i < _SortTaskItemData.Count; i++)
            {
                if (_SortTaskItemData[i].BaseData.id == 70004)
                {
                    _After.Insert(0, _SortTaskItemData[i]);
                }
                else
                {
                    _After.Add(_SortTaskItemData[i]);
                }
            }
            return _After;
        }
        /// <summary>
        /// 等级奖励宝箱特效
        /// 参数：0 特效播放时间
        /// </summary> 
        private void JunpLvAwardBoxEffect(object[] args)
        {
            // args[0] must be a boxed float, because the cast below unboxes it directly.
            if (args == null) return;
            if (args.Length < 1) return; //参数没长度
            isShowingAwardBoxEffect = true;
            JunpLvAwardBox();   //关闭指示动画

            // The flag hides the pointer for args[0] seconds. When the timer fires, the flag
            // clears and the pointer returns unless a guide is running.
            TimerManager.AddTimer((float)args[0], () =>
            {
                isShowingAwardBoxEffect = false;
                JunpLvAwardBox();   //恢复指示动画
            }, true, false);

        }
        /// <summary>
        /// During a guide the pointer is hidden. The claim effect root is shown only when neither a
        /// guide nor the box effect is active.
        /// </summary>
        private void OnStartGuide(params object[] args)
        {
            if (m_ZhiShiEffect != null && TriggerGuideModel.Instance.IsInGuide && !isShowingAwardBoxEffect)
            {
                m_ZhiShiEffect.SetActive(false);
            }
            mGetEffectRoot.gameObject.SetActive(!TriggerGuideModel.Instance.IsInGuide && !isShowingAwardBoxEffect);

        }
        /// <summary>
        /// If the pointer exists, its visibility is recomputed; otherwise SetGuide gets a chance to
        /// create it now that the guide has ended.
        /// </summary>
        private void OnEndGuide(params object[] args)
        {
            if (m_ZhiShiEffect != null)
            {
                m_ZhiShiEffect.SetActive(!TriggerGuideModel.Instance.IsInGuide && !isShowingAwardBoxEffect);
            }
            else
            {
                SetGuide();
            }
            mGetEffectRoot.gameObject.SetActive(!TriggerGuideModel.Instance.IsInGuide && !isShowingAwardBoxEffect);
        }

        /// <summary>
        /// Applies the shared visibility rule: the pointer is visible only when no guide is running
        /// and no level-award box effect is playing.
        /// </summary>
        private void JunpLvAwardBox()
        {
            if (m_ZhiShiEffect != null)
            {
                m_ZhiShiEffect.SetActive(!TriggerGuideModel.Instance.IsInGuide && !isShowingAwardBoxEffect);
            }
        }

        /// <summary>
        /// Removes all six handlers registered in OnAwake.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.MainLeftTopView_JunpEffect, JunpLvAwardBoxEffect);
            Main.Inst.GlobalEvent.RemoveEvent(TaskChangeEvent.RefreshView, RefreshStateEvent);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnLvUpdate, SetGuide);
            Main.Inst.GlobalEvent.RemoveEvent(eName.GuideEnd, SetGuide);
            Main.Inst.GlobalEvent.RemoveEvent(eName.StartGuide, OnStartGuide);
            Main.Inst.GlobalEvent.RemoveEvent(eName.EndGuide, OnEndGuide);
        }
    }
}
