using GameLib;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// The guild, played from the main page's guild button against the game-server stand-in:
    /// "hero" leads the guild Iron Wolves, "loner" is in none, "founder" founds one.
    /// </summary>
    [Collection("Start")]
    public class GuildTests
    {
        private const string GuildBtn = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/guildBtn";
        private const string Tip = "tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): ";

        [Fact]
        public void WithoutAGuildThePlayerSearchesAnswersInvitationsAndJoins()
        {
            string log = StartFixture.Play("loner", GuildBtn, "JoinSociatyWindow/Panel0/ScrollList/1/BtnApply",
                "JoinSociatyWindow/Panel0/search/Btn", "JoinSociatyWindow/Panel0/search/InputField=Hawks", "JoinSociatyWindow/Panel0/search/Btn", "JoinSociatyWindow?",
                "JoinSociatyWindow/Panel0/Grid/CheckInvatationBtn", "JoinSociatyWindow/Panel1/ScrollList/1/BtnRefuse", "JoinSociatyWindow/Panel1/ScrollList/0/BtnAgree", "SociatySystemView?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(Tip + "Only lords of level 10 or higher may join.", log);
            Assert.Contains(Tip + "Please enter a name.", log);
            Assert.Contains("JoinSociatyWindow/Panel0/ScrollList/0/name: [SHK]Silver Hawks", log);
            Assert.Contains(Tip + "Invitation declined.", log);
            Assert.Contains("SociatySystemView/root/Panel0/infoRoot/SociatyNameBg/SociatyName: [IWF]Iron Wolves", log);
            Assert.Contains("SociatySystemView/root/Panel0/infoRoot/SociatyMemberCount/Text: 4/30", log);
        }

        [Fact]
        public void AGuildIsFoundedOnlyWithAThreeLetterTagAndAFreeName()
        {
            string log = StartFixture.Play("founder", GuildBtn, "JoinSociatyWindow/Panel0/Grid/CreateBtn",
                "JoinSociatyWindow/Panel2/inputName/InputField=IronWolves", "JoinSociatyWindow/Panel2/inputSXName/InputField=IW", "JoinSociatyWindow/Panel2/built/Btn",
                "JoinSociatyWindow/Panel2/inputSXName/InputField=IWX", "JoinSociatyWindow/Panel2/built/Btn",
                "JoinSociatyWindow/Panel2/inputName/InputField=SteelBears", "JoinSociatyWindow/Panel2/inputSXName/InputField=SBR", "JoinSociatyWindow/Panel2/built/Btn", "SociatySystemView?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(Tip + "The tag needs 3 letters.", log);
            Assert.Contains("error reply: name_used", log);
            Assert.Contains(Tip + "Your guild is founded!", log);
            Assert.Contains("SociatySystemView/root/Panel0/infoRoot/SociatyNameBg/SociatyName: [SBR]SteelBears", log);
            Assert.Contains("SociatySystemView/root/Panel0/BtnRoot/BtnExit/Text: Disband", log);
        }

        [Fact]
        public void TheGuildPageShowsItsInfoHelpLogAndTheGuildRanking()
        {
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView?", "SociatySystemView/root/Panel0/infoRoot/infoBtn", "SociatyInfoHelpWindow?",
                "SociatySystemView/root/Panel0/Btns/BtnLog", "SociatyLogWindow?", "SociatySystemView/root/Panel0/Btns/BtnRank",
                "SociatyRankWindow/root/Panel/search/InputField=Crows", "SociatyRankWindow/root/Panel/search/Btn", "SociatyRankWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("infoRoot/SociatyLevel/Text: Lv.3", log);
            Assert.Contains("infoRoot/Sld_Exp/Exp: 50/300", log);
            Assert.Contains("infoRoot/SociatyLevel/SociatyAdvanceText: Fort", log);
            Assert.Contains("SociatyInfoHelpWindow/Window#/Panel/TextPrefab: Members donate resources", log);
            Assert.Contains("SociatyLogWindow/Window#/Panel/ScrollList/2/name: Brenna is now Marshal.", log);
            Assert.Contains(Tip + "No guild has that name.", log);
            Assert.Contains("SociatyRankWindow/root/Panel/ScrollList/0/name: Grey Owls", log);
            Assert.Contains("SociatyRankWindow/root/Panel/ScrollList/2/Power: <color=#73fb3eff>52000</color>", log);
        }

        [Fact]
        public void TheGuildRankingsAreAskedForByTheServersGuildRankTypes()
        {
            Assert.Equal(4, GameUtils.RankTypeSConvertToServerType(RankType.ArmyGroup, RankArmyGroupReferType.LV));
            Assert.Equal(5, GameUtils.RankTypeSConvertToServerType(RankType.ArmyGroup, RankArmyGroupReferType.Power));
            Assert.True(RankModel.Inst.IsSociatyType(GameUtils.RankTypeSConvertToServerType(RankType.ArmyGroup, RankArmyGroupReferType.TotalFightCapacity)));
        }
    }
}
