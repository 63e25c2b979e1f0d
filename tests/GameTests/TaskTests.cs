using System;
using System.IO;
using System.Linq;
using GameLib;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Tasks and activities as the player goes: the task window, the first week, the activities,
    /// the guide, the story and knight glory, against the game-server stand-in.
    /// </summary>
    [Collection("Start")]
    public class TaskTests
    {
        private const string TaskBtn = "TS_MainPage/MainView_HideNode/TS_MainButtomView/TaskHintBar/TaskBtn";
        private const string ActivityBtn = "TS_MainPage/MainView_HideNode/UpMoveNode/LeftTopView/activityBtn";
        private const string Boxes = "TaskSystemWindow/TaskPanel/TaskShowNode/TaskWindow_ChestS/AwardBoxContent/ItemPref(Clone)";

        [Fact]
        public void TheMainTasksListAndOneIsClaimed()
        {
            string log = StartFixture.Play("hero", TaskBtn, "TaskSystemWindow?", "TaskSystemWindow/AwardPanel/awardBtns/GoToBtn", "GetAwardWindow?", "TaskSystemWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // Level 5 reaches the first task; the second (level 10) waits below it.
            Assert.Contains("MainLineTask/Title/Writing: Lord of the castle", log);
            Assert.Contains("ScrollList/0/Title/Writing/TaskProgress: (5/10)", log);
            Assert.Contains("awardBtns/GoToBtn/Writing: Claim", log);
            Assert.Contains("Start: request /game/achieve/complete_achieve", log);
            Assert.Contains("GetAwardWindow/Content/CommonItem/bottonRightTextBG/Text: 500", log);
            // The claimed task leaves the list; the next leads it.
            Assert.Contains("MainLineTask/Title/Writing: A seasoned lord", log.Substring(log.IndexOf("push achieve")));
            Assert.Contains("awardBtns/GoToBtn/Writing: Go", log);
        }

        [Fact]
        public void TheDailyPointsOpenTheFirstBoxOnly()
        {
            string log = StartFixture.Play("hero", TaskBtn, "TaskSystemWindow/RightPageTagPref/1/UnSelect", "TaskSystemWindow?", Boxes, "GetAwardWindow?", Boxes, "CommonAwardCheckWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("ScrollList/1/Title/Writing/TaskProgress: (2/5)", log);
            // Only the claimed task's 20 points count: the first box (20) opens, the others wait.
            Assert.Contains("TaskWindow_ChestS/LOGO/Writing: Points today: 20", log);
            Assert.Contains("GetAwardWindow/Content/CommonItem/bottonRightTextBG/Text: 200", log);
            // Pressed again, the claimed box only shows its awards.
            Assert.Contains("CommonAwardCheckWindow/Window#/Info2: Reach <color=#90b999ff>20</color> points to open this box.", log);
        }
    
        [Fact]
        public void TheGuildTownsTasksAreClaimedAndGivenUpToTheDaysLimit()
        {
            const string Task = "TaskSystemWindow/";
            string log = StartFixture.Play("warden", TaskBtn, Task + "RightPageTagPref/2/UnSelect", "TaskSystemWindow?", Task + "AwardPanel/awardBtns/GoToBtn", "GetAwardWindow?",
                Task + "AwardPanel/awardBtns/GiveUpBtn", "PopWindow/root/Op/Btn_Sure", "TaskSystemWindow?", Task + "AwardPanel/awardBtns/GiveUpBtn");

            Assert.Equal(0, StartFixture.LastExit);
            // Stonebridge (402, level 3 at 350 exp) of warden's guild offers its three accepted tasks.
            Assert.Contains("ScrollList/0/tittleBG/text_taskResourceTitle: Stonebridge (Lv.3 town)", log);
            Assert.Contains("ScrollList/2/Title/Writing: Hold the fields", log);
            Assert.Contains("GetAwardWindow/Content/CommonItem/bottonRightTextBG/Text: 300", log);
            // One given up at login and one now: the second of the day's two; a third is refused.
            Assert.Contains("Lbl_Content(Clone): The task is given up.", log);
            Assert.DoesNotContain("Clear the roads", log.Substring(log.LastIndexOf("TaskSystemWindow shows")));
            Assert.Contains("Lbl_Content(Clone): Only 2 town tasks may be given up a day.", log);
        }

        [Fact]
        public void AGuildTownsTaskIsTakenOnTheMapOnce()
        {
            // reeve's guild holds Stonebridge (88,92), which offers two tasks; the first tap clears the located mark.
            const string Pos = "MapViewPage/MainView_NoHide/top/Pos/";
            const string Town = "MapTownTaskWindow/Confirm/";
            string log = StartFixture.Play("reeve", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/mapViewBtn", Pos + "InputX=88", Pos + "InputY=92", Pos + "locateBtn",
                "FunctionCircle?", "Background/@640,360", "Background/@640,360", "FunctionCircle/BtnS/3/3", Town + "TopPageTagPref/1/UnSelect", Town + "HelpBtn", "MapTownTaskInfoWindow?",
                "MapTownTaskInfoWindow/Window#/closeBtn", "MapTownTaskWindow?", Town + "Task/TaskList/0/BtnRoot/Btn1/Btn1", "MapTownTaskWindow?", Town + "Task/TaskList/0/BtnRoot/Btn1/Btn1");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("TaskList/1/TaskTitle: Town militia", log);
            Assert.Contains("Panel/TextPrefab: The guild's towns offer tasks", log);
            Assert.Contains(Town + "TopPanel1/ListTip: Town tasks taken today: 0/5", log);
            // Taken: the day's count goes up; pressed again, the task is refused.
            Assert.Contains("Lbl_Content(Clone): The task is taken: see it in your town tasks.", log);
            Assert.Contains(Town + "TopPanel1/ListTip: Town tasks taken today: 1/5", log.Substring(log.IndexOf("The task is taken")));
            Assert.Contains("Lbl_Content(Clone): You have taken this task already.", log);
        }

        [Fact]
        public void TheActivityListOpensTheDailySignInAndTodayIsSigned()
        {
            string log = StartFixture.Play("hero", ActivityBtn, "ActivityWindow?", "ActivityWindow/root/tabList/ScrollList/0", "SignInWindow?", "SignInWindow/Window#/Panel/ScrollList/Panel/2/BagItem", "GetAwardWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("ActivityWindow/root/tabList/ScrollList/0/Name: Daily sign-in", log);
            Assert.Contains("ActivityWindow/root/tabList/ScrollList/6/Name: Treasure dig", log);
            // The guild's Dark Army (ActivityConfig visible 0) is left off the list.
            Assert.DoesNotContain("Name: Dark Army", log);
            // Day 3 of the loop: its 200 gold, double from VIP 1.
            Assert.Contains("SignInWindow/Window#/Panel/ScrollList/Panel/2/Double/Text: VIP1 double", log);
            Assert.Contains("Start: request /game/sign_in/sign_in", log);
            Assert.Contains("GetAwardWindow/Content/CommonItem/nameBG/Text: Gold", log);
        }

        [Fact]
        public void AGiftCodeIsAskedForThenAWrongOneRefusedThenTheRightOneGivesItsGift()
        {
            const string Code = "GiftCodeActivityWindow";
            string log = StartFixture.Play("hero", ActivityBtn, "ActivityWindow/root/tabList/ScrollList/1", Code + "/Btn", Code + "/InputField=NOCODE", Code + "/Btn", "PopWindow/root/Op/Btn_Sure", Code + "/InputField=WELCOME", Code + "/Btn", "GetAwardWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("Start: tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): Please enter a gift code.", log);
            Assert.Contains("Start: pop-up: PopWindow/root/Lbl_Content: This gift code is not valid.", log);
            Assert.Contains("GetAwardWindow/Content/CommonItem/nameBG/Text: Diamonds", log);
        }
    
        [Fact]
        public void TheRationsOfTheTimeOfDayAreTaken()
        {
            string log = StartFixture.Play("hero", ActivityBtn, "ActivityWindow/root/tabList/ScrollList/2", "ActivityGetPowerWindow/Window#/GetBtn", "PopWindow/root/Op/Btn_Sure");

            Assert.Equal(0, StartFixture.LastExit);
            // The row of the time of day gives 50 stamina: 80 of the cap of 100 let only 20 in, once asked.
            Assert.Contains("Start: pop-up: PopWindow/root/Lbl_Content: Stamina stops at 100: only what fits is given. Take the rations?", log);
            Assert.Contains("Start: request /game/getpve_port/get_pve", log);
            Assert.Contains("Lbl_Content(Clone): Rations: 5 action points, stamina 20", log);
        }

        [Fact]
        public void TheFestivalSignInClaimsTodaysDay()
        {
            const string Rows = "TimeSignInActivityWindow/Window#/Panel/panel/ScrollList/";
            string log = StartFixture.Play("hero", ActivityBtn, "ActivityWindow/root/tabList/ScrollList/3", "TimeSignInActivityWindow?", Rows + "1/btn", "GetAwardWindow?", "TimeSignInActivityWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // Day 1 claimed, day 2 today, day 3 not yet.
            Assert.Contains(Rows + "1/btn/Text: Sign in", log);
            Assert.Contains(Rows + "2/btn/Text: Not yet", log);
            Assert.Contains("GetAwardWindow/Content/CommonItem/nameBG/Text: Iron", log);
            Assert.DoesNotContain(Rows + "1/btn/Text", log.Substring(log.LastIndexOf("TimeSignInActivityWindow shows")));
        }

        [Fact]
        public void TheRechargeActivitiesGiveTheirAwardsForRechargesMade()
        {
            const string One = "OneRechargeActivityWindow/Window#/Panel/ScrollList/";
            const string Daily = "EveryDayRechargeActivityTwoWindow/Window#/Panel/InfoRoot/";
            string log = StartFixture.Play("hero", ActivityBtn, "ActivityWindow/root/tabList/ScrollList/4", "OneRechargeActivityWindow?", One + "0/btn", "OneRechargeActivityWindow?",
                "ActivityWindow/root/tabList/ScrollList/5", "EveryDayRechargeActivityTwoWindow?", Daily + "btn", "EveryDayRechargeActivityTwoWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // The 60-diamond tier was recharged once of twice: its award is claimed, then it asks for a recharge again.
            Assert.Contains(One + "0/stateBack/Text: Times：<color=#7fb05e>1/2</color>", log);
            Assert.Contains(One + "0/btn/Text: Claim", log);
            Assert.Contains(One + "1/btn/Text: Recharge", log);
            Assert.Contains(One + "0/btn/Text: Recharge", log.Substring(log.IndexOf("reply to /game/active_port/get\n")));
            // Today's 300 diamonds reached the goal: the day's award is claimed once.
            Assert.Contains(Daily + "CurrentCount: 300", log);
            Assert.Contains(Daily + "btn/Text: Claim", log);
            Assert.DoesNotContain(Daily + "btn/Text", log.Substring(log.LastIndexOf("EveryDayRechargeActivityTwoWindow shows")));
        }

        [Fact]
        public void TheGuildsBossHuntRanksTheGuildsByScore()
        {
            const string Rank = "MapBossRankActivityWindow/Window#/Panel/panel/";
            // The list is read first: its ninth tab is placed a frame after the window starts.
            string log = StartFixture.Play("hero", ActivityBtn, "ActivityWindow?", "ActivityWindow/root/tabList/ScrollList/7", "MapBossRankActivityWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // The activity's data is fetched before the rank shows.
            Assert.Contains(Rank + "ScrollList/0/sociatyName: Grey Owls", log.Substring(log.IndexOf("reply to /game/active_port/get_active_by_mod")));
            Assert.Contains(Rank + "ScrollList/1/Score: 5400", log);
            // The reply's first entry is the player's guild's own place.
            Assert.Contains(Rank + "Top/myRank: <color=#ffffffff>Your place: </color><color=#89af66ff>2</color>", log);
        }

        [Fact]
        public void TheHuntsBossOnTheMapShowsItsDamageRanksAndLeadsToTheHunt()
        {
            // hunter locates the boss at (102,96); the first tap clears the located mark.
            const string Pos = "MapViewPage/MainView_NoHide/top/Pos/";
            const string Boss = "MapMonsterBossInfoWindow/Part";
            string log = StartFixture.Play("hunter", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/mapViewBtn", Pos + "InputX=102", Pos + "InputY=96", Pos + "locateBtn",
                "FunctionCircle?", "Background/@640,360", "Background/@640,360", "FunctionCircle/BtnS/3/1", "FunctionCircle/BtnS/2/0", "MapMonsterBossInfoWindow?", Boss + "1/Timer/Text");

            Assert.Equal(0, StartFixture.LastExit);
            // Level 5 is the boss's limit: no attack.
            Assert.Contains("Lbl_Content(Clone): The boss is for lords below level 5.", log);
            Assert.Contains(Boss + "1/Num1: Your guild's damage: 20000 (the most: 50000)", log.Substring(log.IndexOf("reply to /game/active_port/get_active_extra")));
            Assert.Contains(Boss + "2/scrollList/1/nameBG/Text: Food", log);
            Assert.Contains(Boss + "3/RankList/0/Name: Ariadne", log);
            // Its time leads to the hunt in the activity list.
            Assert.Contains("window open: MapBossRankActivityWindow", log);
        }

        [Fact]
        public void TheTreasureDigBuysATokenDigsAndSpendsItsPoints()
        {
            const string Dig = "PalaceTreasureActivityWindow/";
            const string Shop = "PalaceTreasureIntegralShopWindow/";
            string log = StartFixture.Play("hero", ActivityBtn, "ActivityWindow/root/tabList/ScrollList/6", Dig + "RollPanel/DrawTen", Dig + "RollPanel/DrawOne", Dig + "HintWindow/Sure",
                Dig + "ExchangeWindow/Buy/BuyBtn", Dig + "RollPanel/DrawOne", Dig + "RightPanel/IntegralShop", Shop + "ScrollList/1/BuyBtn", Shop + "BuyWindow/Buy/BuyBtn",
                Shop + "ScrollList/0/BuyBtn", Shop + "BuyWindow/Buy/BuyBtn", "PalaceTreasureIntegralShopWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // Five digs a day: ten at once are refused; without a token the player is offered to buy one.
            Assert.Contains("Lbl_Content(Clone): Ten digs need ten digs left today.", log);
            Assert.Contains("Start: request /game/active_port/buy_seek_token", log);
            Assert.Contains("Start: request /game/active_port/seek_precious", log);
            // 30 points and 10 for the dig: the 100-point goods are refused, the 20-point ones bought.
            Assert.Contains("Lbl_Content(Clone): Not enough points.", log);
            Assert.Contains("Start: request /game/active_port/score_shop", log);
            Assert.Contains(Shop + "OwnIntegral: Points: 20", log);
            Assert.Contains(Shop + "ScrollList/0/Limit: 2 left", log);
        }
    
        [Fact]
        public void KnightGloryPaysTheSalaryOnceAndItsTasksGiveFeats()
        {
            const string Glory = "KnightGloryWindow/Content/";
            const string Tasks = "KnightGloryTaskWindow/Content/ScrollList/";
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/RoleView/head/btn", "PlayerInfoWindow/Window#/Lord/Honour/Btn_Honour", "KnightGloryWindow?",
                Glory + "LeftDown/GetBtn", Glory + "LeftDown/GetBtn", "PopWindow/root/Op/Btn_Sure", Glory + "Right/GotoBtn", "KnightGloryTaskWindow?", Tasks + "0/Btns/GetBtn", "KnightGloryWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // A knight: the baron's 500 feats ahead.
            Assert.Contains(Glory + "Middle/PosTittle: Knight", log);
            Assert.Contains(Glory + "Middle/Sld_Exp/Exp: 0/500", log);
            Assert.Contains("Start: request /game/official/get_award", log);
            Assert.Contains("Start: pop-up: PopWindow/root/Lbl_Content: You have taken today's salary.", log);
            Assert.Contains(Tasks + "0/Des: Gather wood 3 times.", log);
            Assert.Contains(Tasks + "1/Sld_Exp/Exp: 1/5", log);
            // The gathering task's 50 feats.
            Assert.Contains(Glory + "Middle/Sld_Exp/Exp: 50/500", log);
        }
    
        [Fact]
        public void TheFormationsStoryPlaysOnceAndIsSaved()
        {
            // scout has not seen the story of level 301's formation (hero has); its bubbles show
            // as the window's timers let them (the reads wait for them).
            const string Story = "StoryPlayWindow";
            string log = StartFixture.Play("scout", TaskBtn, "TaskSystemWindow/TaskPanel/TaskShowNode/ScrollList/1", "TaskSystemWindow/AwardPanel/awardBtns/GoToBtn",
                "LevelWindow/fbdi/lastRoot/levelRoot/301/icon", "LevelDetailWindow/root/Window#/FightBtn", Story + "?", Story + "?", Story + "?", Story + "/NextBtn", Story + "?", Story + "?",
                Story + "/NextBtn", "LevelFormationView/closeBtn", "LevelDetailWindow/root/Window#/FightBtn", "LevelFormationView?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("StoryTalkItem/LeftRoot/Content: The watch tower is held by bandits, commander.", log);
            Assert.Contains("StoryTalkItem/RightRoot/Name: Commander", log);
            // Saved once: the formation opened again plays no story.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "request /game/drama/set_drama"));
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "window open: StoryPlayWindow"));
        }

        [Fact]
        public void ACameraCullingMaskActionSavedAsARowReloadsAsItself()
        {
            // A story's culling-mask action (layers 0 and 5) written out is a StoryDataConfig row;
            // read back, the row makes the same action.
            CamCCMStroySample sample = new CamCCMStroySample();
            sample.Parse(9101, "0.5|-1|0,5");
            HonorCore.Config.ConfigManager.Instance.ImportStrInfo<StoryDataConfig>("id\tSampleType\tValue\n" + sample.Serialize());

            StoryAction action = StoryPlayManager.CreateAction(HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<StoryDataConfig>(9101));
            Assert.IsType<CamCCMAction>(action);
        }

        [Fact]
        public void AFormationGuidesDragHintGoesWithTheGuide()
        {
            // The formation guide's step: its hint effect drags the guide's hero toward place 0;
            // the guide ended before the hero is dropped takes the effect away.
            string log = StartFixture.Play("hero", "Background@zhucheng_scene_Combined(Clone)/devel/10301", "LevelWindow/fbdi/lastRoot/levelRoot/302/icon",
                "LevelDetailWindow/root/Window#/FightBtn", "LevelFormationView?");
            Assert.Equal(0, StartFixture.LastExit);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TriggerGuideWindow);
            Assert.True(StartFixture.RunUntil(() => TriggerGuideWindow.Instance != null));
            // Hero 201 is the guide's hero (GlobalConfig 139); the step's effect and place 0.
            HonorCore.Config.ConfigManager.Instance.ImportStrInfo<GlobalConfig>("id\tvalue\tdesc\n139\t201\tthe formation guide's hero");
            HonorCore.Config.ConfigManager.Instance.ImportStrInfo<GuideActionConfig>("id\tConditionId\tAction\tParam\tIsForce\tIsTransparent\tNoteId\n"
                + "9101\t[]\tUseHeroAction\t[[\"Effect/UI/guide_drag\"],[\"0\"]]\ttrue\ttrue\t0");
            GuideAction action = GuideAction.Creat(9101);

            Assert.True(action.Execute());
            UnityEngine.EngineLoop.Frame();
            Assert.NotNull(GameObject.Find("guide_drag"));
            action.Dispose();
            UnityEngine.EngineLoop.Frame();
            Assert.Null(GameObject.Find("guide_drag"));
        }

        [Fact]
        public void ARolesNoviceGuideTalksThroughItsStepsAndSavesEach()
        {
            // The guide runs where the game teaches (the host's --teach: Main.IsShowTeach, as its
            // scene has it); the player's data holds the guide's step 10. The server's log: each step saved.
            TextWriter console = Console.Out;
            StringWriter server = new StringWriter();
            Console.SetOut(server);
            try
            {
                string log = StartFixture.Play("--teach", "hero", "TriggerGuideTalkWindow?", "TriggerGuideTalkWindow/root", "TriggerGuideTalkWindow?", "TriggerGuideTalkWindow/root", "TriggerGuideTalkWindow?", "TriggerGuideTalkWindow/root");
                Assert.Contains("TriggerGuideTalkWindow/root/leftContent/value: Welcome to your city, commander.", log);
                Assert.Contains("TriggerGuideTalkWindow/root/leftContent/value: Your tasks wait in the bar below.", log);
                // The first action done (its step 11 saved), the second action talks on the right.
                Assert.Contains("TriggerGuideTalkWindow/root/RightContent/value: Claim a task once it is done.", log);
                Assert.Contains("Start: window closed: TriggerGuideWindow", log);
                Assert.False(TriggerGuideModel.Instance.IsInGuide);
                Assert.Equal(12, PlayerModel.Inst.guideStep);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal(2, server.ToString().Split("GameServer: /game/drama/set_newbie_guide -> ok").Length - 1);
        }

        [Fact]
        public void TheGuildListsTriggerGuideTalksOnceAndIsSaved()
        {
            // mentor has ended the novice guide and has no guild: the guild button opens the guild
            // list, whose guide (5400) talks; the list opened again shows no guide.
            const string GuildBtn = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/guildBtn";
            TextWriter console = Console.Out;
            StringWriter server = new StringWriter();
            Console.SetOut(server);
            try
            {
                string log = StartFixture.Play("--teach", "mentor", GuildBtn, "TriggerGuideTalkWindow?", "TriggerGuideTalkWindow/root", "TriggerGuideTalkWindow?", "TriggerGuideTalkWindow/root",
                    "key:Escape", GuildBtn, "JoinSociatyWindow?");
                Assert.Contains("TriggerGuideTalkWindow/root/leftContent/value: Guilds stand together, commander.", log);
                Assert.Contains("TriggerGuideTalkWindow/root/leftContent/value: Join one to share its help.", log);
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "window open: TriggerGuideWindow"));
                Assert.Contains("JoinSociatyWindow/Panel0/ScrollList/2/name: [RFX]Red Foxes", log.Substring(log.LastIndexOf("window open: JoinSociatyWindow")));
                Assert.True(TriggerGuideModel.Instance.IsDidGuideById(5400));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("GameServer: /game/drama/set_guide -> ok", server.ToString());
        }

        [Fact]
        public void ARolePastTheNoviceGuideLogsInWhereTheGameTeaches()
        {
            // regular has ended the novice guide and done none of the trigger guides (the map's,
            // the dragon crystal's), whose steps the tables don't hold: none starts, and the main
            // page opens.
            string log = StartFixture.Play("--teach", "regular", "TS_MainPage?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("TS_MainPage/MainView_HideNode/RoleView/head/lv: Lv.5", log);
            Assert.False(TriggerGuideModel.Instance.IsInGuide);
        }

        [Fact]
        public void TheVipGiftsSellTheReachedLevelsGiftAndSendTheOthersToRecharge()
        {
            const string Gifts = "VipGiftView/Window#/Panel/DataList/";
            string log = StartFixture.Play("hero", ActivityBtn, "ActivityWindow?", "ActivityWindow/root/tabList/ScrollList/8", "VipGiftView?", Gifts + "0/SureBtn", "GetAwardWindow?",
                "VipGiftView?", Gifts + "0/SureBtn", "VIPView?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(Gifts + "0/Title/Text: VIP 0 gift", log);
            Assert.Contains(Gifts + "0/SureBtn/Cost/now: 10Diamonds", log);
            Assert.Contains(Gifts + "1/SureBtn/Text: " + Lang.get("Common_Recharge"), log);
            Assert.Contains("Start: request /game/shop/buy_use", log);
            Assert.Contains("GetAwardWindow/Content/CommonItem/nameBG/Text: Wood Crate", log);
            // Bought, the VIP 0 gift goes last; VIP 1's is above the player's level: the recharge page.
            string after = log.Substring(log.IndexOf("reply to /game/shop/buy_use"));
            Assert.Contains(Gifts + "2/Title/Text: VIP 0 gift", after);
            Assert.Contains("VIPView/root/TopBounding/Description/RechargeWriting: 100 diamonds", log);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "request /game/shop/buy_use"));
        }

        [Fact]
        public void KnightGlorysPostsListAroundThePlayersPost()
        {
            const string Posts = "Official2rdWindow/root/ScrollView/";
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/RoleView/head/btn", "PlayerInfoWindow/Window#/Lord/Honour/Btn_Honour",
                "KnightGloryWindow/Content/LeftDown/Button", "Official2rdWindow?", Posts + "2/Attribute/AwardBtn", "CommonAwardCheckWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(Posts + "0/PosTittle: Squire", log);
            // The player is a Knight; the Baron is the next post, with its 2000 salary.
            Assert.Contains(Posts + "1/Hit/Text: " + Lang.get("Common_Current"), log);
            Assert.Contains(Posts + "2/PosTittle: Baron", log);
            Assert.Contains(Posts + "2/Down/Grid/CommonItem/bottonRightTextBG/Text: 2000", log);
            Assert.Contains("CommonAwardCheckWindow/Window#/ScrollRect_1/Content/CommonItem/bottonRightTextBG/Text: 5000", log);
        }

        [Fact]
        public void KnightGlorysNewPostPaysItsFirstAwardOnceThenShowsTheNextPosts()
        {
            const string Award = "KnightGloryWindow/Content/Middle/AwardBtn";
            string log = StartFixture.Play("promoted", "TS_MainPage/MainView_HideNode/RoleView/head/btn", "PlayerInfoWindow/Window#/Lord/Honour/Btn_Honour", "KnightGloryWindow?",
                Award, "GetAwardWindow?", "KnightGloryWindow?", Award, "CommonAwardCheckWindow?", "wait:3", "TS_MainPage?");

            Assert.Equal(0, StartFixture.LastExit);
            // promoted is a Knight paid only the Squire's award: the Knight's 2000 wood and 1000 gold.
            Assert.Contains(Award + "/Text: Knight", log);
            Assert.Contains("GetAwardWindow/Content/CommonItem/nameBG/Text: Wood", log);
            Assert.Contains("GetAwardWindow/Content/CommonItem/nameBG/Text: Gold", log);
            Assert.Contains("Res2/text_num: <color=#ffffffff>6000</color>", log);
            Assert.Contains("Res4/text_num: <color=#ffb56cff>5000</color>", log);
            // Paid, the button shows the Baron's award and sends nothing more.
            Assert.Contains(Award + "/Text: Baron", log);
            Assert.Contains("CommonAwardCheckWindow/Window#/ScrollRect_1/Content/CommonItem/bottonRightTextBG/Text: 5000", log);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "request /game/official/get_first_award"));
        }

        [Fact]
        public void AGuildTownsPatrolIsSentUntilTheDaysPatrolsAreUsed()
        {
            const string Pos = "MapViewPage/MainView_NoHide/top/Pos/";
            const string Town = "MapTownTaskWindow/Confirm/";
            string[] open = { "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/mapViewBtn", Pos + "InputX=88", Pos + "InputY=92", Pos + "locateBtn",
                "FunctionCircle?", "Background/@640,360", "Background/@640,360", "FunctionCircle/BtnS/3/3", "MapTownTaskWindow?", Town + "Patrol/PartolBtn" };
            string log = StartFixture.Play(new[] { "reeve" }.Concat(open).Concat(new[] { "SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure",
                "MapViewPage/MainView_HideNode/TS_MainButtomView/LeftView/QuikQueuePanel/0", "WarInfoWindow?" }).ToArray());

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(Town + "Patrol/PartolBtn/number: Patrols left today: 2/2", log);
            Assert.Contains(Town + "TopPanel2/ListTip: Armies on patrol: 0/5", log);
            Assert.Contains("Start: request /game/look_march", log);
            Assert.Contains("Start: window closed: MapTownTaskWindow", log);
            Assert.Contains("position/value: 88,92", log.Substring(log.IndexOf("push map_state")));

            // warden has used both of today's patrols: refused before a formation is chosen.
            log = StartFixture.Play(new[] { "warden" }.Concat(open).ToArray());
            Assert.Contains(Town + "Patrol/PartolBtn/number: Patrols left today: 0/2", log);
            Assert.Contains("Lbl_Content(Clone): " + Lang.get("MapTownTeamPatrol_Desc_4"), log);
            Assert.DoesNotContain("window open: FormationWindow", log);
        }
    }
}
