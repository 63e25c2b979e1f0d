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
        /// <summary>
        /// Path prefix of the main page's bottom button row; tests append a button name such as
        /// bagBtn.
        /// </summary>
        private const string Bottom = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/";
        private const string ShopBtn = "TS_MainPage/MainView_HideNode/UpMoveNode/LeftTopView/shopBtn";
        /// <summary>
        /// Prefix of the city scene objects; the worship and tavern tests append a building node to
        /// tap it in the scene.
        /// </summary>
        private const string Plot = "Background@zhucheng_scene_Combined(Clone)/devel/";

        /// <summary>
        /// Runs the steps as the "hero" player and fails at once on a nonzero exit, so later log
        /// checks never run against a session that crashed.
        /// </summary>
        private static string Play(params string[] steps)
        {
            // One slot more than the steps, because the player name must come first in the
            // argument list.
            string[] args = new string[steps.Length + 1];
            args[0] = "hero";
            steps.CopyTo(args, 1);
            string log = StartFixture.Play(args);
            // LastExit is read right after Play, before any other run can overwrite it.
            Assert.Equal(0, StartFixture.LastExit);
            return log;
        }

        /// <summary>The log holds each of the texts.</summary>
        private static void Shows(string log, params string[] texts)
        {
            // Each text is checked on its own with a substring search, so order in the log is not
            // checked here and one missing text fails the test.
            foreach (string text in texts)
            {
                Assert.Contains(text, log);
            }
        }

        [Fact]
        public void TheBagUsesTwoWoodCratesAndShowsTheirWood()
        {
            // Btn_Add raises the count to two before confirming, and the trailing "BagWindow?"
            // records the redrawn grid that the final checks read.
            string log = Play(Bottom + "bagBtn", "BagWindow?", "BagWindow/ListPanel/ScrollList/Panel/2", "BagWindow/BagItemInfoPanel/BtnGrid/Btn",
                "PopIconWindow/Confirm/Buy/Btn_Add", "PopIconWindow/Confirm/Op/Btn_Sure", "GetAwardWindow?", "BagWindow?");

            Shows(log,
                "BagWindow/ListPanel/ScrollList/Panel/2/nameBG/Text: Wood Crate",
                "tip: PopIconWindow/Confirm/Lbl_Tip: You can use up to 3.",
                "request /game/storage/use",
                "GetAwardWindow/Content/CommonItem/bottonRightTextBG/Text: 1000",
                "GetAwardWindow/Content/CommonItem/nameBG/Text: Wood");
            // The grid is drawn again: one crate is left (no count shown on its cell).
            string bag = log.Substring(log.LastIndexOf("BagWindow shows:"));
            Assert.Contains("nameBG/Text: Wood Crate", bag);
            // A cell holding one item shows no count, so the absence of a 3 means the stack
            // dropped from three.
            Assert.DoesNotContain("bottonRightTextBG/Text: 3", bag);
        }

        [Fact]
        public void ALockboxTakesAKeyBoughtInTheMallAndGivesIronAndDiamonds()
        {
            // The key is bought from the mall's first tab, then the mall is closed to get back to
            // the bag, where the second cell is the lockbox.
            string log = Play(Bottom + "bagBtn", ShopBtn, "ShopMallWindow/Window/RightPageTagPref/0/UnSelect", "ShopMallWindow/Window/scrollView/0/Btn",
                "PopIconWindow/Confirm/Op/Btn_Sure", "ShopMallWindow/Window/Background/closeBtn/close", "BagWindow/ListPanel/ScrollList/Panel/1", "BagWindow/BagItemInfoPanel/BtnGrid/Btn", "LockBoxUseWindow?",
                "LockBoxUseWindow/Confirm/UseBtn/UseBtn", "LockBoxUseWindow?");

            Shows(log,
                "LockBoxUseWindow/Confirm/ItemsList/1/nameBG/Text: Diamonds",
                "LockBoxUseWindow/Confirm/Tip2/JumpBtn/Cost: 1/1",
                "request /game/storage/use",
                // One lockbox is left, and no key for it.
                "LockBoxUseWindow/Confirm/Num: Owned: 1",
                "LockBoxUseWindow/Confirm/Tip2/JumpBtn/Cost: <color=#ff3c3cff>0</color>/1");
            // The box's iron and diamonds (100 - 60 for the key + 20) are the server's totals.
            Assert.Equal(800, GameLib.PlayerModel.Inst.GetCoinCount(GameLib.ResType.Res_Iron));
            Assert.Equal(60, GameLib.PlayerModel.Inst.GetCoinCount(GameLib.ResType.Res_Rmb));
        }

        [Fact]
        public void ABannerFromTheBagUnlocksItsCitySkin()
        {
            // No cell is tapped, so the info panel and the use button act on the item the bag
            // selects by default, which here is the banner.
            string log = Play(Bottom + "bagBtn", "BagWindow?", "BagWindow/BagItemInfoPanel/BtnGrid/Btn", "BagWindow?");

            Shows(log,
                "BagItemInfoPanel/Info/goodsInfo: Unlocks the Lion city skin on the world map.",
                "request /game/storage/use",
                "Lbl_Content(Clone): Banner of the Lion: a new skin is unlocked.");
            Assert.DoesNotContain("Banner of the Lion", log.Substring(log.LastIndexOf("BagWindow shows:")));
            // The skin entry for 590 must read as unlocked in ResSkinModel once the banner's use
            // reply has been applied.
            Assert.True(GameLib.ResSkinModel.Inst.GetResSkinData(590).IsUnClock());
        }

        [Fact]
        public void MaterialsSellForTheirPriceButNotWithoutOne()
        {
            // The third tab's fourth cell is tried first and refused; then the third cell is sold
            // with Btn_Max, so the whole stack goes in one sell request.
            string log = Play(Bottom + "bagBtn", "BagWindow/RightPageTagPref/2/UnSelect", "BagWindow/ListPanel/ScrollList/Panel/3",
                "BagWindow/BagItemInfoPanel/BtnGrid/Btn2", "BagWindow/ListPanel/ScrollList/Panel/2", "BagWindow/BagItemInfoPanel/BtnGrid/Btn2",
                "PopIconWindow/Confirm/Buy/Btn_Max", "PopIconWindow/Confirm/Op/Btn_Sure", "GetAwardWindow?", "BagWindow?");

            Shows(log,
                "tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): Old Rope cannot be sold.",
                "request /game/storage/sell",
                "GetAwardWindow/Content/CommonItem/bottonRightTextBG/Text: 200");
            // All five ores are sold: the rope stays.
            string bag = log.Substring(log.LastIndexOf("BagWindow shows:"));
            Assert.Contains("BagItemInfoPanel/itemPos/nameBG/Text: Old Rope", bag);
            // A plain substring check: no cell in the last dump may name the ore at all.
            Assert.DoesNotContain("Copper Ore", bag);
        }

        [Fact]
        public void TheMallSellsAWoodCrateForGold()
        {
            // The first tab's second cell is the crate. "ShopMallWindow?" records the tab's prices
            // and daily limits before the purchase.
            string log = Play(ShopBtn, "ShopMallWindow/Window/RightPageTagPref/0/UnSelect", "ShopMallWindow?", "ShopMallWindow/Window/scrollView/1/Btn",
                "PopIconWindow/Confirm/Op/Btn_Sure", "GetAwardWindow?");

            Shows(log,
                "ShopMallWindow/Window/scrollView/0/State: Left today: 2/2",
                // The gold icon's marker gives way to the room the icon takes (four full-width spaces).
                "ShopMallWindow/Window/scrollView/1/price: \u3000\u3000\u3000\u3000 300",
                "ShopMallWindow/Window/scrollView/2/Btn/Text: Buy and use",
                "request /game/shop/buy",
                "GetAwardWindow/Content/CommonItem/nameBG/Text: Wood Crate");
            // Gold is read from the model after the buy reply; it is 300 lower, by the price the
            // mall showed.
            Assert.Equal(4700, GameLib.PlayerModel.Inst.GetCoinCount(GameLib.ResType.Res_Money));
        }

        [Fact]
        public void AServerLimitOnGoodsNoLongerOnSaleLeavesTheMallOpen()
        {
            // latecomer's mall names goods 553 in its server limits, though 553 is not on sale.
            string log = StartFixture.Play("latecomer", ShopBtn, "ShopMallWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // Seeing the first good's name proves the list was built despite the stray limit
            // entry.
            Shows(log, "ShopMallWindow/Window/scrollView/0/nameBG/Text: Gold Pouch");
        }

        [Fact]
        public void BuyAndUseOpensTheGoldPouchThenTheDiamondsRunShort()
        {
            // The opening tab's first good goes through PopWindow because it is bought and used at
            // once; later the key is bought on tab 0, and tab 4's first good is tried with the 40
            // diamonds left.
            string log = Play(ShopBtn, "ShopMallWindow/Window/scrollView/0/Btn", "PopWindow/root/Op/Btn_Sure", "GetAwardWindow?",
                "ShopMallWindow/Window/RightPageTagPref/0/UnSelect", "ShopMallWindow/Window/scrollView/0/Btn", "PopIconWindow/Confirm/Op/Btn_Sure",
                "ShopMallWindow?", "ShopMallWindow/Window/RightPageTagPref/4/UnSelect", "ShopMallWindow/Window/scrollView/0/Btn");

            Shows(log,
                "pop-up: PopWindow/root/Lbl_Content: Spend 80 Diamonds to buy and use",
                "request /game/shop/buy_use",
                "GetAwardWindow/Content/CommonItem/bottonRightTextBG/Text: 1000",
                "Lbl_Content(Clone): Bought.");
            // One key of the two a day is bought for 60 of the 100 diamonds: 40 are too few.
            Shows(log,
                "ShopMallWindow/Window/scrollView/0/State: Left today: 1/2",
                "pop-up: PopWindow/root/Lbl_Content: Not enough diamonds. Recharge now?");
        }

        [Fact]
        public void NinetyNineCratesCostMoreGoldThanThePlayerHas()
        {
            string log = Play(ShopBtn, "ShopMallWindow/Window/RightPageTagPref/0/UnSelect", "ShopMallWindow/Window/scrollView/1/Btn",
                "PopIconWindow/Confirm/Buy/Btn_Max", "PopIconWindow/Confirm/Op/Btn_Sure");

            Shows(log,
                "tip: PopIconWindow/Confirm/Buy_Sld/Num/Text: 99/",
                "Lbl_Content(Clone): Gold is not enough.");
            // This substring also covers "request /game/shop/buy_use", so neither kind of purchase
            // request may appear: the gold check stops the buy before anything is sent.
            Assert.DoesNotContain("request /game/shop/buy", log);
        }

        /// <summary>
        /// Prefix of the VIP view's info panel, shared by the three VIP tests.
        /// </summary>
        private const string Vip = "VIPView/root/Info/VipView_Info/";

        [Fact]
        public void TheVipLevelsShowTheirPrivilegesAndTheGiftOfVipZeroIsBought()
        {
            // Opened from the role view; PurchaseBtn acts on the VIP level shown first, the
            // player's own level 0.
            string log = Play("TS_MainPage/MainView_HideNode/RoleView/vipBtn", "VIPView?", Vip + "Vip/DownBounding/RightBounding/PurchaseBtn",
                "PopWindow/root/Op/Btn_Sure", "GetAwardWindow?");

            Shows(log,
                "Content/VIPItem/Tips: Your level",
                "Content/Des: Privileges:\\nBuilding queues: ",
                "Free speed-up: <color=#00ff00>300</color> s",
                "VIPView/root/TopBounding/UpgradeProgressBar/CountDown: 0/100",
                "pop-up: PopWindow/root/Lbl_Content: Buy the gift: Wood*2000, Wood Crate*1",
                "pop-up: PopWindow/root/Op/Btn_Sure/Cost/Text: 10",
                "request /game/shop/buy_use",
                "GetAwardWindow/Content/CommonItem/nameBG/Text: Wood Crate");
            // The gift's price at half off is taken once the server has sold it.
            Assert.Equal(90, GameLib.PlayerModel.Inst.GetCoinCount(GameLib.ResType.Res_Rmb));
        }

        [Fact]
        public void TheVipGiftShowsItsContentsAndPricesAndIsMarkedBoughtOnceBought()
        {
            const string Gift = Vip + "Vip/DownBounding/RightBounding/";
            // The second "VIPView?" comes after the award window, so it records the redrawn
            // purchase button.
            string log = Play("TS_MainPage/MainView_HideNode/RoleView/vipBtn", "VIPView?", Gift + "PurchaseBtn", "PopWindow/root/Op/Btn_Sure", "GetAwardWindow?", "VIPView?");

            // VIP 0's gift (2000 wood, a wood crate) costs 20 diamonds, 10 at half off; once bought it reads so.
            string[] parts = log.Split("request /game/shop/buy_use");
            Shows(parts[0], Gift + "GiftBagView/Content/CommonItem/nameBG/Text: Wood Crate", Gift + "GiftBagView/OriginPrice/Writing: 20",
                Gift + "GiftBagView/DiscountPrice/Writing: 10", Gift + "PurchaseBtn/Writing: Buy");
            Shows(parts[1], Gift + "PurchaseBtn/Writing: Bought");
        }

        [Fact]
        public void TheGiftOfAVipLevelNotReachedAsksForARecharge()
        {
            // AftCheckBtn moves to the next VIP level before the purchase is tried, so the gift
            // belongs to a level above the player's.
            string log = Play("TS_MainPage/MainView_HideNode/RoleView/vipBtn", Vip + "Vip/DownBounding/AftCheckBtn", Vip + "Vip/DownBounding/RightBounding/PurchaseBtn");

            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Your VIP level is too low for this gift. Recharge to raise it?", log);
            Assert.DoesNotContain("request /game/shop/buy_use", log);
        }

        [Fact]
        public void ARechargeIsRefusedUnpaidAndCreditsNothing()
        {
            // Res1 in the resource bar opens the same VIP view on its recharge list; the first
            // product is pressed.
            string log = Play("TS_MainPage/MainView_HideNode/RoleView/ResTitleNode/ResTitleView/Res1", "VIPView?", Vip + "Recharge/ScrollList/Grid/Item/Item(Clone)");

            Shows(log,
                "Item(Clone)/Item/nameBG/Text: 60 Diamonds",
                "Item(Clone)/Txt_Desc: Doubled on the first purchase: 60 diamonds",
                "Item(Clone)/Txt_Cost: $4.99",
                "request /game/cash/http_incr_cash",
                "error reply: unpaid",
                "pop-up: PopWindow/root/Lbl_Content: The purchase was not paid, so nothing was bought.");
            // Diamonds stay at the starting 100 because the error reply credits nothing.
            Assert.Equal(100, GameLib.PlayerModel.Inst.GetCoinCount(GameLib.ResType.Res_Rmb));
        }

        [Fact]
        public void TheAltarInTheCityGivesWoodFreeAndStoneWantsDiamonds()
        {
            // Tab 1 is read, one offering is made, and EffectMask skips the effect to reach the
            // award. Tab 2 is then read and offered on, which reaches the diamond price.
            string log = Play(Plot + "10502", "WorshipWindow/LeftPageTagPref/1/UnSelect", "WorshipWindow?", "WorshipWindow/Info/Btn_Worship",
                "WorshipWindow?", "WorshipWindow/EffectMask", "GetAwardWindow?", "WorshipWindow/LeftPageTagPref/2/UnSelect", "WorshipWindow?",
                "WorshipWindow/Info/Btn_Worship");

            Shows(log,
                "tapped at zhucheng_scene_Combined(Clone)/devel/10502",
                "WorshipWindow/Info/Times: Offerings left today: 3/3",
                "WorshipWindow/Desc2/Desc1: Each offering gives <color=#73fb3eff>1000</color>.",
                "WorshipWindow/Info/Times: Offerings left today: 2/3",
                "GetAwardWindow/Content/CommonItem/bottonRightTextBG/Text: 1000",
                "GetAwardWindow/Content/CommonItem/nameBG/Text: Wood",
                // Stone's free offerings are used up: 200 diamonds, 100 held.
                "WorshipWindow/Info/Btn_Worship/Cost: <color=#ff0000ff>200</color>",
                "pop-up: PopWindow/root/Lbl_Content: Not enough diamonds. Recharge now?");
            // Wood is read from the model and includes the one free offering's 1000.
            Assert.Equal(4000, GameLib.PlayerModel.Inst.GetCoinCount(GameLib.ResType.Res_Wood));
        }

        /// <summary>
        /// Prefix of the tavern's draw rows: row 1 is the free draw and row 2 the diamond draw.
        /// </summary>
        private const string Draws = "LotteryWindow/Bottom/LotteryBottomView/Info/";

        [Fact]
        public void TheTavernInTheCityGivesAFreeDrawThenAKeyForDiamondsAndTenAreTooDear()
        {
            // The award window's close button answers once its card is shown (0.4 s): read twice.
            string log = Play(Plot + "10501", "LotteryWindow?", Draws + "1/Once/Button", "LotteryWindow/Jump", "LotteryAwardWindow?", "LotteryAwardWindow?",
                "LotteryAwardWindow/Info/Btn_Hide", "LotteryWindow?", Draws + "1/Once/Button",
                Draws + "2/Once/Button", "LotteryWindow/Jump", "LotteryAwardWindow?", "LotteryWindow?", Draws + "2/Ten/Button");

            Shows(log,
                Draws + "1/text_NextFreeLeftTime/Text: Draws left today: 8/10",
                Draws + "2/Once/Cost/Cost/Text: 60",
                Draws + "2/text_NextFreeLeftTime/Text: A sure reward in 10 draws",
                Draws + "2/Ten/Cost/Text: <color=#ff0000ff>540</color>",
                "LotteryAwardWindow/Info/CardRoot/Card(Clone)/Root/CommonItem/nameBG/Text: <color=#66e554ff>Wood Crate</color>",
                Draws + "1/text_NextFreeLeftTime/Text: Draws left today: 7/10",
                Draws + "1/Once/Cost/CountDown: Free again in 00:",
                "tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): The free draw is not ready yet.",
                "LotteryAwardWindow/Info/CardRoot/Card(Clone)/Root/CommonItem/nameBG/Text: <color=#43aaffff>Lockbox Key</color>",
                Draws + "2/text_NextFreeLeftTime/Text: A sure reward in 9 draws",
                "pop-up: PopWindow/root/Lbl_Content: Not enough diamonds. Recharge now?");
            // Splitting on the request text gives one more piece than it occurs, so exactly two
            // draws were sent: the free one and one paid single draw. The refused second free draw
            // and the ten-draw send nothing.
            Assert.Equal(2, log.Split("request /game/lucky_draw/execute").Length - 1);
            // The ten-draw's price is only coloured until it is asked for.
            Assert.True(log.IndexOf("Not enough diamonds") > log.IndexOf("2/Ten/Button pressed"));
            // The crate and the key are in the bag, and one draw's 60 diamonds are paid.
            Assert.Equal(4, GameLib.BagManager.Inst.GetItemDataCountBySid(501));
            Assert.Equal(1, GameLib.BagManager.Inst.GetItemDataCountBySid(504));
            // 100 minus the single draw's 60 gives 40. The ten-draw's 540 was never charged.
            Assert.Equal(40, GameLib.PlayerModel.Inst.GetCoinCount(GameLib.ResType.Res_Rmb));
        }

        [Fact]
        public void ALockboxWithoutItsKeyPointsToTheMallAndTheTavern()
        {
            // With no key held, the lockbox's use button opens its window, and the cost row's Jump
            // opens the drop sources. Choosing the second source opens the tavern.
            string log = Play(Bottom + "bagBtn", "BagWindow/ListPanel/ScrollList/Panel/1", "BagWindow/BagItemInfoPanel/BtnGrid/Btn",
                "LockBoxUseWindow/Confirm/Tip2/JumpBtn/Cost/Jump", "DropSourceWindow?", "DropSourceWindow/Scroll/1");

            Shows(log,
                "DropSourceWindow/Scroll/0/Tips: Bought in the Mall",
                "DropSourceWindow/Scroll/1/Tips: Drawn at the Tavern",
                "window open: LotteryWindow");
        }

        [Fact]
        public void TheLevelFiveBoxIsClaimedItsCrateShowsItsInfoAndTheLevelTenBoxOnlyShowsItsAwards()
        {
            const string Box = "TS_MainPage/MainView_HideNode/UpMoveNode/LeftTopView/lvBoxBtn";
            // The "#2" suffix in the step path names the second matching CommonItem in the award
            // window, which is the crate, and opens its info window. The box is then pressed again
            // once the button shows the level 10 box.
            string log = Play("TS_MainPage?", Box, "GetAwardWindow?", "GetAwardWindow/Content/CommonItem#2", "ItemInfoWindow?", "ItemInfoWindow/root/closeBtn",
                "TS_MainPage?", Box, "CommonAwardCheckWindow?");

            Shows(log,
                "LeftTopView/lvBoxBtn/Text: Lv.5 box",
                "request /game/role/box_award",
                "GetAwardWindow/Content/CommonItem/nameBG/Text: Wood Crate",
                // The crate's info: its two join the three in the bag.
                "ItemInfoWindow/root/Panel/Count: Owned: 5",
                "ItemInfoWindow/root/Panel/Desc: Open it for 500 wood.",
                "LeftTopView/lvBoxBtn/Text: Lv.10 box",
                "CommonAwardCheckWindow/Window#/ScrollRect_1/Content/CommonItem/bottonRightTextBG/Text: 50",
                "CommonAwardCheckWindow/Window#/Info2: Reach lord level 10 to open this box.");
            // Only the level 5 claim reaches the server; pressing the level 10 box just opens the
            // award preview.
            Assert.Equal(1, log.Split("request /game/role/box_award").Length - 1);
        }

        [Fact]
        public void EquipmentIsMadeFromItsShardsAndShortShardsMakeNothing()
        {
            const string Info = "BagWindow/BagItemInfoPanel/";
            // The "smith" player is used: tab 1's third cell is made once, then its fourth cell is
            // tried. Tab 3 is read at the end to show the results.
            string log = StartFixture.Play("smith", Bottom + "bagBtn", "BagWindow/RightPageTagPref/1/UnSelect", "BagWindow/ListPanel/ScrollList/Panel/2", "BagWindow?",
                Info + "BtnGrid/Btn2", "GetAwardWindow?", "BagWindow/ListPanel/ScrollList/Panel/3", "BagWindow?", Info + "BtnGrid/Btn2",
                "BagWindow/RightPageTagPref/3/UnSelect", "BagWindow?");
            Assert.Equal(0, StartFixture.LastExit);

            // 20 of the 25 Steel Blade Shards make a Steel Blade (the bag held one); the 4 Leather
            // Armour Shards are short of 10: their Make button is greyed and sends nothing.
            Shows(log,
                Info + "itemPos/nameBG/Text: Steel Blade Shard",
                Info + "itemPos/Count/Text: Owned: <color=#7fb05eff>25</color>/20",
                Info + "BtnGrid/Btn2/Text: Make",
                "GetAwardWindow/Content/CommonItem/nameBG/Text: Steel Blade",
                "BagWindow/ListPanel/ScrollList/Panel/2/bottonRightTextBG/Text: 5",
                Info + "itemPos/Count/Text: Owned: <color=#7fb05eff>4</color>/10",
                Info + "itemPos/Count/Text: Owned: <color=#7fb05eff>2</color>");
            // One exchange request, for the blade; the refused armour sends nothing.
            Assert.Equal(1, log.Split("request /game/exchange_port/exchange").Length - 1);
            Assert.Equal(4, GameLib.BagManager.Inst.GetItemDataCountBySid(2430));
        }

        [Fact]
        public void TakingMoreCratesThanTheFirstStackHoldsTakesTheRestFromTheNextStack()
        {
            // Runs a session first so the game is loaded before a Bag is built outside the UI;
            // only the game's state is used afterwards, not the log.
            Play("TS_MainPage?");
            // Two stacks of Wood Crates, 3 and 4: taking 5 empties the first and leaves 2.
            GameLib.Bag bag = new GameLib.Bag(GameLib.ItemBagType.goods, 10);
            bag.AddItemData(GameLib.ItemData.GetNewItemData(501, null, 3), false, false);
            bag.AddItemData(GameLib.ItemData.GetNewItemData(501, null, 4), false, false);
            // The removal takes 3 from the first stack and 2 from the second, so 4 - 2 leaves 2 in
            // the second stack.
            bag.RemoveItemData(GameLib.ItemData.GetNewItemData(501, null, 5), 5);
            // The emptied first stack must be dropped from the list, not kept with a count of
            // zero.
            Assert.Single(bag.GetAllList);
            Assert.Equal(2, bag.GetAllList[0].count);
        }
    }
}
