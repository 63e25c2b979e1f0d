using Xunit;

namespace GameTests
{
    /// <summary>
    /// The PVE levels and their battles as the player goes (the Levels and battle block of
    /// replies.txt): the main task "The watch tower" leads to the level page.
    /// </summary>
    [Collection("Start")]
    public class LevelTests
    {
        private const string ToTheLevels = "TS_MainPage/MainView_HideNode/TS_MainButtomView/TaskHintBar/TaskBtn";
        private const string Levels = "LevelWindow/fbdi/lastRoot/levelRoot/";
        private const string Detail = "LevelDetailWindow/root/Window#/";
        private const string Tip = "Start: tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): ";

        /// <summary>Logs in as hero, goes to the level page by the main task's Go, then takes the steps.</summary>
        private static string Play(params string[] steps)
        {
            string[] args = new string[steps.Length + 4];
            args[0] = "hero";
            args[1] = ToTheLevels;
            args[2] = "TaskSystemWindow/TaskPanel/TaskShowNode/ScrollList/1";
            args[3] = "TaskSystemWindow/AwardPanel/awardBtns/GoToBtn";
            steps.CopyTo(args, 4);
            string log = StartFixture.Play(args);
            Assert.True(StartFixture.LastExit == 0, log);
            return log;
        }

        [Fact]
        public void TheLevelPageShowsTheChaptersStarsAndGivesABoxsAward()
        {
            string log = Play("LevelWindow?", "LevelWindow/LevelDownBox/BoxRoot/Box2/boxIcon", "GetAwardWindow?",
                Levels + "303/icon", "LevelWindow/Right/Btn", "LevelWindow?");

            // Chapter 1: the three levels and its 5 stars (3 + 2) against the boxes' 2, 4 and 9.
            Assert.Contains("LevelWindow/Top/ChapterTitle: The Border", log);
            Assert.Contains(Levels + "302/back/Text: Old Bridge", log);
            Assert.Contains("BoxRoot/Box2/Text: 4/4", log);
            Assert.Contains("BoxRoot/Box3/Text: 5/9", log);
            Assert.Contains("Start: request /game/duplicate_port/star_award", log);
            Assert.Contains("GetAwardWindow/Content/CommonItem/nameBG/Text: Iron", log);
            // The watch tower is open (the bridge is cleared) but needs lord level 8.
            Assert.Contains(Tip + "This level opens at lord level 8.", log);
            Assert.Contains("LevelWindow/Top/ChapterTitle: The River", log);
        }

        [Fact]
        public void ALevelsPrizesTurnedOnUnderItsDetailStayHiddenWhenTheDetailOpensAgain()
        {
            // The prizes are off when the page opens; turned on while the detail is open, then the
            // detail closed and opened again: it covers the prizes.
            string log = Play(Levels + "302/icon", "LevelWindow/DownRight/check", Detail + "closeBtn/close", Levels + "302/icon", "LevelDetailWindow?");

            Assert.Contains("window closed: LevelDetailWindow", log);
            Assert.False(UnityEngine.GameObject.Find("LevelWindow").transform.Find("fbdi/lastRoot/levelRoot/302/rewardRoot").gameObject.activeSelf);
        }

        [Fact]
        public void ALevelWithoutFightsLeftIsResetOnceThenSwept()
        {
            string log = Play(Levels + "302/icon", "LevelDetailWindow?", Detail + "ResetBtn", "PopWindow/root/Op/Btn_Sure", "LevelDetailWindow?",
                Detail + "SweepBtn", "LevelSweepWindow?", "LevelSweepWindow/Window#/Op/BtnSweep", "GetAwardWindow?", "LevelDetailWindow?");

            Assert.Contains("FightNumTips/FightNum: <color=#ff4848ff>0</color>/3", log);
            // VIP 0 resets a level once a day, for the first of its prices (20 diamonds).
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Reset the level's fights for diamonds? Resets left today: 1/1.", log);
            Assert.Contains("Start: request /game/duplicate_port/reset_num", log);
            Assert.Contains("FightNumTips/FightNum: <color=#ffffffff>3</color>/3", log);
            Assert.Contains("LevelSweepWindow/Window#/Bg/Text: Fights left today: 3.", log);
            Assert.Contains("Start: request /game/duplicate_port/sweep", log);
            Assert.Contains(Tip + "Swept 1 times.", log);
            Assert.Contains("GetAwardWindow/Content/CommonItem/nameBG/Text: Wood", log);
            Assert.Contains("FightNumTips/FightNum: <color=#ffffffff>2</color>/3", log);
            Assert.Contains("CostPve/Title/Num: 6/74", log);
        }

