/*
 * Shows the defeat panel after a battle and offers ways forward: training shortcuts, a replay, a
 * per-role statistics view and an exit. OnStart takes the role map, dragon sid, battle records and
 * controller from StartArgs indexes 1 to 4. _InitiView then plays the defeat audio, wires the
 * panel and, for Sociaty levels, counts the fight. The statistics list is built from the battle
 * records on the first request and reused after that. Exit closes the window and routes back
 * through FunctionGuide in the same way as GameBackWindow, but it returns to the destination level
 * instead of the current one.
 */
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using BattleSystem;
using static BattleSystem.SLGBattle;
using GameLib;
using HonorFore.Asset;

namespace GameLib
{
    class GameLoseWindow : AorWindowBase
    {
        BattleManager _battleManager;
        AorWindowBase _aorWindowBase;
        Dictionary<long, bool> _myRoleList;
        long _DragonSid;
        Dictionary<BattleRole, BattleSystem.SLGBattle.RoleBattleRecord> _battleRecordDic;
        BattleController _battleController;

        List<BattleReportStatisticsWindow.BattleStatisticsData> m_BattleStatisticsDataList;
        protected override void OnStart()
        {
            base.OnStart();
            // The BattleManager comes from the app's manager registry, not from the controller
            // passed in.
            _battleManager = AppMain.Instance.GetManager<BattleManager>();
            _aorWindowBase = base.GetComponent<AorWindowBase>();
            // The as-casts leave null on a mismatched type; the record dictionary is only read
            // later, when statistics are requested.
            _myRoleList = _aorWindowBase.StartArgs[1] as Dictionary<long, bool>;
            // The direct cast throws unless argument 2 is a boxed long.
            _DragonSid = (long)_aorWindowBase.StartArgs[2];
            _battleRecordDic = _aorWindowBase.StartArgs[3] as Dictionary<BattleRole, BattleSystem.SLGBattle.RoleBattleRecord>;
            _battleController = _aorWindowBase.StartArgs[4] as BattleController;

            _InitiView();
        }

        private void _InitiView()
        {
            // 关卡
              
            GameAudioManager.Inst.PlayAudioByID(35);
            ShowLose(transform.Find("Window#/LoseRoot"));
            // The fight count rises only for Sociaty levels; PVE and other types leave it
            // unchanged.
            if (LevelModel.Instance.CurrentLevelType != eSceneType.PVE)
            {
                if (LevelModel.Instance.CurrentLevelType == eSceneType.Sociaty)
                {
                    SociatyLevelModel.Instance.FightCount ++;
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Stops the audio started in _InitiView so it does not play on after the window.
            GameAudioManager.Inst.StopAudioByID(35);
        }

        private void ShowLose(Transform loseRoot)
        {
            loseRoot.gameObject.SetActive(true);
            AorButton heroTrainBtn = loseRoot.Find("grid/heroBtn").GetComponent<AorButton>();
            // Each training shortcut hands FunctionGuide a callback that hides and closes this
            // window, so the window closes only when the guide invokes it.
            UIUtils.JustAddOneButtonEvent(heroTrainBtn, delegate ()
            {
                FunctionGuide.Instance.GuidHeroTrain(()=>
                {
                    this.gameObject.SetActive(false);
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameLoseWindow);
                });
            });
            AorButton mdTrainBtn = loseRoot.Find("grid/magicDragonBtn").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(mdTrainBtn, delegate ()
            {
                FunctionGuide.Instance.GuidMagicDragonTrain(() =>
                {
                    this.gameObject.SetActive(false);
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameLoseWindow);
                });
            });
            AorButton lotteryBtn = loseRoot.Find("grid/lotteryBtn").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(lotteryBtn, delegate ()
            {
                FunctionGuide.Instance.GuidHeroPalace(() =>
                {
                    this.gameObject.SetActive(false);
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameLoseWindow);
                });
            });
            AorButton Btn_review = loseRoot.Find("btns/backBtn").GetComponent<AorButton>();
            Btn_review.onClick.AddListener(_BtnReview);
            AorButton _bta_exit = loseRoot.Find("btns/exitBtn").GetComponent<AorButton>();
            _bta_exit.onClick.AddListener(_OnCloseWindow);

            AorButton _btn_TongJi = loseRoot.Find("btns/tongjiBtn").GetComponent<AorButton>();
            _btn_TongJi.onClick.AddListener(_BattleReport);
        }

