/*
 * Starts a battle story node once, when a configured battle condition is met. InitTrigger builds
 * one trigger per config row, and each constructor subscribes at most one handler, chosen by
 * TriggerType, on the global event hub or the battle scene. When the handler's condition holds,
 * the story runs through StoryNodeManager with a start callback that pauses the battle and hides
 * its visuals. An end callback restores them, runs any continuation the event handed in, and calls
 * Clear to remove the handler the constructor added.
 */
using GameLib;
using UnityEngine;
using System.Collections.Generic;
using BattleSystem;
using App=HonorFore.App;
using DG.Tweening;

namespace Game
{
    public class BattleStoryTrigger
    {
        /// <summary>
        /// 战斗剧情触发类型
        /// </summary>
        public enum TriggerType
        {
            SurplusTime = 1,         //战斗开场时间
            MyPhalanxCount,          //我方第几个死亡
            EnmeyPhalanxCount,       //敌方第几个死亡
            FirstOver,               //第一场结束
            SecondStart,             //第二场开始
            Stars,                   //第几个star 
            LoongSkillOk,
            BattleEnd,               //战斗结束后 星级结束后
            BattleStar,              //战斗开场后 触发指定剧情
            BattleWin,               //战斗获胜后 战斗结束后
            BattleLose,              //战斗失败后 战斗结束后      
        }
        public TriggerType mType;
        //内部字段
        private BattleManager mBmanager;
        /// <summary>
        /// Id of the story node, passed as text to StoryNodeManager.
        /// </summary>
        private long storyNodeId;
        /// <summary>
        /// Threshold from config column 4, 0 when absent; compared with a death count, star number,
        /// skill value or remaining time depending on mType.
        /// </summary>
        private float data;
        /// <summary>
        /// Running count of matching phalanx deaths for the two death-count types.
        /// </summary>
        private float nowData;
        /// <summary>
        /// 是否已经触发过剧情，剧情已经释放或者正在释放
        /// </summary>
        public bool isClear;

        //剧情开始前Loong的显示状态，剧情结束后恢复
        private bool loongActive = false;

        /// <summary>
        /// Continuation handed in by the BattleStar, BattleWin and BattleLose events, invoked after
        /// the story ends.
        /// </summary>
        private System.Action overAction;

        /// <summary>
        /// 是否触发过，和isClear不一样，提供个对自身销毁的标志，需要第一时间知道此状态
        /// </summary>
        private bool hadTrigger=false;


        //外部接口
        /// <summary>
        /// 解析数据
        /// </summary>
        public static List<BattleStoryTrigger> InitTrigger(string[][] datas, BattleManager manager)
        {
            // Rows need at least four columns: column 0 is the story id, column 1 the numeric
            // TriggerType and column 4 the optional threshold; columns 2 and 3 are not read here.
            // Shorter rows are logged and skipped, and non-numeric values make Parse throw.
            List<BattleStoryTrigger> triggers = new List<BattleStoryTrigger>();
            for (int i = 0; i < datas.Length; i++)
            {
                string[] data = datas[i];
                if (data.Length >= 4)
                {
                    long storyId = long.Parse(data[0]);
                    int type = int.Parse(data[1]);
                    object args = null;
                    if (data.Length>4)
                    {
                        args = data[4];
                    }
                    triggers.Add(new BattleStoryTrigger((TriggerType)type, manager, storyId, args));
                }
                else
                {
                    Debug.LogError(data[0] + " StoryNodeConfig 战斗剧情触发条件配置错误");
                }
            }
            return triggers;
        }