        [Fact]
        public void AClearedLevelIsFoughtAgainToItsEndAndWon()
        {
            string log = Play(Levels + "301/icon", Detail + "FightBtn", "LevelFormationView?", "LevelFormationView/FightBtn", "TS_BattlePage?",
                "GameWinWindow?", "GameWinWindow/Window#/WinRoot/btns/exitBtn", "LevelWindow/closeBtn");

            Assert.Contains("Start: request /game/duplicate_port/fight", log);
            Assert.Contains("TS_BattlePage/Content/MoveUpNode/BattleInfoBar/RightUI/playerName: Bandits", log);
            // The battle ran to its end on the page and the client won it (the stand-in's win=0 line).
            Assert.Contains("Start: request /game/match_port/result", log);
            Assert.Contains("window open: GameWinWindow", log);
            Assert.Contains("WinRoot/panelAward/grid/item(Clone)/bottonRightTextBG/Text: 200", log);
            Assert.Contains("window closed: TS_BattlePage", log);
            Assert.Contains("window closed: LevelWindow", log);
        }

        [Fact]
        public void TheEliteFortNeedsMoreStaminaThanTheLordHas()
        {
            string log = Play("LevelWindow/DifficultyLevel/Difficulty", "LevelWindow?", Levels + "311/icon", Detail + "FightBtn");

            Assert.Contains("LevelWindow/Pve/Text: 80/120", log);
            // A fight there takes 90; the bag and the mall hold nothing that gives stamina.
            Assert.Contains(Tip + "Not enough stamina for the fight.", log);
            Assert.DoesNotContain("window open: LevelFormationView", log);
        }

        [Fact]
        public void ABattlePausedHidesItsPageAndGoesOnToItsEnd()
        {
            string log = Play(Levels + "301/icon", Detail + "FightBtn", "LevelFormationView/FightBtn",
                "TS_BattlePage/Content/MoveUpNode/roghtAnchorNode/RightUpBtnS/PlayOrPause", "TS_BattlePage?", "PauseWindow/level/btn_continue", "GameWinWindow?");

            Assert.Contains("Start: TS_BattlePage shows:\nStart: PauseWindow: level/btn_continue pressed", log.Replace("\r", ""));
            Assert.Contains("Start: request /game/match_port/result", log);
            Assert.Contains("GameWinWindow/Window#/WinRoot/BG/Top/time/text: 00:30", log);
        }

