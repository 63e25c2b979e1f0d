/*
 * Shows the end-of-replay panel for a battle, in a win or a lose variant chosen by the first start
 * argument. OnStart reads the result and the BattleController from StartArgs. replayShow activates
 * the matching root, shows the elapsed battle time on a win, and wires the replay and exit
 * buttons. Replay restarts the same battle data in the BattleManager. Exit closes the window,
 * returns to the previous scene through FunctionGuide, and then routes to the level, mail or chat
 * view according to shared flags in SGGame, LevelModel, BattleReportWindow and ChatModel.
 */
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using BattleSystem;
using GameLib;
using HonorFore.Asset;

namespace GameLib
{
    class GameBackWindow : AorWindowBase
    {
        BattleManager _battleManager;
        BattleController _controller;
        bool iswin;

        protected override void OnStart()
        {
            base.OnStart();
            var root = base.GetComponent<AorWindowBase>();
            // If the first argument is not a bool, iswin stays false and the lose panel is shown.
            if (root.StartArgs[0] is bool)
            {
                iswin = ((bool)root.StartArgs[0]);
            }
            // The second argument must be a BattleController; otherwise the cast throws.
            _controller = (BattleController)root.StartArgs[1];
            _battleManager = _controller.m_BattleManager;
            replayShow(iswin, _battleManager);
        }

        private void replayShow(bool isWin, BattleManager _battleManager)
        {
            Transform Root = isWin ? base.transform.Find("Window#/PlayBackRoot/Win") : base.transform.Find("Window#/PlayBackRoot/Lose");
            Root.gameObject.SetActive(true);
            // The time shown is the battle frame count less 90, scaled down by a factor of 30 and
            // truncated, then formatted by TimeUtils.
            if (isWin)
            {
                ((Text)Root.Find("Top/time/text").GetComponent<AorText>()).text =
                TimeUtils.GetTimeDesc((long)((_battleManager.Battle.Frame - 90) * 0.03333333333333333), 2);
            }

            AorButton Btn_replay = Root.Find("replay").GetComponent<AorButton>();
            // AddListener adds to the button's existing listeners rather than replacing them.
            Btn_replay.onClick.AddListener(replay);

            AorButton Btn_exit = Root.Find("exit").GetComponent<AorButton>();
            Btn_exit.onClick.AddListener(_OnCloseWindow);
        }

        void replay()
        {
            // The replay result flag is 0 for a win and 1 for a loss, and it is set before the
            // battle restarts.
            SGGame.ReportBattleRet = iswin ? 0 : 1;
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameBackWindow);
            GameAudioManager.Inst.ClearAllAudio();
            _battleManager.ReStart(SGGame._battleData, false);
        }

        void _OnCloseWindow()
        {
            this.gameObject.SetActive(false);
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameBackWindow);
            // With no pending jump type, the callback runs after the return to the previous scene
            // and picks the destination from the flags.
            if(SGGame.jumpType == NewSpaperType.None)
            {
                FunctionGuide.Instance.JumpFunction(() =>
                {
                    if (LevelModel.Instance.IsFromDropMode)
                    {
                        // An entry from drop mode clears its flag and stays in the previous scene.
                        LevelModel.Instance.IsFromDropMode = false;
                        return;
                    }
                    else if (LevelModel.Instance.CurrentLevelItemData != null)
                    {
                        var levelid = LevelModel.Instance.CurrentLevelItemData.config.id;
                        // Otherwise, when a current level is set, the player is guided back to
                        // that level's fight.
                        FunctionGuide.Instance.GuideFightFB(levelid, false, LevelDifficultyType.Normal, ELoadType.Default);
                        return;
                    }
                    else   //战报跳转回邮件
                    {
                        if (SGGame.isBattleReport)
                        {
                            // Each flag is cleared as it is used, so a later exit does not route
                            // through it again.
                            SGGame.isBattleReport = false;
                            if (BattleReportWindow.FromBattleReportView)
                            {
                                BattleReportWindow.FromBattleReportView = false;
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MailView, ELoadType.Default);
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ReadMailForTeamReportWindow, ELoadType.Default, ReadMailForTeamReportWindow.CurrentArgs);
                                return;
                            }
                            if(ChatModel.FromChatModel)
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
            }
            else
            {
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
}