        public void Clear()
        {
            // Must remove the same handler the constructor registered for mType, so the two
            // switches have to stay in step; FirstOver repeats the DefenserChiefs test, which must
            // give the same answer as at construction. isClear is set even for types with no
            // handler.
            switch (mType)
            {
                case TriggerType.SurplusTime:             //战斗开场时间
                    App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.BattleSurplusTime, OnSurplusTime);
                    break;
                case TriggerType.MyPhalanxCount:          //我方第几个死亡
                    nowData = 0;
                    App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.PhalanxDeath, OnMyPhalanxDeath);
                    break;
                case TriggerType.EnmeyPhalanxCount:       //敌方第几个死亡
                    nowData = 0;
                    App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.PhalanxDeath, OnEnmeyPhalanxDeath);
                    break;
                case TriggerType.FirstOver:               //第一场结束
                    if (mBmanager.Battle.DefenserChiefs.Count > 1)
                    {
                        mBmanager.Battle.Scene.RemoveEvent(EBattleEvent.BattleRoundEnd, OnFirstOver);
                    }
                    else
                    {
                        mBmanager.Battle.Scene.RemoveEvent(EBattleEvent.BattleEnd, Directtrigger);
                    }
                    break;
                case TriggerType.SecondStart:             //第二场开始
                    mBmanager.Battle.Scene.RemoveEvent(EBattleEvent.BattleRoundStart, OnBattleFight);
                    break;
                case TriggerType.Stars:                   //第几个star
                    App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.StarsTrigger, OnStars);
                    break;
                case TriggerType.LoongSkillOk:
                    App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.LoongSkillOk, OnLoongSkillOk);
                    break;
                case TriggerType.BattleEnd:              //战斗结束后 星级结束后
                    App.AppMain.Instance.GlobalEvent.RemoveEvent(EBattleEvent.BattleEnd, Directtrigger);
                    break;
                case TriggerType.BattleStar:             //战斗开始时 TriggerByCall
                    App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.WhenBattleStar, TriggerByCall1);
                    break;
                case TriggerType.BattleWin:              //战斗胜利后 TriggerByCall
                    App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.BattleWin, TriggerByCall2);
                    break;
                case TriggerType.BattleLose:             //战斗失败后 TriggerByCall
                    App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.BattleLose, TriggerByCall3);
                    break;

                default:
                    break;
            }
            isClear = true;
        }

        public BattleStoryTrigger(TriggerType type, BattleManager battle, long storyId, object args=null)
        {
            // Subscribing happens here, so a trigger is live as soon as it is built; args must be
            // a string that float.Parse accepts.
            mBmanager = battle;
            mType = type;
            storyNodeId = storyId;
            data = args != null ? float.Parse((string)args) : 0f;
            switch (mType)
            {
                case TriggerType.SurplusTime:             //战斗开场时间
                    App.AppMain.Instance.GlobalEvent.AddEvent(eName.BattleSurplusTime, OnSurplusTime);
                    break;
                case TriggerType.MyPhalanxCount:          //我方第几个死亡
                    nowData = 0;
                    App.AppMain.Instance.GlobalEvent.AddEvent(eName.PhalanxDeath, OnMyPhalanxDeath);
                    break;
                case TriggerType.EnmeyPhalanxCount:       //敌方第几个死亡
                    nowData = 0;
                    App.AppMain.Instance.GlobalEvent.AddEvent(eName.PhalanxDeath, OnEnmeyPhalanxDeath);
                    break;
                case TriggerType.FirstOver:               //第一场结束
                    // With more than one defender group the end of round 0 is awaited; with a
                    // single group the battle's end triggers directly.
                    if (mBmanager.Battle.DefenserChiefs.Count > 1)
                    {
                        mBmanager.Battle.Scene.AddEvent(EBattleEvent.BattleRoundEnd, OnFirstOver);
                    }
                    else
                    {
                        mBmanager.Battle.Scene.AddEvent(EBattleEvent.BattleEnd, Directtrigger);
                    }
                    break;
                case TriggerType.SecondStart:             //第二场开始
                    mBmanager.Battle.Scene.AddEvent(EBattleEvent.BattleRoundStart, OnBattleFight);
                    break;
                case TriggerType.Stars:                   //第几个star
                    App.AppMain.Instance.GlobalEvent.AddEvent(eName.StarsTrigger, OnStars);
                    break;
                case TriggerType.LoongSkillOk:
                    App.AppMain.Instance.GlobalEvent.AddEvent(eName.LoongSkillOk, OnLoongSkillOk);
                    break;
                case TriggerType.BattleEnd:              //战斗结束后 星级结束后
                    App.AppMain.Instance.GlobalEvent.AddEvent(EBattleEvent.BattleEnd, Directtrigger);
                    break;
                case TriggerType.BattleStar:             //战斗开始时 
                    App.AppMain.Instance.GlobalEvent.AddEvent(eName.WhenBattleStar, TriggerByCall1);         
                    break;
                case TriggerType.BattleWin:              //战斗胜利后 
                    App.AppMain.Instance.GlobalEvent.AddEvent(eName.BattleWin, TriggerByCall2);
                    break;
                case TriggerType.BattleLose:               //战斗失败后 
                    App.AppMain.Instance.GlobalEvent.AddEvent(eName.BattleLose, TriggerByCall3);
                    break;

                default:
                    break;
            }
        }

        private void OnStoryStar()
        {
            // Pauses the battle, remembers whether the Loong object was visible before hiding it,
            // and hides the battle page UI.
            mBmanager.Pause = true;
            loongActive = mBmanager.Loong.activeSelf;
            mBmanager.Loong.SetActive(false);
            BattleController battleController = ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>();
            battleController.OnHideUI();
        }

        private void OnStoryEnd()
        {
            // BattleStar stories leave the battle paused on return; every other type resumes it.
            if (mType != TriggerType.BattleStar)
            {
                mBmanager.Pause = false;
            }
            if (loongActive)
            {
                mBmanager.Loong.SetActive(true);
            }
            BattleController battleController = ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>();
            battleController.OnAppearUI();
            // The event's continuation runs after the UI is restored; Clear then unsubscribes and
            // sets isClear.
            overAction?.Invoke();
            Clear();
        }

        private void OnTrigger(System.Action action=null)
        {
            overAction = action;
            // hadTrigger is set before the story starts, so repeated events during the story are
            // ignored while isClear is still false.
            hadTrigger = true;
            StoryNodeManager.Instance.ExecuteFightStory(storyNodeId.ToString(), OnStoryStar, OnStoryEnd);
        }

        private void OnMyPhalanxDeath(params object[] args)
        {
            if (isTiggered())
                return;
            // args[0] is the side of the dead phalanx: 0 counts here, 1 in the enemy handler. With
            // data 2 the second matching death raises nowData to 2 and triggers.
            if ((int)args[0] == 0)
            {
                nowData++;
                if ((int)nowData >= data)
                {
                    OnTrigger();
                }
            }
        }
        private void OnEnmeyPhalanxDeath(params object[] args)
        {
            if (isTiggered())
                return;
            if ((int)args[0] == 1)
            {
                nowData++;
                if ((int)nowData >= data)
                {
                    OnTrigger();
                }
            }
        }
        private void OnLoongSkillOk(params object[] args)
        {
            if (isTiggered())
                return;
            // The boxed argument must hold a long for this unboxing cast; a boxed int would throw
            // InvalidCastException.
            if ((long)args[0] == data)
            {
                OnTrigger();
            }
        }
        private void Directtrigger(params object[] args)
        {
            if (isTiggered())
                return;
            OnTrigger();
        }
        private void TriggerByCall1(params object[] args)
        {
            // args[0] is the event's continuation; if the story already ran it is invoked at once
            // so the caller is not left waiting.
            if (isTiggered((System.Action)args[0]))
                return;
            // With an empty player Uid the BattleStar story takes the guide path instead of
            // OnTrigger.
            if (mType==TriggerType.BattleStar&&string.IsNullOrEmpty(PlayerModel.Inst.Uid))
            {
                OnTriggerForGuide((System.Action)args[0]);
                return;
            }
            OnTrigger((System.Action)args[0]);
        }

        private void OnTriggerForGuide(System.Action action = null)
        {
            // Hides the battle camera for the story and ends through OnStoryEndForGuide instead of
            // OnStoryEnd.
            mBmanager.battleCamera.gameObject.SetActive(false);
            overAction = action;
            StoryNodeManager.Instance.ExecuteFightStory(storyNodeId.ToString(), OnStoryStar, OnStoryEndForGuide);

        }

        private bool isTiggered(System.Action action=null)
        {
            // A continuation given after the story has started is run immediately, since no story
            // end will call it.
            if (hadTrigger && action!=null)
            {
                action.Invoke();
            }
            return hadTrigger;
        }

        private void OnStoryEndForGuide()
        {
            // Cleanup is handed to the guide system: only when it invokes this action does the
            // battle camera return and OnStoryEnd run.
            System.Action action = () =>
            {
                mBmanager.battleCamera.gameObject.SetActive(true);
                OnStoryEnd();
            };

            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideViewCheckExcute, action);
        }

        private void TriggerByCall2(params object[] args)
        {
            if (isTiggered((System.Action)args[0]))
                return;
            OnTrigger((System.Action)args[0]);
        }
        private void TriggerByCall3(params object[] args)
        {
            if (isTiggered((System.Action)args[0]))
                return;
            OnTrigger((System.Action)args[0]);
        }
        private void OnFirstOver(params object[] args)
        {
            if (isTiggered())
                return;
            // Round index 0 marks the first round's end.
            if ((int)args[0] == 0)
            {
                OnTrigger();
            }
        }
        private void OnBattleFight(params object[] args)
        {
            if (isTiggered())
                return;
            // Round index 1 marks the second round's start.
            if ((int)args[0] == 1)
            {
                OnTrigger();
            }
        }
        private void OnStars(params object[] args)
        {
            if (isTiggered())
                return;
            if ((int)args[0] == data)
            {
                OnTrigger();
            }
        }
        private void OnSurplusTime(params object[] args)
        {
            if (isTiggered())
                return;
            // Fires on the first report of remaining time at or below the threshold: with data 30,
            // a report of 28 triggers.
            if ((int)args[0] <= data)
            {
                OnTrigger();
            }
        }
    }
}