        [Fact]
        public void ABattleGivenUpFromThePauseGoesBackToTheLevelsAndTimeRunsAgain()
        {
            string log = Play(Levels + "301/icon", Detail + "FightBtn", "LevelFormationView/FightBtn",
                "TS_BattlePage/Content/MoveUpNode/roghtAnchorNode/RightUpBtnS/PlayOrPause", "PauseWindow/level/btn_giveUp", "PopWindow/root/Op/Btn_Sure", "LevelWindow?");

            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Give up the battle?", log);
            Assert.DoesNotContain("Start: request /game/match_port/result", log);
            Assert.Contains("LevelWindow/Top/ChapterTitle: The Border", log.Substring(log.IndexOf("window closed: TS_BattlePage")));
            // The pause view went while the battle page was open: the time it froze runs again.
            Assert.Equal(1f, UnityEngine.Time.timeScale);
            // The battle's roles, destroyed with it by the pop-up's end, see no frame after it.
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void TheBridgesGuardsWinAndTheLoseWindowLeadsBackToTheLevels()
        {
            string log = Play(Levels + "302/icon", Detail + "FightBtn", "LevelFormationView/FightBtn", "GameLoseWindow?",
                "GameLoseWindow/Window#/LoseRoot/btns/exitBtn", "LevelWindow?");

            Assert.Contains("window open: GameLoseWindow", log);
            Assert.DoesNotContain("window open: GameWinWindow", log);
            Assert.Contains("LevelWindow/Top/ChapterTitle: The Border", log.Substring(log.IndexOf("window closed: GameLoseWindow")));
        }

        [Fact]
        public void AStrategyCardDraggedOntoTheFieldCastsOnlyOnceItIsReady()
        {
            const string Card = "TS_BattlePage/Content/MoveDownAnchorNode/MoveDownNode/LeftDown/StrategyGrid/1>Border/skillin";
            string log = Play(Levels + "302/icon", Detail + "FightBtn", "LevelFormationView/FightBtn", Card, "wait:3",
                "TS_BattlePage/Content/MoveUpNode/roghtAnchorNode/RightUpBtnS/Automatic", "wait:3", "TS_BattlePage?", Card, "wait:1", "TS_BattlePage?");

            // Both cards of the bridge's fight; the second's drop at the start (before the
            // strategies wake) and auto fight turned off cast nothing until the second drop.
            Assert.Contains("LeftDown/StrategyGrid/1/magic/value: 10", log);
            string before = log.Substring(0, log.LastIndexOf("StrategyGrid/1 dragged to Border/skillin"));
            Assert.DoesNotContain("TS_BattlePage/MyLoongDamage", before);
            Assert.Contains("TS_BattlePage/MyLoongDamage/Name: Stone Hail", log);
            Assert.Contains("TS_BattlePage/MyLoongDamage/damage: 2400", log);
        }

        [Fact]
        public void ThePlayersRankingsAndALevelsRankingsWithItsFirstsReplay()
        {
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/RoleView/head/btn", "PlayerInfoWindow/Window#/Lord/BtnPanel/Btn_RankList",
                "RankListWindow?", "RankListWindow/Window#/TopPageTagPref/2/UnSelect", "RankListWindow?", "RankListWindow/Window#/GridViewNode/InfoBtn", "RankListWindow?");
            Assert.Contains("RankListWindow/Window#/SelfRankInfo: My rank: <color=#73fb3eff>2</color>", log);
            // The help of the chosen list (RankHelpInfo_ and its RankPersonalReferType).
            Assert.Contains("RankListWindow/HelpDesc/View/Content: Ranks the players by the soldiers they own.", log);
            Assert.Contains("GridViewNode/RankView/0/SecondWriting: Ariadne", log);
            Assert.Contains("GridViewNode/RankView/1/FifthWriting: 1500", log);
            Assert.Contains("RankListWindow/Window#/SelfRankInfo: My rank: not ranked", log);

            log = Play(Levels + "301/icon", Detail + "BattleRankBtn", "DuplicateRankWindow?", "DuplicateRankWindow/root/GridView/ScrollList/0/revertBtn", "GameBackWindow?");
            Assert.Contains("DuplicateRankWindow/root/GridView/ScrollList/0/num: 00:22", log);
            Assert.Contains("DuplicateRankWindow/root/GridView/ScrollList/1/name: Commander", log);
            // Only the first has a replay: its battle and commands run again on the battle page.
            Assert.Contains("window open: TS_BattlePage", log);
            Assert.Contains("GameBackWindow/Window#/PlayBackRoot/Win/Top/time/text: ", log);
        }

