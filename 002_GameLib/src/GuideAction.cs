/*
 * Defines the base guide step, built from a GuideActionConfig, and a factory that maps the
 * config's Action name to a subclass. A step first runs its nested condition steps and then shows
 * the guide mask. Subclasses set IsCanNext when the player finishes the step, and the first true
 * value reports progress once, through BI analytics and the guide or trigger-guide network calls.
 * Only steps made with the three-argument Creat carry a GuideSteps owner, so only they send BI
 * steps and can pause or advance that sequence. Nested conditions are built without one.
 */
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore;
using HonorFore.App;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    //----------------------指引动作管理类---------------------
    public class GuideAction
    {
        protected GuideActionConfig m_Config;// 动作配置

        // 指引索引
        // 在指引队列中的索引
        protected int m_Index;
        /// <summary>
        /// Owning step sequence; null unless set by the three-argument Creat, in which case
        /// SetWait, SetIndex and both BI reports do nothing.
        /// </summary>
        protected GuideSteps m_Steps;
        /// <summary>
        /// Nested condition steps built in Init; null when the config lists no ConditionId, and
        /// possibly empty when none of the listed ids is a "condition" config.
        /// </summary>
        protected List<GuideConditionAction> conditions;
        /// <summary>
        /// Assigned by Creat only after the constructor returns, so it still holds the enum default
        /// while the constructor and Init run.
        /// </summary>
        protected GudieTypeEnum m_GuideType;
       
        public GudieTypeEnum GuideType
        {
            get { return m_GuideType; }
        }
        public int Index
        {
            get { return m_Index; }
        }

        public GuideActionConfig Config
        {
            get { return this.m_Config; }
        }

        // 是否可以执行下一步
        protected bool m_IsCanNext;
        public bool IsCanNext
        {
            get { return m_IsCanNext; }
            // Progress is reported only on a true value and only while m_IsNote is unset; nothing
            // clears m_IsNote, so SetStep runs at most once per instance even across ResetTag.
            protected set
            {
                m_IsCanNext = value;
                if (m_IsCanNext && !m_IsNote)
                {
                    SetStep();
                }
            }
        }

        /// <summary>
        /// 设置指引进度
        /// </summary>
        protected void SetStep()
        {
            // Set before the calls below, so any true assignment made later, including one made
            // during those calls, skips the report.
            m_IsNote = true;
            if (m_Steps != null)
            {
                // The completion BI value is one below the entry value from SetEnterBIStep; for id
                // 7, entry sends -3007 and completion sends -3008.
                SDKHandler.inst.SendBIStep((int)(-3000L - (Config.id + 1)));
            }

            // A NoteId of zero or less reports nothing. Values from 1 to 4999 are main guide
            // steps, and 5000 or more are trigger-guide steps.
            if (Config.NoteId > 0)
            {
                if (Config.NoteId < 5000)
                {
                    // NoteId 4999 also marks the login as done, requests the continuous-day data
                    // once, and raises GuideEnd before the step is saved.
                    if (Config.NoteId == 4999)
                    {
                        if (SpecialWindowModel.Inst.IsLoginInGame == false)
                        {
                            SpecialWindowModel.Inst.IsLoginInGame = true;
                            if (PlayerModel.Inst.isGetContinuouDay == false)
                            {
                                GameNetBase.getNet<UserInfoNet>().GetContinuouDay(delegate ()
                                {
                                    PlayerModel.Inst.isGetContinuouDay = true;
                                });
                            }
                        }
                        AppMain.Instance.GlobalEvent.DispatchEvent(eName.GuideEnd);
                    }
                    PlayerModel.Inst.guideStep = Config.NoteId;
                    UnityEngine.Debug.LogWarning("SetStep==="+ PlayerModel.Inst.guideStep);
                    // Stores the step locally first, then sends the stored value to the server.
                    GameNetBase.getNet<GuideNet>().SetStep(PlayerModel.Inst.guideStep);
                }
                else
                {
                    //发送服务器新手指引步骤
                    GameNetBase.getNet<GuideNet>().SetTriggerGuideStep(Config.NoteId);
                    // Sends the trigger-guide step to the server and also records it in
                    // TriggerGuideModel.
                    TriggerGuideModel.Instance.SetTriggerGuideSteps(Config.NoteId);
                }
            }
        }

        /// <summary>
        /// m_IsNote guards SetStep and m_IsStartBIStep guards SetEnterBIStep, so each report is
        /// sent once per instance.
        /// </summary>
        bool m_IsNote;
        bool m_IsStartBIStep;
        protected void SetEnterBIStep()
        {
            // Sends -3000 minus the config id, computed as a long and then cast to int, the first
            // time the mask is shown for a step that has an owner.
            if (m_IsStartBIStep == false && m_Steps != null)
            {
                SDKHandler.inst.SendBIStep((int)(-3000L - Config.id));
                m_IsStartBIStep = true;
            }
        }
        /// <summary>
        /// 初始化新的指令
        /// </summary>
        /// <param name="config"></param>
        /// <param name="index"></param>
        protected GuideAction(GuideActionConfig config, int index = 0)
        {
            m_Config = config;
            m_Index = index;

            Init();
        }

        void Init()
        {
            // Only ids whose config exists and whose Action is "condition" are kept; other ids are
            // skipped silently.
            if (m_Config.ConditionId != null && m_Config.ConditionId.Length > 0)
            {
                conditions = new List<GuideConditionAction>();
                for (int i = 0; i < m_Config.ConditionId.Length; i++)
                {
                    GuideActionConfig conditionConfig = ConfigManager.Instance.GetConfigFromDic<GuideActionConfig>(m_Config.ConditionId[i]);
                    if (conditionConfig != null && conditionConfig.Action == "condition")
                    {
                        conditions.Add(GuideAction.Creat(m_Config.ConditionId[i]) as GuideConditionAction);
                    }
                }
            }
        }

        /// <summary>
        /// 设置指引可否进 为初始化状态
        /// </summary>
        public void ResetTag()
        {
            // Assigning false never triggers SetStep. Nested conditions are reset too, so the
            // whole tree is evaluated again from a clean state.
            IsCanNext = false;
            if (conditions != null && conditions.Count > 0)
            {
                for (int i = 0; i < conditions.Count; i++)
                {
                    conditions[i].ResetTag();
                }
            }
        }

        /// <summary>
        /// 检测条件是否可以完成
        /// </summary>
        /// <returns></returns>
        public virtual bool Condition()
        {
            // A step with no usable nested conditions always passes.
            if (conditions == null || conditions.Count < 1) return true;

            for (int i = 0; i < conditions.Count; i++)
            {
                // Each nested condition shows its mask and re-evaluates before its flag is read.
                // The loop stops at the first one that is not satisfied, so later conditions are
                // not run on that call.
                conditions[i].Execute();
                if (!conditions[i].IsCanNext)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 执行指引
        /// </summary>
        public virtual bool Execute()
        {
            // The base step only gates on its conditions and shows the mask; setting IsCanNext is
            // left to subclasses.
            if (!Condition()) return false;

            SetMask();
            return true;
        }

        public void SetWait(bool isWait)
        {
            if (m_Steps != null)
            {
                m_Steps.SetIsWait(isWait);
            }
        }

        public void SetIndex()
        {
            if (m_Steps != null)
            {
                // Moves the owner to the next position; for a step at index 2 this passes 3.
                m_Steps.SetIndex(m_Index + 1);
            }
        }

        public void SetMask()
        {
            SetEnterBIStep();

            if (TriggerGuideWindow.Instance != null)
            {
                // The second mask argument is true when the config asks for transparency or when
                // the step is not a map-point click, UI-button click or skill teaching. For
                // example, a talk step always passes true, while a non-transparent clickUIButton
                // passes false.
                bool flag = Config.IsTransparent || (GuideType != GudieTypeEnum.clickMapPoint && GuideType != GudieTypeEnum.clickUIButton && GuideType != GudieTypeEnum.skillTeaching);
                TriggerGuideWindow.Instance.SetMask(m_Config.IsForce, flag);
            }
        }

        public void CancelMask()
        {
            if (TriggerGuideWindow.Instance != null)
            {
                // Drops the forced mask and passes the same second argument that SetMask uses for
                // a transparent mask.
                TriggerGuideWindow.Instance.SetMask(false, true);
            }
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// 创建指引动作  根据sid
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public static GuideAction Creat(long sid)
        {
            GuideActionConfig config = ConfigManager.Instance.GetConfigFromDic<GuideActionConfig>(sid);
            GuideAction guideAction = null;
            // Enum.Parse throws when Action is not a GudieTypeEnum name, so every config read here
            // needs a valid Action.
            GudieTypeEnum type = (GudieTypeEnum)Enum.Parse(typeof(GudieTypeEnum), config.Action);
            switch (type)
            {
                case GudieTypeEnum.condition:
                    guideAction = new GuideConditionAction(config, 0);
                    break;
                case GudieTypeEnum.clickUIButton:
                case GudieTypeEnum.clickMapPoint:
                case GudieTypeEnum.clickBuilding:
                    guideAction = new GuideClickAction(config, 0);
                    break;
                case GudieTypeEnum.talk:
                    guideAction = new GuideTalkAction(config, 0);
                    break;
                case GudieTypeEnum.move:
                    guideAction = new GuideMoveAction(config, 0);
                    break;
                case GudieTypeEnum.waitTime:
                    guideAction = new GuideWaitTimeAction(config, 0);
                    break;
                case GudieTypeEnum.showGuideMap:
                    guideAction = new GuideShowGuideMapAction(config, 0);
                    break;
                case GudieTypeEnum.showGuideBattle:
                    guideAction = new GuideShowGuideBattleAction(config, 0);
                    break;
                case GudieTypeEnum.showCreateRole:
                    guideAction = new GuideCreateRoleAction(config, 0);
                    break;
                case GudieTypeEnum.hideViewTrans:
                    guideAction = new GudieViewTransAction(config, 0);
                    break;
                case GudieTypeEnum.ShowRole:
                    guideAction = new GuideShowRoleAction(config, 0);
                    break;
                case GudieTypeEnum.aside:
                    guideAction = new GuideAsideAction(config, 0);
                    break;
                case GudieTypeEnum.playOrPauseBattle:
                    guideAction = new GudiePlayOrPauseBattle(config, 0);
                    break;
                case GudieTypeEnum.skillTeaching:
                    guideAction = new GuideskillTeaching(config, 0);
                    break;
                case GudieTypeEnum.MapFlyAction:
                    guideAction = new GuideMapFlyAction(config, 0);
                    break;
                case GudieTypeEnum.silderValue:
                    guideAction = new GuideSliderValueAction(config, 0);
                    break;
                case GudieTypeEnum.VipValueTipAction:
                    guideAction = new GuideVipValueTipAction(config, 0);
                    break;
                case GudieTypeEnum.CityFightingAction:
                    guideAction = new GuideCityFightingAction(config, 0);
                    break;
                case GudieTypeEnum.UseHeroAction:
                    guideAction = new GuideUseHeroAction(config, 0);
                    break;
                case GudieTypeEnum.MonsterAction:
                    guideAction = new GuideMonsterAction(config, 0);
                    break;
                case GudieTypeEnum.ShowCityAnimation:
                    guideAction = new GuideShowCityAnimationAction(config, 0);
                    break;
                case GudieTypeEnum.WaitMarchAction:
                    guideAction = new GuideWaitMarchAction(config, 0);
                    break;
                case GudieTypeEnum.SetMonsterAction:
                    guideAction = new GuideSetMonster(config, 0);
                    break;
                default:
                    // Enum values with no subclass case fall back to a plain GuideAction, which
                    // shows the mask but never sets IsCanNext itself, and an error is logged.
                    guideAction = new GuideAction(config, 0);
                    Debug.LogError("GuideAction###没有类型为" + config.Action + "的指引!!!");
                    break;
            }
            // Every constructor above gets index 0; the type, and in the overload the index and
            // owner, are filled in only after construction.
            guideAction.m_GuideType = type;
            return guideAction;
        }

        /// <summary>
        /// 创建指引动作  根据sid   index
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static GuideAction Creat(long sid, int index, GuideSteps step)
        {
            // Index and owner are assigned after construction, so constructors and Init never see
            // them.
            GuideAction action = Creat(sid);
            action.m_Index = index;
            action.m_Steps = step;
            return action;
        }
    }
}
