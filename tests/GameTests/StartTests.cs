using System.Linq;
using GameLib;
using HonorCore.Net;
using Xunit;

namespace GameTests
{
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
        private static bool MainPageOpen()
        {
            return ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.TS_MainPage);
        }

        [Fact]
        public void BootOpensTheLoginPageWithTheServerList()
        {
            StartFixture.BootToLogin();

            // Server 2 (open, new and hot) ranks before servers 3 and 1 and is chosen, as no server was
            // used before.
            Assert.Equal(new[] { 2, 3, 1 }, LoginModel.Inst.ServerList.Select(s => s.sid).ToArray());
            Assert.Equal(2, LoginModel.Inst.NearList[0].sid);
            Assert.Equal("Server 2", StartFixture.LoginPage().Find("root/SeverSelector/LeftRegionNameWriting").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void AnAccountWithARoleReachesTheMainPage()
        {
            StartFixture.BootToLogin();
            StartFixture.Login("hero");

            Assert.True(StartFixture.RunUntil(MainPageOpen), "the main page did not open");
            Assert.Equal("Commander", PlayerModel.Inst.Nickname);
            Assert.Equal(5, PlayerModel.Inst.Lv);
            Assert.Equal(new[] { 1, 2 }, ActivityModel.Inst.RewardTheTroopsList.ToArray());
        }

        [Fact]
        public void AnAccountWithoutARoleCreatesOneThenReachesTheMainPage()
        {
            StartFixture.BootToLogin();
            StartFixture.Login("newbie");

            Assert.True(StartFixture.RunUntil(() => StartFixture.IsStarted(Def.eWindowType.RoleSelectPage)), "the role-select page did not open");
            // The main page opens only once /game/create_role and /game/role/get_castle_point succeeded.
            StartFixture.Press(Def.eWindowType.RoleSelectPage, "Btn_Sure");
            Assert.True(StartFixture.RunUntil(MainPageOpen), "the main page did not open");
            Assert.False(ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.RoleSelectPage));
            Assert.Equal("Commander", PlayerModel.Inst.Nickname);
        }

        [Fact]
        public void AnEmptyAccountNameIsRefused()
        {
            StartFixture.BootToLogin();
            StartFixture.Login("");

            Assert.True(StartFixture.RunUntil(() => StartFixture.PopText() != null));
            Assert.Equal(Lang.get("Tips_LoginName"), StartFixture.PopText());
            Assert.Empty(ConnectManager.Instance().factory.connectArray);
        }

        [Fact]
        public void AServerThatIsNotOpenIsRefused()
        {
            StartFixture.BootToLogin("1");
            StartFixture.Login("hero");

            Assert.True(StartFixture.RunUntil(() => StartFixture.PopText() != null));
            Assert.Equal(Lang.get("Common_weihu2"), StartFixture.PopText());
            Assert.Empty(ConnectManager.Instance().factory.connectArray);
        }

        [Fact]
        public void AnotherDataVersionDisconnects()
        {
            StartFixture.BootToLogin();
            StartFixture.Login("oldclient");

            Assert.True(StartFixture.RunUntil(() => StartFixture.PopText() != null));
            Assert.Equal(Lang.get("Common_Net_Tips4", "0.9.0", "1.0.0"), StartFixture.PopText());
            Assert.Empty(ConnectManager.Instance().factory.connectArray);
            Assert.False(GameNetBase.isLogin);
        }
    
        [Fact]
        public void TheMainPageShowsTheLevelAndResourcesOfGetUser()
        {
            string log = StartFixture.Play("hero", "TS_MainPage?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("TS_MainPage/MainView_HideNode/RoleView/head/lv: Lv.5", log);
            Assert.Contains("ResTitleView/Res2/text_num: <color=#ffffffff>5000</color>", log);
            Assert.Contains("ResTitleView/Res4/text_num: <color=#ffffffff>3000</color>", log);
        }

        [Fact]
        public void AStepOnAPathThatIsNotThereEndsTheRun()
        {
            string log = StartFixture.Play("hero", "TS_MainPage/nothing/here", "TS_MainPage?");

            Assert.Equal(1, StartFixture.LastExit);
            Assert.EndsWith("Start: step TS_MainPage/nothing/here: no nothing/here shown in TS_MainPage", log.Trim());
        }
    }
}
