/*
 * Drives the battle pause popup, which freezes game time while it is enabled. Each way out
 * restores time and notifies the battle page's BattleController. InitView chooses between two
 * panels: the level panel, with restart, continue and give-up buttons plus star status, and the
 * back panel, which is a single continue button. Enabling saves Time.timeScale and sets it to 0.
 * OnDisable puts the saved value back, and Unity also runs it when an active object is destroyed,
 * so restart, continue and give-up all resume time by hiding or destroying the view.
 */
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;

namespace GameLib
{
    // 暂停Pop 视图的控制脚本 暂时流程是  暂停 -> 继续游戏 -> 销毁暂停
    public class PauseViewController : MonoSwitch
    {
        // 关卡界面根
        private Transform _levelRoot;
        private Transform _backRoot;

        private Button _battleResetBtn;
        private Button _battleContinueBtn;
        private Button _battleGiveUpBtn;
        private Button closeBtn;


        private Button _backGoOnBtn;

        /// <summary>
        /// Holds the time scale seen on the last enable; for example, a battle running at 2 is
        /// frozen at 0 and comes back at 2.
        /// </summary>
        private float oldTimescale = 1;

        /// <summary>
        /// 是否是关卡模式还是回城界面模式
        /// </summary>
        private bool _isLevelMode;

        public override void OnAwake()
        {
            base.OnAwake();


            _levelRoot = transform.Find("level");

            _backRoot = transform.Find("back");

            _battleResetBtn = _levelRoot.Find("btn_again").GetComponent<Button>();
            _battleContinueBtn = _levelRoot.Find("btn_continue").GetComponent<Button>();
            _battleGiveUpBtn = _levelRoot.Find("btn_giveUp").GetComponent<Button>();
            closeBtn = transform.Find("level/Background/closeBtn/close").GetComponent<Button>();

            _battleResetBtn.onClick.AddListener(this.OnReset);
            _battleContinueBtn.onClick.AddListener(this.OnContinue);
            _battleGiveUpBtn.onClick.AddListener(this.OnGiveUp);
            closeBtn.onClick.AddListener(OnContinue);


            _backGoOnBtn = _backRoot.GetComponent<Button>();

            _backGoOnBtn.onClick.AddListener(this.OnContinue);

        }



        protected override void OnEnable()
        {
            base.OnEnable();
            GameAudioManager.Inst.PlayAudioByID(113);
            // Stars are read from the battle as it stands at the moment of pausing.
            starSet();
            oldTimescale = Time.timeScale;
            Time.timeScale = 0;



        }


        protected override void OnDisable()
        {
            base.OnDisable();

            // Every close of the popup reaches BattleController.OnPauseDeatroy here, whichever
            // button caused it.
            ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).
                GetComponent<BattleController>().OnPauseDeatroy();
            Time.timeScale = oldTimescale;


        }

        /// <summary>
        /// 设置星数
        /// </summary>
        private void starSet()
        {
            var battleManager = AppMain.Instance.GetManager<BattleManager>();
            var battle = battleManager.Battle;
            //一类星
            bool oneStar = battle.Frame <= 1890;
            //二类星
            transform.Find("level/stars/2/yes").gameObject.SetActive(oneStar);
            transform.Find("level/stars/2/no").gameObject.SetActive(!oneStar);

            //三类星
            int num = 0;

            // Counts the attacker chiefs for which CheckDeath is true. Star 3 stays lit while
            // fewer than three have died, so two deaths show yes and three show no.
            for (int i = 0; i < battle.AttackerChiefs.Count; i++)
            {
                if (battle.AttackerChiefs[i].CheckDeath())
                {
                    num++;
                }
            }

            transform.Find("level/stars/3/yes").gameObject.SetActive(num < 3);
            transform.Find("level/stars/3/no").gameObject.SetActive(num >= 3);



        }

        /// <summary>
        /// 初始化视图
        /// </summary>
        /// <param name="isLevel"></param>
        public void InitView(bool isLevel)
        {

            _isLevelMode = isLevel;
            // Exactly one of the two panels is visible.
            _levelRoot.gameObject.SetActive(isLevel);
            _backRoot.gameObject.SetActive(!isLevel);

        }

        /// <summary>
        /// 重开按钮回调
        /// </summary>
        private void OnReset()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            // BattleController.SetActive(true) is called before the strength check, so it runs
            // even when the restart is refused and the popup stays open.
            ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>().SetActive(true);


            // 重开按钮：如果体力足够，那么扣除体力打1次该关卡，如果体力不够则弹出体力不足的提示
            if (PlayerModel.Inst.PvePoint < LevelModel.Instance.CurrentLevelItemData.config.strength)
            {
                CommonModel.Inst.ResNotEought(ResType.Res_Pve, Lang.get("LevelDetailWindow_15"));
                return;
            }

