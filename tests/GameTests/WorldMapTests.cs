using Xunit;

namespace GameTests
{
    /// <summary>
    /// The world map (issue 15), played as a player does against the game-server stand-in: the
    /// castle of "hero" stands at (100,100), with two monsters, two resource points of the map's
    /// tile data, another player's city and a town near it.
    /// </summary>
    [Collection("Start")]
    public class WorldMapTests
    {
        private const string MapBtn = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/mapViewBtn";
        private const string CityBtn = "MapViewPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/mapViewBtn";
        private const string NearBtn = "MapViewPage/MainView_HideNode/UpMoveNode/nearBtn";

        [Fact]
        public void TheMapShowsWhatIsNearTheCastleThenTheWorldThenTheCity()
        {
            string log = StartFixture.Play("hero", MapBtn, NearBtn, "NearMapWindow?", "NearMapWindow/closeBtn/close",
                "MapViewPage/MainView_HideNode/UpMoveNode/RightTopView/miniMapBtn", "DetailMiniMapWindow/BtnInfo/WorldBtn", "MapWorldWindow?",
                "MapWorldWindow/BtnInfo/MainLandBtn", "DetailMiniMapWindow/CloseBtn", CityBtn, "TS_MainPage?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("Start: reply to /game/point_port/point_around", log);
            // The monsters of the radar, nearest first, with their level and distance.
            Assert.Contains("NearMapWindow/SrollLsit/0/Info/Name: Bandits", log);
            Assert.Contains("NearMapWindow/SrollLsit/0/Info/text_distance: 4 km", log);
            Assert.Contains("NearMapWindow/SrollLsit/1/Info/Name: Wolf Pack", log);
            Assert.Contains("NearMapWindow/SrollLsit/1/Lv/text: 2", log);
            Assert.Contains("Start: reply to /game/point_port/get_map_info", log);
            Assert.Contains("MapWorldWindow/Scroll/Content/2/Name: #2 Server 2", log);
            Assert.Contains("Start: window closed: MapViewPage", log);
            Assert.Contains("TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/mapViewBtn/Text: World", log);
        }

        [Fact]
        public void TheResourcesComeFromTheTileDataAndASearchWithoutMatchSaysSo()
        {
            string log = StartFixture.Play("hero", MapBtn, NearBtn, "NearMapWindow/PageTagPref/1/UnSelect", "NearMapWindow?",
                "NearMapWindow/SearchPart/lvSelectContainer/add", "NearMapWindow/SearchPart/button_search", "NearMapWindow/PageTagPref/0/UnSelect");

            Assert.Contains("NearMapWindow/SrollLsit/0/Info/Name: Farmland", log);
            Assert.Contains("NearMapWindow/SrollLsit/0/Info/PosBtn/Text: X:102 Y:106", log);
            Assert.Contains("NearMapWindow/SrollLsit/1/Info/Name: Timberland", log);
            // Only level 1 farmland lies near the castle. (The list's tab is kept in a model across
            // runs: the last step turns it back to the monsters.)
            Assert.Contains("Start: tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): No Farmland of this level is near your castle.", log);
            Assert.Equal(0, StartFixture.LastExit);
        }
    }
}