        private void _BtnReview()
        {
            // The replay result flag 1 marks the restarted battle as coming from a loss.
            SGGame.ReportBattleRet = 1;
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameLoseWindow);
            GameAudioManager.Inst.ClearAllAudio();
            _battleManager.ReStart(SGGame._battleData, false);
        }

        private void _BattleReport()
        {
            // The list is built on the first click and cached, so later clicks reopen the
            // statistics window with the same list.
            if (m_BattleStatisticsDataList == null)
            {
                m_BattleStatisticsDataList = new List<BattleReportStatisticsWindow.BattleStatisticsData>();
                int count = _battleRecordDic.Count;
                RoleBattleRecord[] _tempArray = new RoleBattleRecord[count];

                // The record values are copied into an array so they can be walked by index, and
                // each record gives one statistics entry.
                _battleRecordDic.Values.CopyTo(_tempArray, 0);

                for (int i = 0; i < _tempArray.Length; i++)
                {
                    // Each entry combines the role's sid, name, camp, role type, level, star order
                    // and stage with the record's damage dealt, recovery, damage taken and troop
                    // counts.
                    m_BattleStatisticsDataList.Add(new BattleReportStatisticsWindow.BattleStatisticsData(
                        _tempArray[i].role.Data.sid,
                        _tempArray[i].role.name, _tempArray[i].attackDamage, _tempArray[i].recoverNum,
                        _tempArray[i].affectedDamage, _tempArray[i].injuredTroopNum, _tempArray[i].lossTroopNum,
                        _tempArray[i].role.Camp, _tempArray[i].role.Data.battleRoleType, _tempArray[i].role.Data.level,
                        _tempArray[i].role.Data.starOrder, _tempArray[i].role.Data.stage
                        ));
                }
            }
            // The statistics window receives the list together with the attacker and defender
            // names from the shared battle data.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportStatisticsWindow, ELoadType.Default, new object[] { m_BattleStatisticsDataList, SGGame._battleData.AttackName, SGGame._battleData.DefenceName });
        }

        private void _OnCloseWindow()
        {            
            this.gameObject.SetActive(false);
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameLoseWindow);
            if (SGGame.jumpType == NewSpaperType.None)
                FunctionGuide.Instance.JumpFunction(() =>
                {
                    if (LevelModel.Instance.IsFromDropMode)
                    {
                        LevelModel.Instance.IsFromDropMode = false;                        
                        return;
                    }
                    else if (LevelModel.Instance.DestinationItemData != null)
                    {

                        // The destination is recorded as the level item for the current difficulty
                        // before the player is guided to it.
                        LevelModel.Instance.SetRecordLevelItemData(LevelModel.Instance.CurrentDiffcultyType,LevelModel.Instance.DestinationItemData);
                        var levelid = LevelModel.Instance.DestinationItemData.config.id;
                        // Normal difficulty is passed here whatever CurrentDiffcultyType holds.
                        FunctionGuide.Instance.GuideFightFB(levelid, false, LevelDifficultyType.Normal, ELoadType.Default);
                        return;
                    }
                    else   //战报跳转回邮件
                    {
                        if (SGGame.isBattleReport)
                        {
                            // The flag is cleared here so a later exit does not take the report
                            // route again.
                            SGGame.isBattleReport = false;
                            if (BattleReportWindow.FromBattleReportView)
                            {
                                BattleReportWindow.FromBattleReportView = false;
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MailView, ELoadType.Default);
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ReadMailForTeamReportWindow, ELoadType.Default, ReadMailForTeamReportWindow.CurrentArgs);
                                return;
                            }
                            if (ChatModel.FromChatModel)
                            {
                                ChatModel.FromChatModel = false;
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChatWindow, ELoadType.Default);
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ReadMailForTeamReportWindow, ELoadType.Default, ReadMailForTeamReportWindow.CurrentArgs);
                                return;
                            }
                        }
                        else
                        {
                            FunctionGuide.Instance.GuideFightFB();
                        }
                    }
                }
                , AppMain.Instance.GetManager<StageManager>().PreSceneType, true, ELoadType.Default);
            else
                FunctionGuide.Instance.JumpFunction(() =>
                {
                    // A pending jump opens MailView with the stored jump args and then resets
                    // jumpType to None.
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.MailView, ELoadType.Default, new object[] { SGGame.jumpArgs });
                    SGGame.jumpType = NewSpaperType.None;
                }
                , AppMain.Instance.GetManager<StageManager>().PreSceneType, true, ELoadType.Default);
        }
    }
}
