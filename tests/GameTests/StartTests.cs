/*
 * Drives the game from boot through login to the main page, and checks the step runner
 * StartFixture.Play itself: missing paths, waits, drags and key presses. Some tests call
 * BootToLogin, Login, Press and RunUntil directly, letting the game run until a condition holds;
 * others give Play a step list and search its log. The lost-connection tests stop the server and
 * hook ConnectManager's events. Both undo this in finally blocks, because the server and the event
 * list are shared with every later test.
 */
using System.Collections.Generic;
using System.Linq;
using GameLib;
using HonorCore.Enent;
using HonorCore.Net;
using HonorCore.Net.Erl;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// DisableParallelization keeps this collection, which holds this class and SocialTests, from
    /// running alongside other collections; tests within one collection always run one at a time.
    /// </summary>
    [CollectionDefinition("Start", DisableParallelization = true)]
    public class StartCollection
    {
    }

    /// <summary>
    /// The start: Main boots to the login page, and an account logs in against the game-server
    /// stand-in (stubs/GameServer, its replies.txt).
    /// </summary>
    [Collection("Start")]
    public class StartTests
    {
        /// <summary>
        /// The main page is open and its city loaded (no loading window): a run cut off while the
        /// city still loads would leave its loading to the next run.
        /// </summary>
        private static bool MainPageOpen()
        {
            // GameObject.Find finds only active objects, so the city counts as loaded once no
            // active LoadingWindow object is left.
            return StartFixture.IsStarted(Def.eWindowType.TS_MainPage) && UnityEngine.GameObject.Find(Def.eWindowType.LoadingWindow.ToString()) == null;
        }

        [Fact]
        public void BootOpensTheLoginPageWithTheServerList()
        {
            // With no argument, the boot leaves the server choice to the client (server 2 here).
            StartFixture.BootToLogin();

            // Server 2 (open, new and hot) ranks before servers 3 and 1 and is chosen, as no server was
            // used before.
            Assert.Equal(new[] { 2, 3, 1 }, LoginModel.Inst.ServerList.Select(s => s.sid).ToArray());
            // The chosen server heads NearList.
            Assert.Equal(2, LoginModel.Inst.NearList[0].sid);
            // The login page's selector names the chosen server.
            Assert.Equal("Server 2", StartFixture.LoginPage().Find("root/SeverSelector/LeftRegionNameWriting").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void AnAccountWithARoleReachesTheMainPage()
        {
            StartFixture.BootToLogin();
            StartFixture.Login("hero");

            // RunUntil returns false when the condition never holds, and the assert then fails
            // with the given message.
            Assert.True(StartFixture.RunUntil(MainPageOpen), "the main page did not open");
            Assert.Equal("Commander", PlayerModel.Inst.Nickname);
            Assert.Equal(5, PlayerModel.Inst.Lv);
            // Read from the models after login: these values come from the login replies.
            Assert.Equal(new[] { 1, 2 }, ActivityModel.Inst.RewardTheTroopsList.ToArray());
        }

        [Fact]
        public void AnAccountWithoutARoleCreatesOneThenReachesTheMainPage()
        {
            StartFixture.BootToLogin();
            StartFixture.Login("newbie");

            // newbie has no role, so the login ends on the role-select page rather than the main
            // page.
            Assert.True(StartFixture.RunUntil(() => StartFixture.IsStarted(Def.eWindowType.RoleSelectPage)), "the role-select page did not open");
            // The main page opens only once /game/create_role and /game/role/get_castle_point succeeded.
            StartFixture.Press(Def.eWindowType.RoleSelectPage, "Btn_Sure");
            Assert.True(StartFixture.RunUntil(MainPageOpen), "the main page did not open");
            // The role-select page is closed once the main page is up.
            Assert.False(ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.RoleSelectPage));
            Assert.Equal("Commander", PlayerModel.Inst.Nickname);
        }

        [Fact]
        public void ARoleMadeWhoseCastlePointIsRefusedAsksForItAgainAtTheNextPress()
        {
            // homeless gets a refusal pop-up at login, which is closed with Btn_Sure; the
            // role-select Btn_Sure is then pressed again.
            string log = StartFixture.Play("homeless", "PopWindow/root/Op/Btn_Sure", "RoleSelectPage/Btn_Sure", "PopWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // The role is made once; the press after the refusal asks for the castle point again.
            Assert.Equal(1, log.Split('\n').Count(l => l.Contains("Start: request /game/create_role")));
            // Two born_point_error replies, one for each attempt, against one create_role: the
            // second press asks only for the castle point.
            Assert.Equal(2, log.Split('\n').Count(l => l.Contains("Start: error reply: born_point_error")));
        }

        [Fact]
        public void AnEmptyAccountNameIsRefused()
        {
            StartFixture.BootToLogin();
            StartFixture.Login("");

            // The refusal is a pop-up text and comes before any connection, so the connection list
            // stays empty.
            Assert.True(StartFixture.RunUntil(() => StartFixture.PopText() != null));
            Assert.Equal(Lang.get("Tips_LoginName"), StartFixture.PopText());
            Assert.Empty(ConnectManager.Instance().factory.connectArray);
        }

        [Fact]
        public void AServerThatIsNotOpenIsRefused()
        {
            // Server 1 is chosen at boot; the server list shows it as not open.
            StartFixture.BootToLogin("1");
            StartFixture.Login("hero");

            Assert.True(StartFixture.RunUntil(() => StartFixture.PopText() != null));
            Assert.Equal(Lang.get("Common_weihu2"), StartFixture.PopText());
            // No connection is made to a server that is not open.
            Assert.Empty(ConnectManager.Instance().factory.connectArray);
        }

        [Fact]
        public void AnotherDataVersionDisconnects()
        {
            StartFixture.BootToLogin();
            // oldclient's data version does not match the server's, so the login is cut off.
            StartFixture.Login("oldclient");

            Assert.True(StartFixture.RunUntil(() => StartFixture.PopText() != null));
            // The tip names the two versions.
            Assert.Equal(Lang.get("Common_Net_Tips4", "0.9.0", "1.0.0"), StartFixture.PopText());
            Assert.Empty(ConnectManager.Instance().factory.connectArray);
            // The mismatch leaves the game logged out, and its connection is closed.
            Assert.False(GameNetBase.isLogin);
        }
    
        [Fact]
        public void TheMainPageShowsTheLevelAndResourcesOfGetUser()
        {
            string log = StartFixture.Play("hero", "TS_MainPage?");

            Assert.Equal(0, StartFixture.LastExit);
            // The level and resources read here are the baseline other tests compare against, such
            // as gold 5000 and wood 3000.
            Assert.Contains("TS_MainPage/MainView_HideNode/RoleView/head/lv: Lv.5", log);
            // Res1 the diamonds (rmb), Res2 the gold (money), Res4 the wood.
            Assert.Contains("ResTitleView/Res1/text_num: <color=#ffffffff>100</color>", log);
            Assert.Contains("ResTitleView/Res2/text_num: <color=#ffffffff>5000</color>", log);
            Assert.Contains("ResTitleView/Res4/text_num: <color=#ffffffff>3000</color>", log);
        }

        [Fact]
        public void AStepOnAPathThatIsNotThereEndsTheRun()
        {
            // The bad path ends the run at once, so the 'TS_MainPage?' step after it never runs.
            string log = StartFixture.Play("hero", "TS_MainPage/nothing/here", "TS_MainPage?");

            Assert.Equal(1, StartFixture.LastExit);
            Assert.EndsWith("Start: step TS_MainPage/nothing/here: no nothing/here shown in TS_MainPage", log.Trim());
        }

        [Fact]
        public void AWaitRunsTheGameOnForItsSecondsAndAWaitWithoutThemEndsTheRun()
        {
            // The first run waits 1.5 s before reading the main page; the second run does the same
            // without the wait.
            StartFixture.Play("hero", "wait:1.5", "TS_MainPage?");
            // The assert takes each reading as the length of the run just played, as its message
            // says.
            float waited = UnityEngine.Time.realtimeSinceStartup;
            StartFixture.Play("hero", "TS_MainPage?");
            Assert.Equal(0, StartFixture.LastExit);
            // The run with the wait must be at least 1.4 s longer, which leaves 0.1 s of slack
            // under the 1.5 s wait.
            Assert.True(waited - UnityEngine.Time.realtimeSinceStartup >= 1.4f, "the run with the wait took " + waited + " s, the one without " + UnityEngine.Time.realtimeSinceStartup + " s");

            // A wait whose value is not a number ends the run with exit 1.
            string log = StartFixture.Play("hero", "wait:soon");
            Assert.Equal(1, StartFixture.LastExit);
            Assert.EndsWith("Start: step wait:soon: not a number of seconds", log.Trim());
        }
    
        [Fact]
        public void ADraggedHeroIsDroppedOnAPalacePlaceAndAButtonCantBeDragged()
        {
            // The steps shared by both runs: open the palace building, its function button, and
            // the first palace item.
            string[] palace = { "hero", "Background@zhucheng_scene_Combined(Clone)/devel/10201", "BuildingFunctionCircle/BtnS/2/Btn(Clone)", "HeroPalaceWindow/Content/ScrollView/ScrollRoot/0/HeroPalaceItem" };
            // 'a>b' drags a onto b: here a hero head from the list onto palace position 1, which
            // sends change_group_card.
            string log = StartFixture.Play(palace.Concat(new[] { "HeroPalaceInfoWindow/Content/HeadList/ScrollList/Content/1>HeroPalaceInfoWindow/Content/PosRoot/1/HeroPalaceDropItem" }).ToArray());
            Assert.Contains("Start: HeroPalaceInfoWindow: Content/HeadList/ScrollList/Content/1 dragged to", log);
            Assert.Contains("Start: request /game/card_hall_port/change_group_card", log);

            // The same drag from the close button fails, since the button can't be dragged, and
            // ends the run with 1.
            log = StartFixture.Play(palace.Concat(new[] { "HeroPalaceInfoWindow/Content/Btn_Close>HeroPalaceInfoWindow/Content/PosRoot/1/HeroPalaceDropItem" }).ToArray());
            Assert.Equal(1, StartFixture.LastExit);
            Assert.EndsWith("Start: step HeroPalaceInfoWindow/Content/Btn_Close>HeroPalaceInfoWindow/Content/PosRoot/1/HeroPalaceDropItem: Content/Btn_Close in HeroPalaceInfoWindow can't be dragged", log.Trim());
        }

        [Fact]
        public void ALostConnectionGivesTheNetTipAndReconnectsOnceTheServerIsBack()
        {
            // With no steps, Play only logs in, leaving the game on the main page for the direct
            // presses below.
            StartFixture.Play("hero");
            List<int> loginTypes = new List<int>();
            // Collects the login_type of every /game/user_login request sent from here on; the
            // first login, made before the hook, is not counted.
            EventCallBack onAccess = e =>
            {
                ErlKVMessage request = (ErlKVMessage)e[0];
                if (request.Cmd == "/game/user_login")
                {
                    loginTypes.Add(int.Parse(request.GetValue("login_type").GetValueString()));
                }
            };
            ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.Access, onAccess);
            try
            {
                // The server is stopped after login, so the next request finds no server.
                StartFixture.StopServer();
                // The guild button asks the server for the members; no reply comes, and the net
                // tips try to connect again, then ask the player.
                StartFixture.Press(Def.eWindowType.TS_MainPage, "MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/guildBtn");
                Assert.True(StartFixture.RunUntil(() => StartFixture.PopText() != null), "no net tip");
                Assert.Equal(Lang.get("Common_Net_Tips3"), StartFixture.PopText());
                // No user_login request went out while the server was down.
                Assert.Empty(loginTypes);

                StartFixture.StartServer();
                // Btn_Sure on the net tip reconnects. The guild view opening shows the pending
                // request was answered after the new login.
                StartFixture.Press(Def.eWindowType.PopWindow, "root/Op/Btn_Sure");
                Assert.True(StartFixture.RunUntil(() => StartFixture.IsStarted(Def.eWindowType.SociatySystemView)), "the request was not answered after the reconnect");
                // Exactly one re-login, of login type 1.
                Assert.Equal(new[] { 1 }, loginTypes.ToArray());
            }
            finally
            {
                // Removes the hook and starts the server again, so later tests find the server up
                // and no stray handler even if an assert here failed.
                ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.Access, onAccess);
                StartFixture.StartServer();
            }
        }
    
        [Fact]
        public void AnotherServerIsChosenInTheListAndLoggedInTo()
        {
            // The steps log in themselves. The server list order is 2, 3, 1, so AllServer/1 is
            // server 3, which is then confirmed and logged in to with hero.
            string log = StartFixture.Play("TS_LoginPage/root/SeverSelector", "ServerListWindow/root/LeftBounding/AllServer/1", "ServerListWindow/root/Ensure",
                "TS_LoginPage?", "TS_LoginPage/root/InputID=hero", "TS_LoginPage/root/StartGameBtn", "TS_MainPage?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("TS_LoginPage/root/SeverSelector/LeftRegionNameWriting: Server 3", log);
            Assert.Contains("Start: window open: TS_MainPage", log);
            // HistoryServer holds used servers split by '+', and the last one used (3) comes
            // first.
            Assert.Equal("3", UnityEngine.PlayerPrefs.GetString("HistoryServer").Split('+')[0]);
        }

        [Fact]
        public void EscapeClosesTheTopWindowThenAsksBeforeQuitting()
        {
            // Escape closes the server list. On the main page, the first Escape's quit pop-up is
            // cancelled and the second is confirmed.
            string log = StartFixture.Play("TS_LoginPage/root/SeverSelector", "key:Escape", "TS_LoginPage/root/InputID=hero", "TS_LoginPage/root/StartGameBtn",
                "TS_MainPage?", "key:Escape", "PopWindow/root/Op/Btn_Cancel", "key:Escape", "PopWindow/root/Op/Btn_Sure");

            // Carriage returns are taken out so the two adjacent log lines match on either line
            // ending.
            Assert.Contains("Start: key Escape pressed\nStart: window closed: ServerListWindow", log.Replace("\r", ""));
            // Splitting on the pop-up text gives one more piece than there are matches: two quit
            // pop-ups, one for each Escape on the main page.
            Assert.Equal(2, log.Split("pop-up: PopWindow/root/Lbl_Content: " + Lang.get("Common_exitGame")).Length - 1);
            Assert.EndsWith("Start: the game quit", log.Trim());
        }

        [Fact]
        public void TheServersNoticesShowAsATipAndOpenTheNoticeBoard()
        {
            // notice's login brings the notice board; its close is logged after the maintenance
            // tip.
            string log = StartFixture.Play("notice", "ServerNoticeWindow?", "ServerNoticeWindow/Window#/closeBtn");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("Start: tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): " + Lang.get("Notice_Maintenance"), log);
            Assert.Contains("Start: window closed: ServerNoticeWindow", log);
        }

        [Fact]
        public void ALostConnectionAnsweredWithCancelLeadsBackToTheLoginPage()
        {
            const string Guild = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/guildBtn";
            // The server goes once the mail window's reports are answered: the guild's request
            // after it finds the server gone.
            EventCallBack onReply = e =>
            {
                if (((ErlKVMessage)e[0]).Cmd == "/game/report/get_reports")
                {
                    StartFixture.StopServer();
                }
            };
            ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.Receive, onReply);
            try
            {
                // Opens the mail window, which sends get_reports, then closes it with Escape; the
                // guild press then finds no server.
                string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/ChatView/Button", "key:Escape", Guild,
                    "PopWindow/root/Op/Btn_Cancel", "TS_LoginPage?");

                // Cancel logs out (Main.ReleaseGame): the unanswered request is dropped, and the
                // login page is read.
                Assert.True(StartFixture.LastExit == 0, log);
                Assert.Contains("pop-up: PopWindow/root/Lbl_Content: " + Lang.get("Common_Net_Tips3"), log);
                // The substring starts after the cancel, so the server name comes from the login
                // page shown after logging out, not from the first login.
                Assert.Contains("TS_LoginPage/root/SeverSelector/LeftRegionNameWriting: Server 2", log.Substring(log.IndexOf("Btn_Cancel pressed")));
                Assert.False(GameNetBase.isLogin);
            }
            finally
            {
                // Removes the hook and starts the server again whether or not the run passed.
                ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.Receive, onReply);
                StartFixture.StartServer();
            }
        }

        [Fact]
        public void ALevelAwardBelowTheRolesLevelPopsUpItsAwardsAtLogin()
        {
            // The level-up window is read, the game runs 2 s, and then the window is tapped and
            // the main page read.
            string log = StartFixture.Play("climber", "UserLvUpWindow?", "wait:2", "UserLvUpWindow/", "TS_MainPage?");

            Assert.Equal(0, StartFixture.LastExit);
            // Awarded last at level 4, the level 5 role asks for its awards once the main page is up.
            Assert.Contains("Start: request /game/role/get_level_award", log);
            Assert.Contains("UserLvUpWindow/Bg/LvShowNode/oldLv: 4", log);
            Assert.Contains("UserLvUpWindow/Bg/LvShowNode/nowLv: 5", log);
            Assert.Contains("UserLvUpWindow/Bg/AwardPanel/Content/0/nameBG/Text: Gold", log);
            // The second award's amount is 800.
            Assert.Contains("UserLvUpWindow/Bg/AwardPanel/Content/1/bottonRightTextBG/Text: 800", log);
            // Tapped after its two seconds, it closes; the awards are the player's.
            Assert.Contains("Start: window closed: UserLvUpWindow", log);
            // Wood reads 3000 at login, so 3800 is the 800 award added once the window closes.
            Assert.Contains("ResTitleView/Res4/text_num: <color=#ffffffff>3800</color>", log);
        }

        [Fact]
        public void ARolePastTheGuideGetsItsVipPointsOfTheDaysInARow()
        {
            // regular is past the guide and logged in on its third day in a row.
            string log = StartFixture.Play("regular", "VIPAutoAddExpWindow?", "VIPAutoAddExpWindow/root/Background/Close");

            Assert.Equal(0, StartFixture.LastExit);
            // Day 2 gives 20 points, day 3 30 (AutoAddExpConfig).
            Assert.Contains("Start: request /game/vip/get_vip_count", log);
            // Day 2's 20 points, the days-in-a-row count of 2, and day 3's 30 fill the window's
            // three texts.
            Assert.Contains("VIPAutoAddExpWindow/root/Content/Text1: " + Lang.get("Vip_Tip19", 20), log);
            Assert.Contains("VIPAutoAddExpWindow/root/Content/Text2: " + Lang.get("Vip_Tip20", 2), log);
            Assert.Contains("VIPAutoAddExpWindow/root/Content/Text3: " + Lang.get("Vip_Tip21", 30), log);
            Assert.Contains("Start: window closed: VIPAutoAddExpWindow", log);
            // The day 2 points, 20, are added to the VIP experience.
            Assert.Equal(20, PlayerModel.Inst.VipExp);
        }

        [Fact]
        public void MidnightTurnsTheDayForARolePlayingPastIt()
        {
            // Opens level 302's detail, waits 25 s, and reads the detail again; 23:59:35 plus 25 s
            // is exactly midnight.
            string log = StartFixture.Play("nightowl", "Background@zhucheng_scene_Combined(Clone)/devel/10301", "LevelWindow/fbdi/lastRoot/levelRoot/302/icon",
                "LevelDetailWindow?", "wait:25", "LevelDetailWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // Logged in at 23:59:35 with level 302's 3 fights of the day spent; at midnight they
            // come back and the new day's draws are asked for (answered: no pop-up).
            int midnight = log.IndexOf("Start: waiting 25 s");
            Assert.Contains("FightNum: <color=#ff4848ff>0</color>/3", log.Substring(0, midnight));
            Assert.Contains("Start: request /game/lucky_draw/get_info", log.Substring(midnight));
            Assert.Contains("FightNum: <color=#ffffffff>3</color>/3", log.Substring(midnight));
            // The new day's request is answered, so no pop-up appears anywhere in the run.
            Assert.DoesNotContain("pop-up", log);
        }
    }
}