            // Restarting goes through the server, and the popup stays open until the fight reply
            // arrives.
            GameNetBase.getNet<FightNet>().PveFight(0,
                (int)LevelModel.Instance.CurrentLevelItemData.config.id, delegate(ErlArray array)
                {
                    // Destroying the popup runs OnDisable, which restores time and notifies the
                    // controller before the new battle data is built.
                    GameObject.Destroy(gameObject);


                    SGGame.battleDataErlArray = array;


                    var battle = new BattleSystem.BattleData();
                    battle.Init(SGGame.battleDataErlArray);
                    SGGame._battleData = battle;


                    // The reply array is kept in SGGame, turned into BattleData and handed to
                    // BattleManager.ReStart; the PVE cost is then deducted locally and the level
                    // is recorded.
                    AppMain.Instance.GetManager<BattleManager>().ReStart(SGGame._battleData,true);


                    PlayerModel.Inst.UseCoinResource(ResType.Res_Pve, LevelModel.Instance.CurrentLevelItemData.config.costPve);
                    LevelModel.Instance.SetRecordLevelItemData(LevelModel.Instance.CurrentDiffcultyType,
                        LevelModel.Instance.CurrentLevelItemData);
                });
        }


        /// <summary>
        /// 继续游戏回调
        /// </summary>
        private void OnContinue()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            // Hiding the popup first triggers OnDisable, so time runs again before the battle
            // manager is unpaused and the battle music restarts.
            this.gameObject.SetActive(false);
            ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>().SetActive(true);
            var manager = AppMain.Instance.GetManager<BattleManager>();
            manager.Pause = false;

            //播放战斗BGM
            GameAudioManager.Inst.PlayAudioByID(manager.battleMusicId, true);
        }


        /// <summary>
        /// 放弃游戏
        /// </summary>
        private void OnGiveUp()
        {
            GameAudioManager.Inst.PlayAudioByID(113);

            // Nothing changes until the player confirms in the dialog.
            PopViewManager.Instance.ShowConfirmView(POP_TYPE.NONE, Lang.get("givupbattle_sure"), Lang.get("Common_Title"), "",
                (args) =>
                {
                    // Setting IsPass is also what makes floating buff views hide during their
                    // update.
                    Main.Inst.GetManager<BattleManager>().IsPass = true;
                    Main.Inst.GetManager<BattleManager>().paManager.Stop();  //关卡中途退出，以及战斗放弃，销毁时都需要处理

                    // The view goes while the battle page is still open (the jump closes it).
                    this.gameObject.SetActive(false);
                    ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>().SetActive(true);
                    // The callback routes the player onward using saved state. A drop-mode entry
                    // only clears its flag. A normal level calls GuideFightFB with that level's
                    // id. A battle report either calls GuideFightFB with no id for a PVE level,
                    // or, when it came from the mail or chat view, reopens that view and then the
                    // team report window with its saved args. Any other case calls GuideFightFB
                    // with no id.
                    FunctionGuide.Instance.JumpFunction(() =>
                    {

                        AppMain.Instance.GetManager<BattleManager>().Pause = false;


                        if (LevelModel.Instance.IsFromDropMode)
                        {

                            LevelModel.Instance.IsFromDropMode = false;
                            return;
                        }

                        if (!SGGame.isBattleReport && LevelModel.Instance.CurrentLevelItemData != null)
                        {
                            FunctionGuide.Instance.GuideFightFB(LevelModel.Instance.CurrentLevelItemData.config.id);
                        }
                        else if (SGGame.isBattleReport)
                        {
                            // The report flag is cleared before routing so it doesn't carry over
                            // into the next battle.
                            SGGame.isBattleReport = false;

                            if (LevelModel.Instance.CurrentLevelItemData != null && LevelModel.Instance.CurrentLevelItemData.config.type == eSceneType.PVE)
                            {   
                                FunctionGuide.Instance.GuideFightFB();                           
                            }
                            else
                            {
                                if (BattleReportWindow.FromBattleReportView)
                                {
                                    BattleReportWindow.FromBattleReportView = false;
                                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.MailView);
                                    
                                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.ReadMailForTeamReportWindow, ELoadType.Default, ReadMailForTeamReportWindow.CurrentArgs);

                                }
                                else if(ChatModel.FromChatModel)
                                {
                                    ChatModel.FromChatModel = false;
                                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChatWindow);

                                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.ReadMailForTeamReportWindow, ELoadType.Default, ReadMailForTeamReportWindow.CurrentArgs);
                                }

                            }

                  

                        }
                        else
                        {
                            FunctionGuide.Instance.GuideFightFB();

                        }
                    }, HonorFore.App.AppMain.Instance.GetManager<StageManager>().PreSceneType,
                        true);




                    // The popup was already hidden above, so destroying it does not run OnDisable
                    // a second time; the manager is unpaused here as well as in the jump callback.
                    GameObject.Destroy(this.gameObject);
                    var manager = AppMain.Instance.GetManager<BattleManager>();
                    manager.Pause = false;


                });
        }

    }
}
