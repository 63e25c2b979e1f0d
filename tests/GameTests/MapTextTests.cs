using Xunit;

namespace GameTests
{
    /// <summary>
    /// The world map's texts (issue 32): the tips of the mistakes the map's code checks for, and
    /// the siege camp's upgrade window, read from the language package as a player sees them.
    /// </summary>
    [Collection("Start")]
    public class MapTextTests
    {
        private const string MapBtn = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/mapViewBtn";
        private const string NearBtn = "MapViewPage/MainView_HideNode/UpMoveNode/nearBtn";
        private const string Pos = "MapViewPage/MainView_NoHide/top/Pos/", Tap = "Background/@640,360";
        private const string U = "MapBuildingUpgradeView/";

        [Fact]
        public void ASiegeCampAtItsTopLevelIsNotUpgraded()
        {
            string log = StartFixture.Play("hero", MapBtn, Pos + "InputX=96", Pos + "InputY=104", Pos + "locateBtn", "FunctionCircle?", Tap, Tap,
                "FunctionCircle/BtnS/2/1", "MapBuildingUpgradeView?", U + "Part2/SureBtn");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(U + "Bg/Txt_Title: Siege camp Upgrade", log);
            Assert.Contains("Lbl_Content(Clone): The building is at its top level.", log);
            Assert.DoesNotContain("request /game/map_build_port/uplevel_donate", log);
        }

        [Fact]
        public void APartDonationToASiegeCampSaysItIsDonated()
        {
            string log = StartFixture.Play("hero", MapBtn, Pos + "InputX=104", Pos + "InputY=100", Pos + "locateBtn", "FunctionCircle?", Tap, Tap,
                "FunctionCircle/BtnS/2/1", U + "Part2/Grid/resSliderItem(Clone)/InputField=1000", U + "Part2/SureBtn", "MapBuildingUpgradeView?");

            Assert.Equal(0, StartFixture.LastExit);
            // The camp gives nothing back: the town donation's "The town gives:" is not shown.
            Assert.Contains("Lbl_Content(Clone): Donated.", log);
            Assert.DoesNotContain("The town gives", log);
            Assert.Contains(U + "Part2/Slider/Text: 1000/3000", log);
        }

        [Fact]
        public void AResourcePointAlreadyAmongTheFavouritesIsNotSavedAgain()
        {
            string log = StartFixture.Play("hero", MapBtn, NearBtn, "NearMapWindow/PageTagPref/1/UnSelect", "NearMapWindow/SrollLsit/0/Info/Btn_Goto",
                "FunctionCircle/InfoPanel/Collect", "CollectWindow/Confirm/Btn_Sure", NearBtn, "NearMapWindow/PageTagPref/0/UnSelect");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("Lbl_Content(Clone): The point is among your resource points already.", log);
            Assert.DoesNotContain("request /game/point_port/set_collect_point", log);
        }
    }
}
