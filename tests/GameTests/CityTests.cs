using System;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// The city: its buildings and their queues, played from the main page as a player does
    /// against the game-server stand-in (the City block of replies.txt).
    /// </summary>
    [Collection("Start")]
    public class CityTests
    {
        private const string QuickQueue = "TS_MainPage/MainView_HideNode/TS_MainButtomView/LeftView/QuikQueuePanel/";
        private const string Buildings = "CityQuickQueueWindow/CityQuickQueueLeftPanel/";
        private const string Buttons = "CityQuickQueueWindow/CityQuickQueueBtnS/btns_grid/";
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

        private static int Count(string log, string text)
        {
            return log.Split(text).Length - 1;
        }

        /// <summary>
        /// Reads the quick queue window a few times: a player looks at the list (the window fills
        /// it a row a frame) before picking a building.
        /// </summary>
        private static readonly string[] LookAtTheList = { "CityQuickQueueWindow?", "CityQuickQueueWindow?", "CityQuickQueueWindow?", "CityQuickQueueWindow?", "CityQuickQueueWindow?" };

        private static string[] Steps(params object[] parts)
        {
            System.Collections.Generic.List<string> steps = new System.Collections.Generic.List<string>();
            foreach (object part in parts)
            {
                if (part is string[])
                {
                    steps.AddRange((string[])part);
                }
                else
                {
                    steps.Add((string)part);
                }
            }
            return steps.ToArray();
        }

        [Fact]
        public void BuildOnAnEmptyPlotAndUpgradeABuilding()
        {
            string log = Play(Steps(QuickQueue + "1", "CityQuickQueueWindow?", Buttons + "UpgradeBtn/UpgradeBtn", LookAtTheList,
                Buildings + "3", Buttons + "UpgradeBtn/UpgradeBtn", "CityQuickQueueWindow?", Buttons + "AccelerateBtn/AccelerateBtn",
                "PopWindow/root/Op/Btn_Sure", "wait:2", "TS_MainPage?"));

            // The plot's sawmill (level 0) takes two minutes, within VIP 0's free five: built at once.
            Assert.Contains(Buildings + "0/CurLV: Lv.0<color=#73fb3eff> can be built</color>", log);
            Assert.Contains(Buttons + "UpgradeBtn/UpgradeBtn/Writing: Free", log);
            Assert.Contains(Buttons + "UpgradeBtn/Cost: 00:02:00", log);
            Assert.Contains(Tip + "Lv.1 Sawmill built", log);
            // The academy's level 3 takes half an hour in the one builder's queue; its last 25
            // minutes are paid with 52 of the 100 diamonds.
            Assert.Contains(Tip + "The upgrade has started.", log);
            Assert.Contains(Buildings + "0/Progress/Label: 00:30:00", log);
            Assert.Contains("PopWindow/root/Lbl_Content: Spend 52 diamonds to finish the Upgrade?", log);
            Assert.Equal(2, Count(log, "request /game/building_port/up_over"));
            Assert.Contains(Tip + "Lv.3 Academy upgraded", log);
            Assert.Contains("ResTitleView/Res1/text_num: <color=#ffffffff>48</color>", log);
        }

        [Fact]
        public void AnUpgradeNeedsItsResourcesAndAFreeBuilder()
        {
            string log = Play(Steps(QuickQueue + "1", LookAtTheList, Buildings + "5", Buttons + "UpgradeBtn/UpgradeBtn",
                Buildings + "3", Buttons + "UpgradeBtn/UpgradeBtn", LookAtTheList, Buildings + "4", Buttons + "UpgradeBtn/UpgradeBtn"));

            // The trade dock's level 3 costs 4000 wood (3000 held): nothing is sent.
            Assert.Contains(Tip + "Not enough resources.", log);
            Assert.Equal(1, Count(log, "request /game/building_port/up\n"));
            // The one builder of VIP 0 is busy with the academy.
            Assert.Contains("PopWindow/root/Lbl_Content: Reach VIP 2 for one more builder.", log);
        }
    
        [Fact]
        public void CancelAQueueAndSpeedOneUpWithDiamonds()
        {
            string log = Play(Steps(QuickQueue + "1", LookAtTheList, Buildings + "3", Buttons + "UpgradeBtn/UpgradeBtn",
                "CityQuickQueueWindow/CityQuickQueueBtnS/CancleBtn", "PopWindow/root/Op/Btn_Sure", LookAtTheList,
                Buildings + "10", Buttons + "ImmediatelyBtn/ImmediatelyBtn", "TS_MainPage?"));

            // The academy's upgrade (400 wood, 300 food) is cancelled: half comes back.
            Assert.Contains("PopWindow/root/Lbl_Content: Cancel the upgrade? Half of its cost comes back.", log);
            Assert.Contains("request /game/building_port/queue_cancel", log);
            Assert.Contains("ResTitleView/Res4/text_num: <color=#ffffffff>2800</color>", log);
            Assert.Contains("ResTitleView/Res3/text_num: <color=#ffffffff>2850</color>", log);
            Assert.Contains("LeftView/QuikQueuePanel/1/Desc: 0/1", log);
            // The lord's mansion at once: an hour and the missing wood and food cost more than the
            // 100 diamonds held.
            Assert.Contains("PopWindow/root/Lbl_Content: Not enough diamonds.", log);
        }
    
        [Fact]
        public void ResearchTechnologies()
        {
            const string list = "TechnologyQueueWindow/ScrollList/";
            const string buttons = "TechnologyQueueWindow/Btns/btns_grid/";
            string look = "TechnologyQueueWindow?";
            string log = Play(Steps(QuickQueue + "2", look, look, look, list + "2", buttons + "UpgradeBtn/UpgradeBtn",
                list + "1", buttons + "UpgradeBtn/UpgradeBtn", look, look, look, look, look, look, look, look, look, look, look, look,
                list + "0", buttons + "ImmediatelyBtn/ImmediatelyBtn", "PopWindow/root/Op/Btn_Sure", look));

            Assert.Contains(list + "0/Name: Logging", log);
            Assert.Contains(list + "0/CurLV: Lv.1<color=#73fb3eff> can be upgraded</color>", log);
            // Masonry needs the academy at level 3 (it is at 2): nothing is sent.
            Assert.Contains(Tip + "Not open yet.", log);
            // Farming is researched (study), and its research ends (study_over) with the queue
            // timer's next second, while the player reads the list.
            Assert.Contains("request /game/building_port/study\n", log);
            Assert.Contains("request /game/building_port/study_over", log);
            Assert.Contains(Tip + "Farming researched.", log);
            Assert.Contains(list + "1/CurLV: Lv.1<color=#73fb3eff> can be upgraded</color>", log);
            // Logging's next level at once for 43 diamonds.
            Assert.Contains("PopWindow/root/Lbl_Content: Spend 43 diamonds to finish the Upgrade?", log);
            Assert.Contains(Tip + "Logging researched.", log);
            Assert.Contains(list + "0/CurLV: Lv.2<color=#73fb3eff> can be upgraded</color>", log);
            Assert.DoesNotContain("Not enough diamonds.", log);
        }
    
        [Fact]
        public void TrainSoldiersInTheBarracks()
        {
            const string barracks = "MilitaryQuickQueueWindow/root/MilitaryQuickQueueRightPanel/BarrackPanel/Window#/";
            string look = "MilitaryQuickQueueWindow?";
            string log = Play(QuickQueue + "3", look, barracks + "Before/rightBtn/rightBtn", look,
                barracks + "After/Btn_UpgradeImmediate/Btn_UpgradeImmediate", "PopWindow/root/Op/Btn_Sure", look,
                barracks + "End/Btn_Harvest", look, barracks + "Before/rightBtn/rightBtn");

            // The barracks at level 3 recruit 600 soldiers at once, but the drill ground (600) holds
            // the 100 wounded: 500, for 1000 food and 500 wood in 16:40.
            Assert.Contains(barracks + "Before/chooseCount: 500/<color=#d58cffff>500</color>", log);
            Assert.Contains(barracks + "Before/rightBtn/Cost: 00:16:40", log);
            Assert.Contains("request /game/building_port/barracks\n", log);
            Assert.Contains(Tip + "Recruitment has started.", log);
            Assert.Contains(barracks + "After/surplusTime: 00:16:40", log);
            // Finished now for diamonds, then the recruits are collected.
            Assert.Contains("request /game/building_port/barracks_over", log);
            Assert.Contains(barracks + "End/Tip: 500 recruits wait to be collected.", log);
            Assert.Contains("request /game/building_port/get_barracks_over", log);
            Assert.Contains(Tip + "500 soldiers join the drill ground.", log);
            // The drill ground (600 at level 3) is full: no more recruits.
            Assert.Contains(Tip + "The drill ground is full.", log);
            Assert.Equal(1, Count(log, "request /game/building_port/barracks\n"));
        }
    
        [Fact]
        public void TheResourcesOfTheCityAndWhatTheWarehouseKeepsSafe()
        {
            const string item = "ResBuyUseView/root/All/Scroll/Grid/Item(Clone)/root/";
            string log = Play("TS_MainPage/MainView_HideNode/RoleView/ResTitleNode/ResTitleView/Res4", "ResBuyUseView?");

            // The sawmill and the farm at level 2 make 900 wood and 800 food an hour; the
            // warehouse at level 3 keeps up to 8000 of each safe, so all 3000 held.
            Assert.Contains(item + "Panel/titlePanel/Txt_Name: Wood", log);
            Assert.Contains(item + "Panel/titlePanel/Panel/Txt_Count: +900 an hour", log);
            Assert.Contains(item + "Panel/titlePanel/Panel/Txt_Count: +800 an hour", log);
            Assert.Contains(item + "Txt_Num_All/value: 3000", log);
            Assert.Contains(item + "Txt_Num_WareHorse/value: 3000 kept safe in the warehouse", log);
        }
    
        [Fact]
        public void AnItemAddedToTheResourceBarBeforeItStartsGetsItsOwnSlot()
        {
            Play("TS_MainPage?");
            GameLib.ResTitleView view = null;
            HonorFore.Asset.ResourceTool.CreatObj("CommRes/Common/ResTitleView", obj =>
            {
                view = obj.GetComponent<GameLib.ResTitleView>();
                view.AddShowItem(501);
            });
            UnityEngine.EngineLoop.Frame();
            GameLib.PlayerModel.Inst.AddCoinResource(GameLib.ResType.Res_Wood, 500);

            // The seventh slot shows the Wood Crates in the bag (3), and the bar, started, follows
            // the resources: 500 more wood rolls its count up to 3500.
            Assert.Equal("<color=#ffffffff>3</color>", view.transform.Find("Res7/text_num").GetComponent<UnityEngine.UI.Text>().text);
            UnityEngine.UI.Text wood = view.transform.Find("Res4/text_num").GetComponent<UnityEngine.UI.Text>();
            Assert.True(StartFixture.RunUntil(() => wood.text == "<color=#ffffffff>3500</color>"), wood.text);
        }

        [Fact]
        public void CollectTheResourcesOfAResourceBuilding()
        {
            string look = "TS_MainPage?";
            string log = Play("UIBackLayer/20001/ActiveNode/BuildingFunctionHint/Tip/BuildingFunctionHint", look, look, look, look, look, look);

            // The sawmills' full store (3000 wood) is collected: the count on the main page rolls up.
            Assert.Contains("request /game/building_port/gain", log);
            Assert.Contains("ResTitleView/Res4/text_num: <color=#ffb56cff>6000</color>", log);
        }

        private const string Plot = "Background@zhucheng_scene_Combined(Clone)/devel/";
        private const string Circle = "UIBackLayer/BuildingFunctionCircle/BtnS/";

        /// <summary>
        /// The player looks at the circle menu a tapped plot opens (it grows in over a few frames)
        /// before pressing one of its buttons.
        /// </summary>
        private static readonly string[] Look = { "UIBackLayer?", "UIBackLayer?", "UIBackLayer?" };

        [Fact]
        public void UpgradeABuildingFromItsPlot()
        {
            const string window = "BuildingUpgradeWindow/";
            string log = Play(Steps(Plot + "10002", Look, Circle + "2/Btn(Clone)", "BuildingUpgradeWindow?",
                window + "BtnS/UpgradeBtn/UpgradeBtn", Plot + "20003", Look, Circle + "3/Btn(Clone)", window + "BtnS/UpgradeBtn/UpgradeBtn"));

            // The hospital's circle menu, then its upgrade window: level 4 needs the lord's
            // mansion at level 4 and a free builder, 600 wood and 450 food, 40 minutes or 72 diamonds
            // (the last 5 are free).
            Assert.Contains(Circle + "2/Btn(Clone)/Writing: Upgrade", log);
            Assert.Contains(window + "Description/Name/Writing: Hospital   Lv.3", log);
            Assert.Contains("ConditionDisplayPanel/ResCostItem(Clone)/Writing: <color=#73fb3eff>Lord's Mansion Lv.4</color>", log);
            Assert.Contains("ResCostDisplayPanel/ResCostItem(Clone)/Writing: <color=#d58cffff>600</color>", log);
            Assert.Contains("ResCostDisplayPanel/ResCostItem(Clone)/Writing: <color=#d58cffff>450</color>", log);
            Assert.Contains(window + "BtnS/ImmediatelyBtn/Cost: <color=#d58cffff>72</color>", log);
            Assert.Contains(window + "BtnS/UpgradeBtn/Cost: 00:40:00", log);
            Assert.Contains("request /game/building_port/up\n", log);
            Assert.Contains(Tip + "The upgrade has started.", log);
            // The one builder is busy: the farm is not demolished.
            Assert.Contains("PopWindow/root/Lbl_Content: Reach VIP 2 for one more builder.", log);
            Assert.DoesNotContain("request /game/building_port/down", log);
        }

        [Fact]
        public void SpeedUpAnUpgradeWithItems()
        {
            const string window = "QueueSpeedWindow/root/";
            string log = StartFixture.Play(Steps("loner", Plot + "10002", Look, Circle + "2/Btn(Clone)", "BuildingUpgradeWindow/BtnS/UpgradeBtn/UpgradeBtn",
                Plot + "10002", Look, Circle + "2/Btn(Clone)", "QueueSpeedWindow?", window + "queueSpeedItemView/2",
                window + "BtnPanel/useItemBtn/Btn", "QueueSpeedWindow?", window + "BtnPanel/useItemBtn/Btn", "QueueSpeedWindow?",
                window + "BtnPanel/freeItemBtn/Btn", "wait:2", "UIBackLayer?"));
            Assert.True(StartFixture.LastExit == 0, log);

            // The hospital's 40 minutes: the Building Speed-up (30 minutes) is picked first.
            Assert.Contains(window + "queueSpeedItemView/0/nameBG/Text: 30min Speed up", log);
            Assert.Contains(window + "queueSpeedItemView/1/nameBG/Text: 5min Speed up", log);
            Assert.Contains(window + "queueSpeedProgressBar/CountDown: 00:40:00 - <color=#73fb3eff>00:30:00</color>", log);
            // The guild shop's cell: this player has no guild.
            Assert.Contains(Tip + "Not in a guild", log);
            // Of the ten minutes left one 5-minute Speed-up is taken, the last five are free (a
            // reading may come a second late: 00:09:59, 00:04:59).
            Assert.Matches(window + @"queueSpeedProgressBar/CountDown: 00:(10:00|09:59)", log);
            Assert.Contains(window + "costSliderPanel/inputField_lv: 1", log);
            Assert.Equal(2, Count(log, Tip + "The queue is speeded up."));
            Assert.Matches(window + @"queueSpeedProgressBar/CountDown: 00:0(5:00|4:59)", log);
            Assert.Contains(Tip + "Lv.4 Hospital upgraded", log);
            Assert.Contains("UIBackLayer/10002/NameNode/NameWriting: Lv.4<color=#00000000>?</color>Hospital", log);
        }

        [Fact]
        public void DemolishAFarmStopItAndFinishItWithDiamonds()
        {
            string farm = Plot + "20003";
            string log = Play(Steps(farm, Look, Circle + "3/Btn(Clone)", "BuildingUpgradeWindow?", "BuildingUpgradeWindow/BtnS/UpgradeBtn/UpgradeBtn",
                farm, Look, Circle + "3/Btn(Clone)", "PopWindow/root/Op/Btn_Sure", farm, Look, Circle + "3/Btn(Clone)",
                "BuildingUpgradeWindow/BtnS/UpgradeBtn/UpgradeBtn", farm, Look, Circle + "2/Btn(Clone)",
                "PopWindow/root/Op/Btn_Sure", "UIBackLayer?", "TS_MainPage?", farm, Look, "UIBackLayer/BuildingBuildCircle/BtnS/3/2", "UIBackLayer?"));

            // The farm's store is collected first (2000 food), then its demolition takes 10 minutes.
            Assert.Contains("BuildingUpgradeWindow/BtnS/UpgradeBtn/Cost: 00:10:00", log);
            Assert.Contains("request /game/building_port/gain", log);
            Assert.Contains(Tip + "Demolition has started.", log);
            Assert.Contains("ResTitleView/Res3/text_num: <color=#ffb56cff>5000</color>", log);
            // Stopped, then started again and finished for 23 diamonds: the plot is empty.
            Assert.Contains("PopWindow/root/Lbl_Content: Stop demolishing the building?", log);
            Assert.Contains("request /game/building_port/down_cancel", log);
            Assert.Contains(Circle + "2/Btn(Clone)/UpWriting: 23", log);
            Assert.Contains("PopWindow/root/Lbl_Content: Spend 23 diamonds to demolish the Lv.2 Farm now?", log);
            Assert.Contains("request /game/building_port/down_over", log);
            Assert.Contains(Tip + "Lv.2Farm demolished", log);
            Assert.Contains("UIBackLayer/20003/NameNode/NameWriting: Empty<color=#00000000>?</color>plot", log);
            // A sawmill is built on it, the third (the first two have plots of their own).
            Assert.Contains(Tip + "Lv.1Sawmill built", log);
            Assert.Contains("UIBackLayer/20003/NameNode/NameWriting: Lv.1<color=#00000000>?</color>Sawmill", log);
        }

        [Fact]
        public void AHeroIsLinkedToABuilding()
        {
            const string select = "BuildingLinkSelectRoleWindow/root/";
            string log = Play(Steps(Plot + "10006", Look, Circle + "1/Btn(Clone)", "BuildingLinkRoleWindow/ScrollList/0/RoleItem",
                select + "SureBtn", "BuildingLinkRoleWindow?", "BuildingLinkRoleWindow/ScrollList/1/RoleItem", select + "ScrollView/1",
                select + "SureBtn"));

            // Huang Zhong, the first hero offered, works in the barracks.
            Assert.Contains("request /game/castle_port/dispatch", log);
            Assert.Contains(Tip + "The hero now works in the building.", log);
            Assert.Contains("BuildingLinkRoleWindow/ScrollList/0/Condition1/Value: Huang Zhong", log);
            Assert.Contains("BuildingLinkRoleWindow/ScrollList/0/Condition3: Recruiting speed", log);
            // Picked for the hospital too, he is asked to move first.
            Assert.Contains("PopWindow/root/Lbl_Content: Huang Zhong works in the Barracks. Move them to the Hospital?", log);
            Assert.Equal(1, Count(log, "request /game/castle_port/dispatch"));
        }

        [Fact]
        public void TheDrillGroundShowsItsSoldiersAndLeadsToTheBarracks()
        {
            string log = Play(Steps(Plot + "10003", Look, Circle + "3/Btn(Clone)", "DrillGroundWindow?",
                "DrillGroundWindow/Window#/infoPanel/InfoGrid/Text1/Text/Btn_GoToBarrack"));

            // The barracks' 600 soldiers a level (the 100 wounded among them), the hospital's 2400
            // wounded; formation 1 holds 200 of its 1300.
            Assert.Contains("InfoGrid/Text1/Text: <color=#38c78bff>100</color>/600", log);
            Assert.Contains("InfoGrid/Text2/Text: <color=#38c78bff>100</color>/2400", log);
            Assert.Contains("Text(Clone)/TextNum: <color=#38c78bff>200</color>/1300", log);
            Assert.Contains("Start: window open: BarracksWindow", log);
        }

        [Fact]
        public void TheWarehouseShowsWhatItKeepsSafe()
        {
            string log = Play(Steps(Plot + "10005", Look, Circle + "3/Btn(Clone)", "WarehouseWindow?"));

            // A level 3 warehouse keeps 4000 of each resource safe: all of the 3000 wood.
            Assert.Contains("Protect/Writing: 4000", log);
            Assert.Contains("Wood/Num/Text: <color=#73fb3eff>3000</color> + 0", log);
        }

        [Fact]
        public void ExchangeFoodForWoodAndStoneAtTheTradeDock()
        {
            const string window = "TradeDockWindow/Window#/";
            string log = Play(Steps(Plot + "10009", Look, Circle + "3/Btn(Clone)", window + "Panel1/resGrid/resItem(Clone)#1/resImage",
                window + "Panel2/BtnConvert", window + "Panel2/SlidePanel1/addBtn", window + "Panel2/SlidePanel1/addBtn",
                window + "Panel2/SlidePanel2/addBtn", "TradeDockWindow?", window + "Panel2/BtnConvert", "TradeDockWindow?"));

            // Nothing chosen yet; then 2 wood and 1 stone for 6 food at the level 2 dock's rate 0.5.
            Assert.Contains(Tip + "Choose the resources to receive first.", log);
            Assert.Contains(window + "Panel2/CostInfo/numText: 6 / 3000", log);
            Assert.Contains(window + "info/info_2/title/Text: 3 / 10K", log);
            Assert.Contains("request /game/building_port/exchange_resouce", log);
            Assert.Contains(Tip + "Resources exchanged.", log);
            // VIP 0 exchanges 3 times a day; one was used before the login, one now.
            Assert.Contains(window + "info/info_3/title/Text: 2 / 3", log);
            Assert.Contains(window + "info/info_3/title/Text: 1 / 3", log);
            Assert.Contains(window + "Panel1/resGrid/resItem(Clone)/Text: 2994", log);
            Assert.Contains(window + "Panel1/resGrid/resItem(Clone)/Text: 3002", log);
        }

        [Fact]
        public void MakeCityDefenceWeaponsAndCancelTheirQueue()
        {
            const string window = "CityDefenceWindow/Window#/Info/CityDefenceView_Info/Instrument/";
            const string list = window + "ListPanel/ScrollList/Panel/Item(Clone)#";
            string log = Play(Steps(Plot + "10008", Look, Circle + "3/Btn(Clone)", list + "2/ItemPref/Unselect", window + "Free/num_Sld/Btn_Sub",
                "CityDefenceWindow?", window + "Free/leftBtn/leftBtn", window + "Free/rightBtn/rightBtn", "CityDefenceWindow?",
                list + "1/ItemPref/Unselect", "CityDefenceWindow?", window + "Upgrading/Sld_Progress/Btn_Cancel/leftBtn", "CityDefenceWindow?"));

            // 19 arrow towers of the 20 a level 5 wall makes at once: 760 wood and 570 gold.
            Assert.Contains(window + "Free/num_Sld/Num: 19/20", log);
            Assert.Contains("cost2/ResCostItem(Clone)/Writing: <color=#d58cffff>760</color>", log);
            Assert.Contains("cost1/ResCostItem(Clone)/Writing: <color=#ff4848ff>Queues busy: 1/1</color>", log);
            // Made in turn they are refused (the fences' queue is busy), made at once they are kept.
            Assert.Contains("PopWindow/root/Lbl_Content: The defence queue is busy.", log);
            Assert.Contains("Attr_1(Clone): Kept: 29 / 250", log);
            // The fences' queue has made 20 of 30; cancelled, its 20 are kept and the queue is free.
            Assert.Contains(window + "Upgrading/count: 20/30", log);
            Assert.Contains("request /game/building_port/city_weapon_cancle", log);
            Assert.Contains("Attr_1(Clone): Kept: 140 / 500", log);
            Assert.Contains("cost1/ResCostItem(Clone)/Writing: <color=#d58cffff>Queues busy: 0/1</color>", log);
        }

        [Fact]
        public void FinishTheDefenceQueueWithDiamonds()
        {
            const string window = "CityDefenceWindow/Window#/Info/CityDefenceView_Info/Instrument/";
            string log = Play(Steps(Plot + "10008", Look, Circle + "3/Btn(Clone)", "CityDefenceWindow?",
                window + "Upgrading/BtnPanel/Btn_UpgradeImmediate/rightBtn", "PopWindow/root/Op/Btn_Sure", "CityDefenceWindow?"));

            // The fences' queue (20 of 30 made, its last seconds running) is finished for diamonds:
            // all 30 are kept, the queue is free.
            string[] shown = { window + "Upgrading/count: 20/30", " diamonds to finish the defences?", "request /game/building_port/city_weapon_over",
                "Attr_1(Clone): Kept: 150 / 500", "cost1/ResCostItem(Clone)/Writing: <color=#d58cffff>Queues busy: 0/1</color>" };
            Array.ForEach(shown, text => Assert.Contains(text, log));
        }

        [Fact]
        public void ResearchFromTheTechnologyTree()
        {
            const string tree = "TechnologyTreeWindow/ScrollList/Panel/";
            const string info = "TechnologyTreeWindow/Info/TechnologyTreeWindow_Info/";
            string log = Play(Steps(Plot + "10007", Look, Circle + "3/Btn(Clone)", "TechnologyTreeWindow?", tree + "3/Grid/Item(Clone)",
                info + "Free/Btn_Upgrade/Btn_Upgrade", tree + "2/Grid/Item(Clone)", info + "Free/Btn_Upgrade/Btn_Upgrade", "TechnologyTreeWindow?",
                "wait:2", "TechnologyTreeWindow?"));

            // The resource tree's columns by the academy level they need: Logging at 1, Farming,
            // Masonry (the academy is at 2).
            Assert.Contains(tree + "1/Grid/Item(Clone)/slider_bg/text_lv: <color=#ffffffff>1/3</color>", log);
            Assert.Contains(tree + "3/Grid/Item(Clone)/slider_bg/text_lv: <color=#ff4848ff>0/3</color>", log);
            Assert.Contains(Tip + "Not open yet.", log);
            Assert.Equal(1, Count(log, "request /game/building_port/study\n"));
            // Farming is researched; its next level needs the academy at 3.
            string[] shown = { "TechnologyTreeWindow/Upgrading/Sld_Progress/Txt_Time: 00:00:00", Tip + "Farming researched.",
                tree + "2/Grid/Item(Clone)/slider_bg/text_lv: <color=#ff4848ff>1/3</color>", info + "itemPos/text_lv: 1/3" };
            Array.ForEach(shown, text => Assert.Contains(text, log));
        }

        [Fact]
        public void TheHospitalHealsTheWounded()
        {
            const string window = "InvalidesWindow/Window#/";
            string log = Play(Steps(Plot + "10002", Look, Circle + "3/Btn(Clone)", "InvalidesWindow?", window + "Before/rightBtn", "InvalidesWindow?",
                window + "After/Btn_UpgradeImmediate/Btn", "PopWindow/root/Op/Btn_Sure", "InvalidesWindow?", window + "Before/rightBtn"));

            // The 100 wounded take 100 seconds; then they are healed at once for 7 diamonds, and
            // none are left to heal.
            string[] shown = { window + "InfoGrid/Text1: Wounded: 100/2400", window + "Before/rightBtn/Cost: 00:01:40", Tip + "Healing has started.",
                window + "After/Tip: Healing <color=#38c78bff>100</color> soldiers", "Spend <color=#d58cffff>7</color> diamonds to finish the Heal?",
                Tip + "100 soldiers healed.", window + "InfoGrid/Text1: Wounded: 0/2400", Tip + "No wounded soldiers to heal." };
            Array.ForEach(shown, text => Assert.Contains(text, log));
            Assert.Equal(1, Count(log, "request /game/building_port/barracks\n"));
        }

        [Fact]
        public void AHealIsStoppedAndItsFoodComesBack()
        {
            const string window = "InvalidesWindow/Window#/";
            string log = Play(Steps(Plot + "10002", Look, Circle + "3/Btn(Clone)", window + "Before/rightBtn", window + "After/Btn_Cancel",
                "PopWindow/root/Op/Btn_Cancel", "InvalidesWindow?", window + "After/Btn_Cancel", "PopWindow/root/Op/Btn_Sure", "GetAwardWindow?",
                "InvalidesWindow?", "wait:2", "TS_MainPage?"));

            // Kept on the first asking, the heal runs on; stopped, its 100 food comes back and the
            // 100 wounded may be healed again.
            string[] shown = { "Lbl_Content: Stop healing? The resources come back.", window + "After/Tip: Healing <color=#38c78bff>100</color> soldiers",
                "GetAwardWindow/Content/CommonItem/nameBG/Text: Food", "GetAwardWindow/Content/CommonItem/bottonRightTextBG/Text: 100",
                window + "Before/SumNum: 100/100", "ResTitleView/Res3/text_num: <color=#ffffffff>3000</color>" };
            Array.ForEach(shown, text => Assert.Contains(text, log));
            Assert.Equal(1, Count(log, "request /game/building_port/queue_cancel"));
            Assert.True(log.IndexOf(window + "After/Tip") < log.IndexOf("request /game/building_port/queue_cancel"), log);
        }

        [Fact]
        public void TheWarHallsSoldiersAreCollectedAndItsTeamHallListsTheTeams()
        {
            const string bubble = "UIBackLayer/10004/ActiveNode/BuildingFunctionHint/Tip/BuildingFunctionHint";
            const string hall = "TeamHallWindow/root/content/";
            string log = StartFixture.Play(Steps("steward", bubble, "UIBackLayer?", bubble, Plot + "10004", Look, Circle + "3/Btn(Clone)", "TeamHallWindow?",
                hall + "rightInfo/ScrollList/1/root/right/OkBtn"));
            Assert.True(StartFixture.LastExit == 0, log);

            // 300 of the 500 deposited fill the drill ground (300 of 600); the other 200 find no
            // room. The hall lists two wolf packs and the teams at the first; Lady Ash's asks
            // level 8 of the level 5 lord.
            string[] shown = { Tip + "<color=#73fb3eff>300</color> soldiers join the drill ground; <color=#73fb3eff>600</color> more may be collected today.",
                bubble + "/Writing: \\nCollect 200", Tip + "The drill ground has no room for the hall's soldiers.",
                hall + "leftInfo/ScrollList/0/root/targetInfo/position/value: X:95 Y:99", hall + "leftInfo/ScrollList/1/root/targetInfo/position/value: X:96 Y:104",
                hall + "rightInfo/ScrollList/0/root/left/P1/NamePanel/value: Baron Wolf's team",
                hall + "rightInfo/ScrollList/1/root/left/P2/LvPanel/value: Lv.<color=#ff3c3cff>8</color>+", Tip + "Your level is below the team's level limit." };
            Array.ForEach(shown, text => Assert.Contains(text, log));
            Assert.Equal(1, Count(log, "request /game/building_port/war_hill_receive"));
            Assert.Equal(0, Count(log, "request /game/concentrate/join"));
        }

        // Building bubbles

        /// <summary>
        /// The bubble over a plot's building (its RedPointPref): tapped, it does what the code
        /// RedPointModel gives it asks for.
        /// </summary>
        private static string Bubble(string plot)
        {
            return "UIBackLayer/" + plot + "/ActiveNode/BuildingFunctionHint/Tip/BuildingFunctionHint";
        }

        /// <summary>
        /// Plays as "returner", back in its city after some hours (the City block's building
        /// bubbles): recruits done, an upgrade near its last minutes, two award boxes at the dock.
        /// </summary>
        private static string PlayReturner(params string[] steps)
        {
            string log = StartFixture.Play(Steps("returner", steps));
            Assert.True(StartFixture.LastExit == 0, log);
            return log;
        }

        [Fact]
        public void TheBarracksRecruitsAreCollectedFromItsBubble()
        {
            string log = PlayReturner(Bubble("10006"), Bubble("10006"), "BarracksWindow?", "BarracksWindow/Window#/Before/rightBtn/rightBtn");

            // The 500 recruits done while away are collected; the idle barracks' bubble then opens
            // the barracks, whose recruits the full drill ground refuses.
            string[] shown = { Tip + "500 soldiers join the drill ground.", "Start: window open: BarracksWindow",
                "soldierNum/text_soldierNum: <color=#d58cffff>600</color>/600", Tip + "The drill ground is full." };
            Array.ForEach(shown, text => Assert.Contains(text, log));
            Assert.Equal(1, Count(log, "request /game/building_port/get_barracks_over"));
            Assert.Equal(0, Count(log, "request /game/building_port/barracks\n"));
        }

        [Fact]
        public void AQueueReachingItsLastMinutesInPlayIsFinishedFreeFromItsBubble()
        {
            string log = PlayReturner("UIBackLayer?", "wait:25", Bubble("10005"), "wait:2", "UIBackLayer?");

            // The warehouse's upgrade reaches VIP 0's free 5 minutes while the city is open: its
            // bubble shows then, and finishes it at once.
            string[] shown = { "UIBackLayer/10005/ActiveNode/BuildingUpgradeBar/CountDown/Writing: 00:05:", "request /game/building_port/up_over",
                Tip + "Lv.4 Warehouse upgraded", "UIBackLayer/10005/NameNode/NameWriting: Lv.4<color=#00000000>?</color>Warehouse" };
            Array.ForEach(shown, text => Assert.Contains(text, log));
        }

        [Fact]
        public void ATimedRecruitTurnsTheBarracksBubbleToRecruiting()
        {
            string log = Play(Bubble("10006"), "BarracksWindow/Window#/Before/rightBtn/rightBtn", "BarracksWindow/Window#/closeBtn/close",
                Bubble("10006") + "/BarrackRecruiting", "BarracksWindow?");

            // The idle bubble opens the barracks; the timed recruit started, the bubble reads
            // recruiting and opens the barracks at its queue.
            string[] shown = { Tip + "Recruitment has started.", "BarracksWindow/Window#/After/Tip: Recruiting <color=#73fb3eff>500</color> soldiers" };
            Array.ForEach(shown, text => Assert.Contains(text, log));
            Assert.Equal(2, Count(log, "Start: window open: BarracksWindow"));
        }

        [Fact]
        public void TheTavernsBubbleGoesWithItsFreeDraw()
        {
            const string draw = "LotteryWindow/Bottom/LotteryBottomView/Info/1/";
            string log = Play(Bubble("10501"), draw + "Once/Button", "LotteryWindow/Jump", "LotteryAwardWindow?", "LotteryAwardWindow?",
                "LotteryAwardWindow/Info/Btn_Hide", "LotteryWindow?", "LotteryWindow/ViewTop/closeBtn", "UIBackLayer?");

            // The free draw's bubble opens the tavern; drawn, the next free one is 10 minutes
            // (the table's cd) away, and the tavern's bubble is gone.
            Assert.Contains("Start: window open: LotteryWindow", log);
            Assert.Matches(draw + @"Once/Cost/CountDown: Free again in 00:(10:00|09:5\d)", log);
            Assert.False(UnityEngine.GameObject.Find("UIBackLayer").transform.Find("10501/ActiveNode/BuildingFunctionHint/Tip").gameObject.activeSelf);
        }

        [Fact]
        public void TheGuildIsAskedForHelpFromABubble()
        {
            string log = Play(Steps(Plot + "10007", Look, Circle + "2/Btn(Clone)", "BuildingUpgradeWindow/BtnS/UpgradeBtn/UpgradeBtn",
                "BuildingUpgradeWindow/CloseBtn", Bubble("10007")));

            // The academy's upgrade (30 minutes) asks the guild for help from its bubble.
            Assert.Contains(Tip + "The upgrade has started.", log);
            Assert.Equal(1, Count(log, "request /game/corps/request_help"));
            Assert.Contains(Tip + "The guild is asked for help.", log);
        }

        [Fact]
        public void AnIdleBuildingsBubbleOpensItsWindow()
        {
            const string tree = "TechnologyTreeWindow/ScrollList/Panel/";
            string log = Play(Bubble("10007"), "TechnologyTreeWindow?", tree + "3/Grid/Item(Clone)",
                "TechnologyTreeWindow/Info/TechnologyTreeWindow_Info/Free/Btn_Upgrade/Btn_Upgrade");

            // The idle academy's bubble opens its tree; Masonry needs the academy at level 3.
            string[] shown = { "Start: window open: TechnologyTreeWindow", tree + "1/Grid/Item(Clone)/slider_bg/text_lv: <color=#ffffffff>1/3</color>",
                tree + "3/Grid/Item(Clone)/slider_bg/text_lv: <color=#ff4848ff>0/3</color>", Tip + "Not open yet." };
            Array.ForEach(shown, text => Assert.Contains(text, log));
            Assert.Equal(0, Count(log, "request /game/building_port/study"));
        }

        [Fact]
        public void TheTradeDocksAwardBoxesAreTakenFromItsBubble()
        {
            string log = PlayReturner("UIBackLayer?", Bubble("10009") + "(Clone)", "GetAwardWindow?", "wait:2", "TS_MainPage?");

            // Two boxes wait (the bubble and its copy), the third ripens; taken, they give 500 wood
            // and 500 food, and the dock's bubble is gone.
            string[] shown = { "UIBackLayer/10009/ActiveNode/BuildingUpgradeBar_1/CountDown/Writing: 02:56:", "GetAwardWindow/Content/CommonItem/nameBG/Text: Wood",
                "GetAwardWindow/Content/CommonItem/nameBG/Text: Food", "ResTitleView/Res4/text_num: <color=#ffffffff>3500</color>",
                "ResTitleView/Res3/text_num: <color=#ffffffff>3500</color>" };
            Array.ForEach(shown, text => Assert.Contains(text, log));
            Assert.Equal(1, Count(log, "request /game/online_award/award"));
            Assert.False(Shown("10009"));
        }

        [Fact]
        public void WoodPacksAreUsedFromTheResourceWindow()
        {
            const string grid = "ResBuyUseView/root/Res/Scroll/VisableView/Grid/";
            string log = StartFixture.Play("loner", "TS_MainPage/MainView_HideNode/RoleView/ResTitleNode/ResTitleView/Res4",
                "ResBuyUseView/root/LeftPageTagPref/2/UnSelect", "ResBuyUseView?", grid + "E_0/root/Btn_Use", "PopIconWindow/Confirm/Buy/Btn_Max",
                "PopIconWindow/Confirm/Op/Btn_Sure", "ResBuyUseView?", "wait:2", "TS_MainPage?");
            Assert.True(StartFixture.LastExit == 0, log);

            // The wood tab: the player's two Wood Packs, then the mall's Wood Crate (three held);
            // both packs used at once give 1000 wood, and the emptied row drops out.
            string[] shown = { grid + "E_0/root/NamePanel/Txt_Name: Wood Pack", grid + "E_0/root/Btn_Use/Txt_Num: Owned: 2",
                grid + "D_1/root/NamePanel/Txt_Name: Wood Crate", "PopIconWindow/Confirm/Buy_Sld/Num/Text: 2/<color=#73fb3eff>2</color>",
                Tip + "Used.", grid + "D_0/root/NamePanel/Txt_Name: Wood Crate", "ResTitleView/Res4/text_num: <color=#ffb56cff>4000</color>" };
            Array.ForEach(shown, text => Assert.Contains(text, log));
        }

        [Fact]
        public void ASoldierLevelsUpInTheHerosSoldierTabUntilTheGoldRunsShort()
        {
            const string panel = "HeroWindow/MoveRoot/HeroWindow_Info/HeroWindow_Soldier/content/UpStarPanel/";
            string log = Play("TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/heroBtn", "HeroView/ListPanelForHero/ScrollList/Panel/1/Btn",
                "HeroWindow/MoveRoot/HeroWindow_Info/RightPageTagPref/4/UnSelect", panel + "btnPanel/Btn_LevelUp", "SoldierSuccessShowWindow?",
                "SoldierSuccessShowWindow/mask", "HeroWindow?", panel + "btnPanel/Btn_LevelUp", "key:Escape");

            // Zhao Yun's Spearmen from star 1 (1000 gold, 2 of the 3 Wood Crates) to star 2, whose
            // 9000 gold the player hasn't: the client refuses without a request.
            string[] shown = { "Army/title/value: Soldiers strengthened!", "rightItem/SoldierItem/nameBG/NameText: Spearmen",
                panel + "CostPanel/SoldierCostItem/valuePanel/value: 9000", "<color=#ff4848ff>3</color><color=#b4b8daff>/1</color>", Tip + "Gold is not enough." };
            Array.ForEach(shown, text => Assert.Contains(text, log));
            Assert.Equal(1, Count(log, "request /game/soldiers/levelup"));
        }

        // Buffs and the military queue

        [Fact]
        public void BuffsAreBoughtAndUsedInTheMallAndCountedOnTheMainPage()
        {
            const string goods = "ShopMallWindow/Window/scrollView/";
            string log = StartFixture.Play("loner", "TS_MainPage?", "TS_MainPage/MainView_HideNode/UpMoveNode/LeftTopView/shopBtn", "ShopMallWindow?",
                goods + "1/Btn", "PopWindow/root/Op/Btn_Sure", goods + "2/Btn", "wait:2", "ShopMallWindow?", goods + "2/Btn",
                "ShopMallWindow/Window/Background/closeBtn/close", "TS_MainPage?");
            Assert.True(StartFixture.LastExit == 0, log);

            // The buffs' tab: the War Banner bought and used, the loner's Harvest Horn used from
            // the bag; each runs its time. The Horn, gone from the bag, costs 150 of the 100
            // diamonds: refused. Both buffs count on the main page.
            string[] shown = { "shopBtn/Text: Buffs 0/3", goods + "2/Btn/Text: Use", "Spend 50 Diamonds to buy and use <color=#43aaffff>War Banner</color>?",
                Tip + "Bought.", Tip + "Harvest Horn is in effect.", goods + "1/Txt_Time: 00:59:5", goods + "2/Txt_Time: 07:59:5",
                "Not enough diamonds. Recharge now?", "shopBtn/Text: Buffs 2/3" };
            Array.ForEach(shown, text => Assert.Contains(text, log));
            Assert.Equal(1, Count(log, "request /game/shop/buy_use"));
        }

        [Fact]
        public void TrainingIsSpeededUpWithItemsFromTheMilitaryQueue()
        {
            const string barracks = "MilitaryQuickQueueWindow/root/MilitaryQuickQueueRightPanel/BarrackPanel/Window#/";
            const string speed = "QueueSpeedWindow/root/";
            string log = StartFixture.Play("loner", QuickQueue + "3", barracks + "Before/rightBtn/rightBtn", barracks + "After/Btn_UpgradeItemSpeed",
                "QueueSpeedWindow?", speed + "queueSpeedItemView/2", speed + "BtnPanel/useItemBtn/Btn", "QueueSpeedWindow?",
                speed + "BtnPanel/useItemBtn/Btn", "wait:1", "MilitaryQuickQueueWindow?");
            Assert.True(StartFixture.LastExit == 0, log);

            // The 16:40 training: the Training Speed-up and the 5-minute Speed-ups offered; the
            // guild shop's cell refused without a guild; ten minutes off, then two 5-minute
            // Speed-ups end it.
            string[] shown = { speed + "queueSpeedItemView/0/nameBG/Text: 10min Speed up", speed + "queueSpeedItemView/1/nameBG/Text: 5min Speed up",
                "CountDown: 00:16:", Tip + "Not in a guild", "CountDown: 00:06:", "costSliderPanel/inputField_lv: 2",
                Tip + "The queue is speeded up.", barracks + "End/Tip: 500 recruits wait to be collected." };
            Array.ForEach(shown, text => Assert.Contains(text, log));
            Assert.Equal(2, Count(log, "request /game/building_port/reduce_queue_time"));
        }

        [Fact]
        public void ASoldierAtItsMaxStarAwakensIntoTheChosenTroop()
        {
            const string panel = "HeroWindow/MoveRoot/HeroWindow_Info/HeroWindow_Soldier/content/UpStarPanel/";
            string log = Play("TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/heroBtn", "HeroView/ListPanelForHero/ScrollList/Panel/0/Btn",
                "HeroWindow/MoveRoot/HeroWindow_Info/RightPageTagPref/4/UnSelect", "HeroWindow?", panel + "btnPanel/Btn_AwakeRoot/Btn_Awake",
                panel + "infoContent/SoldierItem#2/Btn", panel + "btnPanel/Btn_AwakeRoot/Btn_Awake", "PopWindow/root/Op/Btn_Sure", "SoldierSuccessShowWindow?", "SoldierSuccessShowWindow/mask", "HeroWindow?");

            // Huang Zhong's Archers (SoldierConfig 104, at their max star) may become Longbowmen or
            // Crossbowmen for 2000 gold and 5 of the 20 Training Manuals; no choice, no request.
            string[] shown = { panel + "CostPanel/SoldierCostItem/valuePanel/value: 2000", "<color=#b4b8daff>5</color><color=#b4b8daff>/20</color>",
                Tip + "Choose a troop first.",
                "Lbl_Content: Awaken into the <color=#ff9d2dff>Crossbow</color> troop?", "rightItem/SoldierItem/nameBG/NameText: Crossbowmen",
                "Army/title/value: Soldiers awakened!", panel + "CostPanel/SoldierCostItem/valuePanel/value: 3000" };
            Array.ForEach(shown, text => Assert.Contains(text, log));
            Assert.True(log.IndexOf(Tip + "Choose a troop first.") < log.IndexOf("request /game/soldiers/awaken"));
            Assert.Equal(1, Count(log, "request /game/soldiers/awaken"));
        }

        [Fact]
        public void ASoldierChangesTypeForDiamondsAndCannotChangeBackWithoutThem()
        {
            const string exchange = "HeroWindow/MoveRoot/HeroWindow_Info/HeroWindow_Soldier/content/UpStarPanel/btnPanel/Btn_ExchangeRoot/Btn_Exchange";
            string log = Play("TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/heroBtn", "HeroView/ListPanelForHero/ScrollList/Panel/1/Btn",
                "HeroWindow/MoveRoot/HeroWindow_Info/RightPageTagPref/4/UnSelect", exchange, "SoldierUpShowWindow?", "SoldierUpShowWindow/Btn_Ok/Btn_Ok",
                "SoldierSuccessShowWindow?", "SoldierSuccessShowWindow/mask", "HeroWindow?", exchange, "SoldierUpShowWindow?", "SoldierUpShowWindow/Btn_Ok/Btn_Ok",
                "PopWindow/root/Op/Btn_Cancel");

            // Zhao Yun's Spearmen become Halberdiers for 80 of the 100 diamonds; changing back costs
            // 80 again, more than the 20 left: the client asks for a recharge instead.
            string[] shown = { "RightitemPoint/SoldierItem/nameBG/NameText: Halberdiers", "SoldierUpShowWindow/Btn_Ok/cost: <color=#ffffffff>80</color>",
                "Army/title/value: Soldiers changed!", "showRoot/2/text_num: <color=#ffffffff>20</color>",
                "infoContent/SoldierItem/nameBG/NameText: Halberdiers", "RightitemPoint/SoldierItem/nameBG/NameText: Spearmen",
                "SoldierUpShowWindow/Btn_Ok/cost: <color=#ff0000ff>80</color>", "pop-up: PopWindow/root/Lbl_Content: Not enough diamonds. Recharge now?" };
            Array.ForEach(shown, text => Assert.Contains(text, log));
            Assert.Equal(1, Count(log, "request /game/soldiers/change"));
        }

        // Soldier windows

        private const string Troop = "HeroWindow/MoveRoot/HeroWindow_Info/HeroWindow_Soldier/content/UpStarPanel/";

        /// <summary>
        /// Plays as "drillmaster" (its heroes' troops carry attributes: the City block's soldier
        /// windows) from the main page to a hero's soldier tab, then the given steps.
        /// </summary>
        private static string PlaySoldierTab(string hero, params string[] steps)
        {
            string log = StartFixture.Play(Steps("drillmaster", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/heroBtn",
                "HeroView/ListPanelForHero/ScrollList/Panel/" + hero + "/Btn", "HeroWindow/MoveRoot/HeroWindow_Info/RightPageTagPref/4/UnSelect", steps));
            Assert.True(StartFixture.LastExit == 0, log);
            return log;
        }

        [Fact]
        public void TheSoldierTabsHelpAndDetailShowTheTroopFromTheTables()
        {
            string log = PlaySoldierTab("1", Troop + "titleContent/Btn_Help", "SoldierHelpWindow?", "SoldierHelpWindow/mask",
                Troop + "AttrShowContent/Btn_detail", "SoldierDetailAttributeWindow?");

            // The help text (Soldier_13) split into its title and numbered tips; Zhao Yun's Pikemen
            // at star 2: attack 100+20+20, defence 80+15+15.
            string[] shown = { "Content/titleContent: About soldiers", "minContent(Clone)/Text: 1.A hero leads one troop",
                "minContent(Clone)/Text: 3.Arms counter one another", "SoldierDetailAttributeWindow/Army/title: Pikemen",
                "describe: Foot soldiers with long pikes", "Content/AttributeItem(Clone)/value: 140", "Content/AttributeItem(Clone)/value: 110" };
            Array.ForEach(shown, text => Assert.Contains(text, log));
        }

        [Fact]
        public void EachAwakeningPathIsComparedWithTheTroopItReplaces()
        {
            string log = PlaySoldierTab("0", Troop + "infoContent/SoldierItem#1/Btn", Troop + "DescribePanel/Btn_detail", "SoldierComparisonWindow?",
                "SoldierComparisonWindow/mask", Troop + "infoContent/SoldierItem#2/Btn", "HeroWindow?", Troop + "DescribePanel/Btn_detail", "SoldierComparisonWindow?");

            // Huang Zhong's Bowmen at star 3 (attack 190, defence 80) against the chosen path at
            // star 0: first Longbowmen (260, 70), then, the choice switched, Crossbowmen (180, 130).
            const string right = "SoldierComparisonWindow/Army/content/upPanel/rightPoint/SoldierItem/nameBG/NameText: ";
            string[] shown = { "upPanel/leftPoint/SoldierItem/nameBG/NameText: Bowmen", "leftPoint/AttributeItem(Clone)/value: 190",
                "leftPoint/AttributeItem(Clone)/value: 80", "rightPoint/AttributeItem(Clone)/value: 260", "describeText: Crossbows behind shields",
                "rightPoint/AttributeItem(Clone)/value: 130" };
            Array.ForEach(shown, text => Assert.Contains(text, log));
            Assert.True(log.IndexOf(right + "Longbowmen") >= 0 && log.IndexOf(right + "Longbowmen") < log.IndexOf(right + "Crossbowmen"), log);
        }

        [Fact]
        public void TheAltarsBubbleAtLoginGoesWithTheFreeFoodOffering()
        {
            string log = Play(Bubble("10502"), "WorshipWindow?", "WorshipWindow/Info/Btn_Worship", "WorshipWindow/EffectMask", "GetAwardWindow?",
                "WorshipWindow?", "WorshipWindow/Background/closeBtn/close", "UIBackLayer?");

            // The login's offerings (get_data's fete) hold a free food one: its bubble opens the
            // altar; offered, 2 of the 3 a day (VIP 0) are left and the altar's bubble is gone.
            Assert.Contains("Start: window open: WorshipWindow", log);
            Assert.Contains("WorshipWindow/Info/Times: Offerings left today: 2/3", log);
            Assert.False(UnityEngine.GameObject.Find("UIBackLayer").transform.Find("10502/ActiveNode/BuildingFunctionHint/Tip").gameObject.activeSelf);
        }

        // A guild's help received; defences made from an idle wall

        /// <summary>
        /// The sprite a building's bubble shows (GameUtils.GetBuildingBubbleIconNameBy: bubble_ and
        /// its BuildingBubbleState) once the run has ended.
        /// </summary>
        private static string BubbleIcon(string plot)
        {
            return UnityEngine.GameObject.Find("UIBackLayer").transform.Find(plot + "/ActiveNode/BuildingFunctionHint/Tip/BuildingFunctionHint/InnerIcon")
                .GetComponent<HonorFore.App.AorImage>().sprite.name;
        }

        [Fact]
        public void TheGuildsHelpIsCountedAndShortensTheAskedQueue()
        {
            string log = Play(Steps(Plot + "10007", Look, Circle + "2/Btn(Clone)", "BuildingUpgradeWindow/BtnS/UpgradeBtn/UpgradeBtn",
                "BuildingUpgradeWindow/CloseBtn", Bubble("10007"), "wait:2", "UIBackLayer?", Bubble("10007"), "key:Escape",
                "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/guildBtn", "SociatySystemView/root/Panel0/Btns/BtnSociatySupport", "SociatySupportWindow?"));

            // Brenna's help (complete_help) takes 30% (GlobalConfig 51) off the academy's 30 minutes
            // and is counted; asked, the bubble turns idle and opens the academy's tree.
            Assert.Matches(@"10007/ActiveNode/BuildingUpgradeBar/CountDown/Writing: 00:2(1:00|0:5\d)", log);
            Assert.Contains("SociatySupportWindow/root/AskInfoPanel1/ScrollRect/1/Sld_Progress/SpeedProgress: 1/10", log);
            Assert.Contains("Start: window open: TechnologyTreeWindow", log);
            Assert.Equal(1, Count(log, "request /game/corps/request_help"));
        }

        [Fact]
        public void DefencesAreMadeOnAnIdleWallAndItsBubbleFollows()
        {
            const string window = "CityDefenceWindow/Window#/Info/CityDefenceView_Info/Instrument/";
            string log = Play(Bubble("10008"), "CityDefenceWindow?", window + "Upgrading/Sld_Progress/Btn_Cancel/leftBtn", "CityDefenceWindow?",
                window + "Free/leftBtn/leftBtn", "CityDefenceWindow?", "CityDefenceWindow/Window#/closeBtn", "UIBackLayer?", Bubble("10008"), "CityDefenceWindow?");

            // The fences' queue cancelled, the 50 fences a level 5 wall makes at once are made in
            // turn: the wall's queue, none of them made yet, and its bubble busy again.
            Assert.Contains("cost1/ResCostItem(Clone)/Writing: <color=#d58cffff>Queues busy: 0/1</color>", log);
            Assert.Equal(0, Count(log, "error reply"));
            Assert.Equal(2, Count(log, window + "Upgrading/count: 0/50"));
            Assert.Equal("bubble_InDefensiveWall", BubbleIcon("10008"));
        }

        /// <summary>
        /// Whether the plot's bubble shows (its Tip), or the child of the bubble at the path.
        /// </summary>
        private static bool Shown(string plot, string child = "")
        {
            return UnityEngine.GameObject.Find("UIBackLayer").transform.Find(plot + "/ActiveNode/BuildingFunctionHint/Tip" + child).gameObject.activeInHierarchy;
        }

        [Fact]
        public void AHealTurnsTheHospitalsBubbleToHealingAndItsFinishRemovesIt()
        {
            const string window = "InvalidesWindow/Window#/";
            string log = Play(Steps(Plot + "10002", Look, Circle + "3/Btn(Clone)", window + "Before/rightBtn", window + "Background/closeBtn/close",
                Bubble("10002") + "/InvalidesTreating", "InvalidesWindow?", window + "After/Btn_UpgradeImmediate/Btn", "PopWindow/root/Op/Btn_Sure",
                window + "Background/closeBtn/close", "UIBackLayer?"));

            // The heal started, the bubble reads healing and opens the hospital at its heal; the
            // 100 wounded healed at once, none are left and the bubble is gone.
            Assert.Contains(window + "After/Tip: Healing <color=#38c78bff>100</color> soldiers", log);
            Assert.Contains(Tip + "100 soldiers healed.", log);
            Assert.Equal(2, Count(log, "Start: window open: InvalidesWindow"));
            Assert.False(Shown("10002"));
        }

        [Fact]
        public void ATimedResearchTurnsTheAcademysBubbleToResearchingUntilItIsFinished()
        {
            const string tree = "TechnologyTreeWindow/", info = tree + "Info/TechnologyTreeWindow_Info/";
            string log = StartFixture.Play("scholar", Bubble("10007"), tree + "ScrollList/Panel/2/Grid/Item(Clone)", info + "Free/Btn_Upgrade/Btn_Upgrade",
                tree + "closeBtn/close", Bubble("10007") + "/TechnologyUpgrading", "TechnologyTreeWindow?", info + "Upgrade/Btn_UpgradeImmediate/Btn_UpgradeImmediate",
                "PopWindow/root/Op/Btn_Sure", tree + "closeBtn/close", "UIBackLayer?");
            Assert.True(StartFixture.LastExit == 0, log);

            // Farming's research takes scholar's 10 minutes: the bubble reads researching and
            // opens the tree at it; finished with diamonds, the bubble is idle again.
            Assert.Matches(tree + @"Upgrading/Sld_Progress/Txt_Time: 00:(10:00|09:59)", log);
            Assert.Contains(info + "Background/Txt_Title: Farming", log);
            Assert.Contains(Tip + "Farming researched.", log);
            Assert.True(Shown("10007") && !Shown("10007", "/BuildingFunctionHint/TechnologyUpgrading"), log);
        }

        [Fact]
        public void AResearchUnderWayIsFinishedForItsTimeLeftAndStaysSelected()
        {
            const string window = "TechnologyQueueWindow", buttons = window + "/Btns/btns_grid/";
            string log = StartFixture.Play("scholar", QuickQueue + "2", window + "?", window + "?", window + "?", window + "/ScrollList/1",
                buttons + "UpgradeBtn/UpgradeBtn", window + "?", buttons + "AccelerateBtn/AccelerateBtn", "PopWindow/root/Op/Btn_Sure", window + "?");
            Assert.True(StartFixture.LastExit == 0, log);

            // Farming's 10 minutes left cost 23 diamonds, as its button says (not the 33 of its
            // whole research); researched, Farming stays the one shown.
            Assert.Contains("PopWindow/root/Lbl_Content: Spend 23 diamonds to finish the Upgrade?", log);
            string after = log.Substring(log.IndexOf(Tip + "Farming researched."));
            Assert.Contains(window + "/RightPanel/TopPanel/Lbl_Desc: Farms grow more food.", after);
        }

        [Fact]
        public void AnUpgradeFinishedWithDiamondsKeepsItsBuildingSelected()
        {
            string log = Play(Steps(QuickQueue + "1", "CityQuickQueueWindow?", Buttons + "UpgradeBtn/UpgradeBtn", LookAtTheList,
                Buildings + "3", Buttons + "UpgradeBtn/UpgradeBtn", "CityQuickQueueWindow?", Buttons + "AccelerateBtn/AccelerateBtn",
                "PopWindow/root/Op/Btn_Sure", "wait:2", "CityQuickQueueWindow?"));

            // The academy, finished at level 3, stays selected: its level 4 opens two research
            // levels and asks for the Lord's Mansion at level 4.
            Assert.Contains(Tip + "Lv.3 Academy upgraded", log);
            string after = log.Substring(log.LastIndexOf("CityQuickQueueWindow shows:"));
            Assert.Contains("TopPanel/ScrollRect/Content/InfoItemPref_nor(Clone)/LeftWriting: Research levels open", after);
            Assert.Contains("ResCostItem(Clone)/Writing: <color=#73fb3eff>Lord's Mansion Lv.4</color>", after);
        }
    }
}