        [Fact]
        public void TheBattlePagesButtonsSpeedUpOnlyOnceItIsOpenTurnAutoOffWhileItRunsAndSkipToTheEnd()
        {
            const string Buttons = "TS_BattlePage/Content/MoveUpNode/roghtAnchorNode/RightUpBtnS/";
            string log = Play(Levels + "301/icon", Detail + "FightBtn", "LevelFormationView/FightBtn", Buttons + "Accelerate", "wait:4", Buttons + "Automatic",
                "wait:2", "TS_BattlePage?", Buttons + "Pass", "GameWinWindow/Window#/WinRoot/btns/tongjiBtn", "BattleReportStatisticsWindow?");

            // The speed-up opens with the Watch Tower cleared (FuncOpenConfig 15).
            Assert.Contains(Tip + "Clear the Watch Tower to speed battles up.", log);
            // The level's fight begins on auto; turned off while it runs, the strategy (Fire Rain,
            // cast by itself on auto by then) is not cast.
            Assert.DoesNotContain("TS_BattlePage/MyLoongDamage", log);
            // Skipped, the rest of the battle runs at once to its end: the heroes' damage dealt
            // and taken, and the enemy's troops lost (on auto throughout: 2811, 3777 and 3).
            Assert.Contains("Start: request /game/match_port/result", log);
            Assert.Contains("HeroPanel/ScrollList_my/0/left/text/shanghai/text: 4216", log);
            Assert.Contains("HeroPanel/ScrollList_my/0/right/text/chenshoushanghai/text: 3747", log);
            Assert.Contains("HeroPanel/ScrollList_my/0/right/text/bingDeath/text: 3", log);
        }

        [Fact]
        public void ABattleRestartedFromThePauseAsSoonAsItShowsRunsToItsEndAndARestartWithoutStaminaIsRefused()
        {
            const string Pause = "TS_BattlePage/Content/MoveUpNode/roghtAnchorNode/RightUpBtnS/PlayOrPause";
            string log = StartFixture.Play("weary", ToTheLevels, "TaskSystemWindow/TaskPanel/TaskShowNode/ScrollList/1", "TaskSystemWindow/AwardPanel/awardBtns/GoToBtn",
                "LevelWindow?", Levels + "301/icon", Detail + "FightBtn", "LevelFormationView/FightBtn", Pause, "PauseWindow/level/btn_again", "TS_BattlePage?",
                Pause, "PauseWindow/level/btn_again", "PauseWindow/level/btn_continue", "GameWinWindow?", "GameWinWindow/Window#/WinRoot/btns/exitBtn", "LevelWindow?");
            Assert.True(StartFixture.LastExit == 0, log);

            // Restarted before the battle's bars played their intro: the second fight (6 of the 12
            // stamina) runs on the page to its end.
            Assert.Contains("LevelWindow/Pve/Text: 12/120", log);
            Assert.Equal(2, log.Split("Start: request /game/duplicate_port/fight").Length - 1);
            Assert.Contains("TS_BattlePage/Content/MoveUpNode/BattleInfoBar/RightUI/playerName: Bandits", log);
            Assert.Contains(Tip + "Not enough stamina for the fight.", log);
            Assert.Contains("Start: request /game/match_port/result", log);
            Assert.Contains("window open: GameWinWindow", log);
            Assert.Contains("LevelWindow/Pve/Text: 0/120", log);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void TheReportsAreListedOneIsReadThenAllMarkedReadAndDeleted()
        {
            const string Mail = "MailView/Window#/Panel/";
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/ChatView/Button", "MailView?",
                "MailView/Window#/Scroll/0", "BattleReportWindow?", "BattleReportWindow/Window#/UIFrameRoot/Background/closeBtn/close",
                Mail + "BtnSelectAll", Mail + "BtnReaded", "MailView?", Mail + "BtnDelet", Mail + "BtnSelectAll", Mail + "BtnDelet", "MailView?");

            Assert.Contains("MailView/Window#/CountBack/Count: 1/2", log);
            Assert.Contains("Start: request /game/report/get_report_detail", log);
            Assert.Contains("ThemeRoot/Coord: Gathered at the level 1 <color=#ffa348ff>Timberland</color>", log);
            Assert.Contains("CollectReport/dwonPanel/content/Scroll View/0/value: 1500", log);
            Assert.Contains("Start: request /game/report/mark_reads", log);
            Assert.Contains("MailView/Window#/CountBack/Count: 0/2", log);
            // Marked read, the selection is let go: nothing to delete until all are selected again.
            Assert.Contains(Tip + "No mail is selected.", log);
            Assert.Contains("Start: request /game/report/del_reports", log);
            Assert.Contains("MailView/Window#/CountBack/Count: 0/0", log);
        }

