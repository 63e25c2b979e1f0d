using Xunit;

namespace GameTests
{
    /// <summary>
    /// The language tables: texts the code looks up by a literal key, or by a literal prefix and an
    /// enum's value or a table's entry, show as text, not as the key.
    /// </summary>
    [Collection("Start")]
    public class LanguageTests
    {
        private const string Tip = "Start: tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): ";

        private static string Play(params string[] steps)
        {
            string[] args = new string[steps.Length + 1];
            args[0] = "hero";
            steps.CopyTo(args, 1);
            string log = StartFixture.Play(args);
            Assert.True(StartFixture.LastExit == 0, log);
            return log;
        }

        [Fact]
        public void TheCityFormationsShowHeroesButtonTipsItsBothStates()
        {
            string log = Play("TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/formationBtn",
                "FormationWindow/FormationView/RightRoot/ShowHero/btn", "FormationWindow/FormationView/RightRoot/ShowHero/btn");

            Assert.Contains(Tip + "Heroes of the other formations are shown.", log);
            Assert.Contains(Tip + "Heroes of the other formations are hidden.", log);
        }

        [Fact]
        public void TheRankListsHelpTellsWhatTheChosenListRanksBy()
        {
            // RankHelpInfo_ and the RankPersonalReferType of the chosen tab.
            string log = Play("TS_MainPage/MainView_HideNode/RoleView/head/btn", "PlayerInfoWindow/Window#/Lord/BtnPanel/Btn_RankList",
                "RankListWindow/Window#/GridViewNode/InfoBtn", "RankListWindow?");

            Assert.Contains("RankListWindow/HelpDesc/View/Content: Ranks the players by the feats they won in battle.", log);
        }

        [Fact]
        public void TheDragonsAttributesPanelNamesEachAttributeAndItsSources()
        {
            // MagicDragon_Tittle_ and MagicDragon_Att_ and the attributes of GlobalConfig 78.
            string log = Play("TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/MagicDragonBtn", "wait:6",
                "MagicDragonView/Title/Attribute/Btn", "MagicDragonView?");

            const string Item = "MagicDragonView/Content/Right/GlobalPanel/GlobalAttributeInfo/grid/AttTittleItem(Clone)/";
            Assert.Contains(Item + "Tittle: Attack", log);
            Assert.Contains(Item + "Text: The defence all your dragons give", log);
            Assert.Contains(Item + "Tittle: Health", log);
            Assert.Contains(Item + "Content/attItem(Clone): Level and stars", log);
            Assert.Contains(Item + "Content/attItem(Clone): Badges and talents", log);
            Assert.Contains(Item + "end: Total", log);
        }
    }
}
