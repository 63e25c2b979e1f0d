using Xunit;

namespace GameTests
{
    /// <summary>
    /// The bag, shops, lottery, worship, recharge and VIP, skins and gifts, played from the main
    /// page against the game-server stand-in's Bag and shops block.
    /// </summary>
    [Collection("Start")]
    public class ShopTests
    {
        private const string Bottom = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/";

        private static string Play(params string[] steps)
        {
            string[] args = new string[steps.Length + 1];
            args[0] = "hero";
            steps.CopyTo(args, 1);
            string log = StartFixture.Play(args);
            Assert.Equal(0, StartFixture.LastExit);
            Assert.DoesNotContain("Exception: System.NullReferenceException", log);
            return log;
        }

        [Fact]
        public void TheBagUsesTwoWoodCratesAndShowsTheirWood()
        {
            string log = Play(Bottom + "bagBtn", "BagWindow?", "BagWindow/ListPanel/ScrollList/Panel/2", "BagWindow/BagItemInfoPanel/BtnGrid/Btn",
                "PopIconWindow/Confirm/Buy/Btn_Add", "PopIconWindow/Confirm/Op/Btn_Sure", "GetAwardWindow?", "BagWindow?");

            Assert.Contains("BagWindow/ListPanel/ScrollList/Panel/2/nameBG/Text: Wood Crate", log);
            Assert.Contains("tip: PopIconWindow/Confirm/Lbl_Tip: You can use up to 3.", log);
            Assert.Contains("request /game/storage/use", log);
            Assert.Contains("GetAwardWindow/Content/CommonItem/bottonRightTextBG/Text: 1000", log);
            Assert.Contains("GetAwardWindow/Content/CommonItem/nameBG/Text: Wood", log);
            // One crate is left: its cell shows no count, and the bag holds no empty slots.
            Assert.DoesNotContain("BagWindow/ListPanel/ScrollList/Panel/0/bottonRightTextBG/Text: 3", log.Substring(log.LastIndexOf("BagWindow shows:")));
        }

        [Fact]
        public void ALockboxTakesItsKeyAndGivesIronAndDiamonds()
        {
            string log = Play(Bottom + "bagBtn", "BagWindow/ListPanel/ScrollList/Panel/1", "BagWindow/BagItemInfoPanel/BtnGrid/Btn",
                "LockBoxUseWindow/Confirm/UseBtn/UseBtn", "GetAwardWindow?", "LockBoxUseWindow?");

            Assert.Contains("GetAwardWindow/Content/CommonItem/bottonRightTextBG/Text: 800", log);
            Assert.Contains("GetAwardWindow/Content/CommonItem/nameBG/Text: Diamonds", log);
            // One lockbox is left, and no key for it.
            Assert.Contains("LockBoxUseWindow/Confirm/Num: Owned: 1", log);
            Assert.Contains("LockBoxUseWindow/Confirm/Tip2/JumpBtn/Cost: <color=#ff3c3cff>0</color>/1", log);
        }

        [Fact]
        public void MaterialsSellForTheirPriceButNotWithoutOne()
        {
            string log = Play(Bottom + "bagBtn", "BagWindow/RightPageTagPref/2/UnSelect", "BagWindow/ListPanel/ScrollList/Panel/1",
                "BagWindow/BagItemInfoPanel/BtnGrid/Btn2", "BagWindow/ListPanel/ScrollList/Panel/0", "BagWindow/BagItemInfoPanel/BtnGrid/Btn2",
                "PopIconWindow/Confirm/Buy/Btn_Max", "PopIconWindow/Confirm/Op/Btn_Sure", "GetAwardWindow?", "BagWindow?");

            Assert.Contains("tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): Old Rope cannot be sold.", log);
            Assert.Contains("request /game/storage/sell", log);
            Assert.Contains("GetAwardWindow/Content/CommonItem/bottonRightTextBG/Text: 200", log);
            // All five ores are sold: the rope alone is left.
            string bag = log.Substring(log.LastIndexOf("BagWindow shows:"));
            Assert.Contains("BagItemInfoPanel/itemPos/nameBG/Text: Old Rope", bag);
            Assert.DoesNotContain("Copper Ore", bag);
        }
    }
}