        [Fact]
        public void ARallysReportShowsBothSidesAndItsBattleIsReplayedToItsEnd()
        {
            const string Rows = "ReadMailForTeamReportWindow/root/content/WinOrFailView/Viewport/content/reportContent/ItemContent/ReportItem(Clone)/Panel/";
            string log = StartFixture.Play("veteran", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/ChatView/Button", "MailView/Window#/Scroll/0",
                "ReadMailForTeamReportWindow?", Rows + "upcontent/PlayerbackBtn", "GameBackWindow?", "GameBackWindow/Window#/PlayBackRoot/Win/exit");
            Assert.True(StartFixture.LastExit == 0, log);

            Assert.Contains("timeAndDescribe/describe: The rally against the dark army at (100, 0)", log);
            Assert.Contains(Rows + "upcontent/leftpanel/namePanel/name: [Iron Wolves]Commander", log);
            // 3000 troops less 500 dead and 100 wounded; the dark army lost all its 2000.
            Assert.Contains(Rows + "upcontent/leftpanel/bingli/Bar/num: 2400/3000", log);
            Assert.Contains(Rows + "upcontent/rightpanel/bingli/Bar/num: 0/2000", log);
            // The recorded battle runs on the battle page to its end (won), then back to the report.
            Assert.Contains("Start: request /game/report/get_playback_detail", log);
            Assert.Contains("GameBackWindow/Window#/PlayBackRoot/Win/Top/time/text: ", log);
            Assert.Contains("window open: ReadMailForTeamReportWindow", log.Substring(log.IndexOf("window closed: TS_BattlePage")));
        }

        [Fact]
        public void TheGuidePausesTheBattleWhenItsStrategyIsReadyTalksThenTheBattleGoesOn()
        {
            // pupil's novice guide (step 300) waits for the bridge's Stone Hail, ready once auto fight is off.
            const string Clock = "BattleInfoBar/MiddleDisk/Ui/Text: ";
            string log = StartFixture.Play("--teach", "pupil", "Background@zhucheng_scene_Combined(Clone)/devel/10301", Levels + "302/icon", Detail + "FightBtn",
                "LevelFormationView/FightBtn", "wait:3", "TS_BattlePage/Content/MoveUpNode/roghtAnchorNode/RightUpBtnS/Automatic", "TriggerGuideTalkWindow?",
                "TS_BattlePage?", "wait:2", "TS_BattlePage?", "TriggerGuideTalkWindow/root", "TriggerGuideTalkWindow?", "TriggerGuideTalkWindow/root", "GameLoseWindow?");
            Assert.True(StartFixture.LastExit == 0, log);

            Assert.Contains("TriggerGuideTalkWindow/root/leftContent/value: Your strategy is ready, commander.", log);
            Assert.Contains("TriggerGuideTalkWindow/root/leftContent/value: Drag its card onto the field.", log);
            // Paused while the guide talks: its clock stands still.
            string[] clocks = log.Split(Clock);
            Assert.Equal(3, clocks.Length);
            Assert.Equal(clocks[1].Substring(0, 5), clocks[2].Substring(0, 5));
            Assert.Contains("window closed: TriggerGuideWindow", log);
            Assert.Contains("window open: GameLoseWindow", log.Substring(log.IndexOf("window closed: TriggerGuideWindow")));
            Assert.Equal(301, GameLib.PlayerModel.Inst.guideStep);
        }
    }
}
