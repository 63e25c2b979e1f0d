/*
 * Plays the world map end to end through the game's own windows and checks what each step leaves
 * in a text log. Most cases give StartFixture.Play an account name and a list of steps (presses,
 * typed values, taps at screen points, waits and window checks), read StartFixture.LastExit, and
 * then search the returned log. Many assertions cut the log at a marker such as a press, a
 * request, a reply or a push, so that the state after an event is checked apart from the state
 * before it. Counts of a request come from splitting the log on its text. Shared path constants
 * keep the step lists short. The xUnit collection "Start" keeps these cases from running in
 * parallel with others in that collection.
 */
using Xunit;

namespace GameTests
{
    /// <summary>
    /// The world map, played as a player does against the game-server stand-in: the
    /// castle of "hero" stands at (100,100), with two monsters, two resource points of the map's
    /// tile data, another player's city and a town near it. Some cases play accounts of their
    /// own (hero's data but for what their case needs; see replies.txt): marshal, rallier, victor,
    /// exile and castellan.
    /// </summary>
    [Collection("Start")]
    public class WorldMapTests
    {
        /// <summary>
        /// Entry to the map, as seen from the main page. The same button reached under MapViewPage
        /// (CityBtn) leads back to the city, which is why the two paths differ only in their root.
        /// </summary>
        private const string MapBtn = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/mapViewBtn";
        private const string CityBtn = "MapViewPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/mapViewBtn";
        /// <summary>
        /// Opens the near list (NearMapWindow), the way most map cases reach a monster, a resource
        /// point or a city without typing coordinates.
        /// </summary>
        private const string NearBtn = "MapViewPage/MainView_HideNode/UpMoveNode/nearBtn";

        // Cases that play accounts of their own (hero's data but for what their case needs; see
        // replies.txt): spymaster, guardian, stronghold and patroller.

        [Fact]
        public void AScoutReportShowsTheEnemysDefencesItsHeroAndDragonAndAHigherEagleTowerHidesThem()
        {
            // R is the path prefix of the scout panel inside the mail window. The steps open the
            // first mail, open and close the hero preview and the dragon preview from its
            // defending formation, close the report, then open the second mail, so everything
            // before that press belongs to the first scout.
            const string R = "BattleReportWindow/Window#/Panel/InvestigationReport/";
            string log = StartFixture.Play("spymaster", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/ChatView/Button", "MailView/Window#/Scroll/0",
                "BattleReportWindow?", R + "DefenceTeam/FormationGrid/0/MailRoleItem(Clone)/RoleRoot/RoleItemBase", "CommonHeroPreView?", "CommonHeroPreView/root/closeBtn/close",
                R + "DefenceTeam/FormationGrid/16/MailDragonItem(Clone)/RoleRoot/RoleItemBase", "MagicDragonInfoShowWindow?", "MagicDragonInfoShowWindow/root/Army/content/closeBtn",
                "BattleReportWindow/Window#/UIFrameRoot/Background/closeBtn/close", "MailView/Window#/Scroll/1", "BattleReportWindow?");

            // Each played case requires an exit code of 0 before the log is read, so a run that
            // ends abnormally fails here rather than on some missing line.
            Assert.Equal(0, StartFixture.LastExit);
            // Substring(0, IndexOf(...)) keeps the log up to the second mail's press. If that
            // press was never logged, IndexOf returns -1 and Substring throws, so the case fails
            // with an exception instead of a false pass.
            string baron = log.Substring(0, log.IndexOf("MailView: Window#/Scroll/1 pressed"));
            Assert.Contains("Coord: Scouted <color=#ffa348ff>Baron Wolf</color>'s city at <a href=(104,98)>", baron);
            // The wall's defence value and the empty garrison title both come from the first
            // report's panel; they must appear before the second mail is opened.
            Assert.Contains(R + "cityWall/root/CityDefenceItem(Clone)/Text: 20", baron);
            Assert.Contains(R + "GarrisonTeam/Title: Allies' garrison (none)", baron);
            Assert.Contains(R + "DefenceTeam/FormationGrid/1/MailRoleItem(Clone)/Image/lv: Lv.6", baron);
            Assert.Contains(R + "DefenceTeam/FormationGrid/16/MailDragonItem(Clone)/Fight: 450", baron);
            // Opening the hero slot asks the server for the card's details, and that request has
            // to fall inside the first report's slice, not after the second mail.
            Assert.Contains("request /game/card_port/get_card_detail", baron);
            Assert.Contains("CommonHeroPreView/root/Background/Txt_Title: <color=#ffffffff>Zhao Yun</color>", baron);
            Assert.Contains("CommonHeroPreView/root/Content/left/Info/lv: Lv.8", baron);
            Assert.Contains("MagicDragonInfoShowWindow/root/Army/content/title/Text: Fire Dragon", baron);
            // Lady Ash's eagle tower is higher than the scout's: the report hides what it saw.
            string ash = log.Substring(log.IndexOf("MailView: Window#/Scroll/1 pressed"));
            // The second scout sees only a title: the defending formation is replaced by the
            // hidden-formation text.
            Assert.Contains(R + "DefenceTeam/Title: Defending formation (hidden: their eagle tower is higher than yours)", ash);
            // No role item at all may be drawn after the second mail is pressed, so the hidden
            // report shows no hero slots, not merely empty ones.
            Assert.DoesNotContain("MailRoleItem", ash);
        }

        /// <summary>
        /// The guardian account helps defend the city at (101,101). The steps locate it, tap twice
        /// to reach its menu, recall through the menu's button, then open the queue panel and
        /// recall a second army from the war info window.
        /// </summary>
        [Fact]
        public void HelpDefenceArmiesAreRecalledFromTheHelpedCitysMenuAndFromTheWarInfoWindow()
        {
            string log = StartFixture.Play("guardian", MapBtn, Pos + "InputX=101", Pos + "InputY=101", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle?",
                "FunctionCircle/BtnS/2/1", "UIBackLayerB?", "FormationWindow/SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure", "UIBackLayerB?", "FormationWindow/closeBtn",
                "MapViewPage/MainView_HideNode/TS_MainButtomView/LeftView/QuikQueuePanel/0", "WarInfoWindow/Root/leftContent/ScrollList/1", "WarInfoWindow?",
                "WarInfoWindow/Root/rightContent/BtnGroupPanel/back", "PopWindow/root/Op/Btn_Sure", "WarInfoWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("FunctionCircle/BtnS/2/1/Writing: Recall the help", log);
            // The slice before the recall_dispatch request holds the formation picker as first
            // shown: both formations listed and one marked as helping an ally.
            string menu = log.Substring(0, log.IndexOf("request /game/garrison_port/recall_dispatch"));
            Assert.Contains("UIBackLayerB/FormationItem/Text: Formation 1", menu);
            Assert.Contains("UIBackLayerB/FormationItem/Text: Formation 2", menu);
            Assert.Contains("UIBackLayerB/FormationItem/FormationState/stateText: Helping an ally defend", menu);
            // Everything after the menu's recall. Formation 1, the one recalled, is no longer in
            // the picker, while the war info list still shows the second help army.
            string recalled = log.Substring(log.IndexOf("request /game/garrison_port/recall_dispatch"));
            Assert.Contains("tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): The formation is recalled.", recalled);
            Assert.DoesNotContain("FormationItem/Text: Formation 1", recalled);
            Assert.Contains("WarInfoWindow/Root/leftContent/ScrollList/1/content/infoPanel/targetpanel/nameLv/targetName: Brenna", recalled);
            // The war info window's recall sends occ_recall, a different request from the menu's
            // recall_dispatch, so this slice starts at it and checks that recall's own tip and
            // timer.
            string back = log.Substring(log.IndexOf("request /game/fight/occ_recall"));
            Assert.Contains("The formation is recalled.", back);
            // The timer is matched only by its "00:04:" prefix, so any remaining time between four
            // and five minutes passes and the exact second of the run does not matter.
            Assert.Contains("WarInfoWindow/Root/leftContent/ScrollList/1/content/infoPanel/timePanel/Slider/TimeValue: 00:04:", back);
            // On its way home the army heads for the castle at (100,100).
            Assert.Contains("WarInfoWindow/Root/leftContent/ScrollList/1/content/infoPanel/targetpanel/position/value: 100,100", back);
        }

        /// <summary>
        /// T is the garrison view's prefix, Grid a team item in it, Back the send-home button and
        /// Tab the right-hand tab strip. The steps open city building 10008, reach the garrison
        /// tab, select the second team, then a step joining the first and second team items with
        /// "&gt;", after which the change_pos request is expected.
        /// </summary>
        [Fact]
        public void AlliesGarrisonsAreShownSwappedAndSentHomeThenTheirTabIsRefused()
        {
            const string T = "CityDefenceWindow/Window#/Info/CityDefenceView_Info/Team/", Grid = T + "Team/Panel/Grid/TeamItem(Clone)", Back = T + "Op/Friend/Btn_Back", Tab = "CityDefenceWindow/Window#/RightPageTagPref/";
            string log = StartFixture.Play("stronghold", "Background@zhucheng_scene_Combined(Clone)/devel/10008", "UIBackLayer?", "UIBackLayer?", "UIBackLayer?",
                "UIBackLayer/BuildingFunctionCircle/BtnS/3/Btn(Clone)", Tab + "2/UnSelect", "CityDefenceWindow?", Grid + "#2", "CityDefenceWindow?", Grid + "#1>" + Grid + "#2", "CityDefenceWindow?",
                Back, "PopWindow/root/Op/Btn_Sure", "CityDefenceWindow?", Back, "PopWindow/root/Op/Btn_Sure", Tab + "0/UnSelect", Tab + "2/UnSelect");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("CityDefenceWindow/Window#/title/value: Allies' garrisons", log);
            // Both garrisons are drawn before any change: the dragon's and a hero's levels and the
            // two teams' power values, 1400 and 300.
            Assert.Contains(T + "maigcDragonItem/roleInfo/Level/Text: Lv.4", log);
            Assert.Contains(T + "Army/temp(Clone)/roleInfo/Level/Text: Lv.10", log);
            Assert.Contains(T + "FightValue/value: 1400", log);
            Assert.Contains(T + "FightValue/value: 300", log);
            // From the change_pos request on; earlier lines would still hold the old order.
            string swapped = log.Substring(log.IndexOf("request /game/garrison_port/change_pos"));
            Assert.Contains("The garrisons have changed places.", swapped);
            // In .NET regex "." does not match a newline, so this pattern needs the first name to
            // end its line and the second team item's name to sit on the very next line: the
            // swapped order, adjacent.
            Assert.Matches("Grid/TeamItem\\(Clone\\)/root/Panel/Text: Oswin\n.*Grid/TeamItem\\(Clone\\)/root/Panel/Text: Brenna", swapped);
            // Brenna's team, chosen, is sent home: Oswin's, first again, is shown and sent home after it.
            string home = swapped.Substring(swapped.IndexOf("request /game/garrison_port/repatriate"));
            // The confirmation pop-up is searched in the whole swapped slice, since it is logged
            // before the repatriate request it leads to.
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Send this ally's formation home?", swapped);
            Assert.Contains(T + "Army/temp(Clone)/roleInfo/Level/Text: Lv.6", home);
            // Splitting on a text yields one more piece than it has occurrences, so Length - 1
            // counts them. Two send-home tips give three pieces and the count 2: both garrisons
            // were sent home.
            Assert.Equal(2, home.Split("The ally's formation is sent home.").Length - 1);
            // With no garrison left, pressing the garrison tab again is refused with this tip
            // instead of opening an empty list.
            Assert.Contains("tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): No ally garrisons your city.", home);
        }

        /// <summary>
        /// The patroller account opens the town at (110,104), takes its menu's first button,
        /// switches tabs 2 then 1, and presses the head of the second patrol row, which opens the
        /// formation picker.
        /// </summary>
        [Fact]
        public void APatrolAsksForItsEventsAndItsHeadShowsItsAwardsSoFar()
        {
            const string W = "MapTownTeamWindow/";
            string log = StartFixture.Play("patroller", MapBtn, Pos + "InputX=110", Pos + "InputY=104", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle/BtnS/0/0",
                W + "TopPageTagPref/2/UnSelect", W + "TopPageTagPref/1/UnSelect", "MapTownTeamWindow?", W + "Panel/ScrollRect/1/head", "FormationWindow?", "UIBackLayerB?");

            Assert.Equal(0, StartFixture.LastExit);
            // The patrol tab loads its events with look_event; the earlier tab reports no garrison
            // in this town.
            Assert.Contains("request /game/look_event", log);
            Assert.Contains("tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): No army garrisons this town.", log);
            // 3/4 is the patrol count shown in the window, and the rows carry each patrol's name
            // and its value under the "mailitary" field, 1020 and 977.
            Assert.Contains(W + "PatrolInfo/Num: 3/4", log);
            Assert.Contains(W + "Panel/ScrollRect/0/info/name: Brenna", log);
            Assert.Contains(W + "Panel/ScrollRect/1/info/mailitary: 1020", log);
            Assert.Contains(W + "Panel/ScrollRect/2/info/mailitary: 977", log);
            // Only what follows the head's press: its look_info request, the experience gathered
            // and the formation's patrol state.
            string head = log.Substring(log.IndexOf("Panel/ScrollRect/1/head pressed"));
            Assert.Contains("request /game/look_info", head);
            Assert.Contains("FormationWindow/SelectFormationWindow/Window#/InfoRoot/Desc1: Hero experience gathered so far: 450", head);
            Assert.Contains("UIBackLayerB/FormationItem/FormationState/stateText: On patrol", head);
            // Zhao Yun's soldiers left, as the patrol's events answered.
            Assert.Contains("UIBackLayerB/0/info/Soldier/Num: 180/1300", head);
        }

        /// <summary>
        /// The hero opens the near list, the detailed minimap, the world list and the main land,
        /// then returns to the city. Each window is awaited before the next press.
        /// </summary>
        [Fact]
        public void TheMapShowsWhatIsNearTheCastleThenTheWorldThenTheCity()
        {
            string log = StartFixture.Play("hero", MapBtn, NearBtn, "NearMapWindow?", "NearMapWindow/closeBtn/close",
                "MapViewPage/MainView_HideNode/UpMoveNode/RightTopView/miniMapBtn", "DetailMiniMapWindow?", "DetailMiniMapWindow/BtnInfo/WorldBtn", "MapWorldWindow?",
                "MapWorldWindow/BtnInfo/MainLandBtn", "DetailMiniMapWindow/CloseBtn", CityBtn, "TS_MainPage?");

            Assert.Equal(0, StartFixture.LastExit);
            // The radar's list is filled from the point_around reply, so this reply must be logged
            // for the monster rows that follow.
            Assert.Contains("Start: reply to /game/point_port/point_around", log);
            // The monsters of the radar, nearest first, with their level and distance.
            Assert.Contains("NearMapWindow/SrollLsit/0/Info/Name: Bandits", log);
            Assert.Contains("NearMapWindow/SrollLsit/0/Info/text_distance: 4 km", log);
            Assert.Contains("NearMapWindow/SrollLsit/1/Info/Name: Wolf Pack", log);
            Assert.Contains("NearMapWindow/SrollLsit/1/Lv/text: 2", log);
            // The minimap's legend and castles come from get_map_info; the world list shows the
            // servers, with index 2 asserted here.
            Assert.Contains("Start: reply to /game/point_port/get_map_info", log);
            // The legend: the tags on the castles (the own, the guild leader's and the members').
            Assert.Contains("DetailMiniMapWindow/HintPanel/item(Clone)/Writing: Guild leader", log);
            Assert.Contains("MapWorldWindow/Scroll/Content/2/Name: #2 Server 2", log);
            // Returning to the city closes MapViewPage, and the main page's button then reads
            // "World" again.
            Assert.Contains("Start: window closed: MapViewPage", log);
            Assert.Contains("TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/mapViewBtn/Text: World", log);
        }

        /// <summary>
        /// The resource tab is opened, a wait lets the search types fill, the level selector is
        /// raised and a search run; a final press returns the tab to the monsters.
        /// </summary>
        [Fact]
        public void TheResourcesComeFromTheTileDataAndASearchWithoutMatchSaysSo()
        {
            // The search button shows once the tab's search types are listed (a row a frame).
            string log = StartFixture.Play("hero", MapBtn, NearBtn, "NearMapWindow/PageTagPref/1/UnSelect", "NearMapWindow?", "wait:2",
                "NearMapWindow/SearchPart/lvSelectContainer/add", "NearMapWindow/SearchPart/button_search", "NearMapWindow/PageTagPref/0/UnSelect");

            // The resource rows come from the map's tile data: farmland first, at X:102 Y:106,
            // then timberland.
            Assert.Contains("NearMapWindow/SrollLsit/0/Info/Name: Farmland", log);
            Assert.Contains("NearMapWindow/SrollLsit/0/Info/PosBtn/Text: X:102 Y:106", log);
            Assert.Contains("NearMapWindow/SrollLsit/1/Info/Name: Timberland", log);
            // Only level 1 farmland lies near the castle. (The list's tab is kept in a model across
            // runs: the last step turns it back to the monsters.)
            Assert.Contains("Start: tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): No Farmland of this level is near your castle.", log);
            // The exit code is checked last here; all assertions must pass either way, so the
            // order changes nothing.
            Assert.Equal(0, StartFixture.LastExit);
        }

        // The tile menu (FunctionCircle) is no window: the host's steps reach it once a shown
        // object that is no window counts as open (see the report's Program.cs change).

        [Fact]
        public void AMonsterIsLookedAtAndTheSecondLevelNeedsTheFirstKilled()
        {
            // The first monster's info window is opened and closed, then the second monster is
            // reached from its row and attacked from its tile menu.
            string log = StartFixture.Play("hero", MapBtn, NearBtn, "NearMapWindow/SrollLsit/0/Info/CheckBtn", "MapMonsterInfoWindow?",
                "MapMonsterInfoWindow/Panel/btn_close", "NearMapWindow/SrollLsit/1/Info/Btn_Goto", "FunctionCircle?", "FunctionCircle/BtnS/2/1");

            // The info window's title puts the name and level together with two spaces between
            // them, and the string must match exactly.
            Assert.Contains("MapMonsterInfoWindow/Panel/Title/Text: Bandits  Lv.1", log);
            Assert.Contains("MapMonsterInfoWindow/Panel/recommendFightValue: Troops advised: 100", log);
            // X:95 Y:99 is the second monster's tile; the team cases later march to the same
            // place.
            Assert.Contains("FunctionCircle/InfoPanel/PositionText: <color=#73fb3eff>X:95 Y:99</color>", log);
            Assert.Contains("FunctionCircle/BtnS/2/1/Writing: Attack", log);
            Assert.Contains("FunctionCircle/BtnS/3/2/Writing: Gather a team", log);
            // The level 2 monster is refused locally with this tip, since no level 1 kill is
            // recorded for the hero.
            Assert.Contains("Start: tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): Defeat a level 1 Wolf Pack first: then level 2 may be attacked.", log);
        }

        /// <summary>
        /// The first monster is attacked from its row's tile menu. Reopening and closing the near
        /// list and waiting for MapViewPage gives the march time to fight and come back.
        /// </summary>
        [Fact]
        public void AMonsterIsAttackedTheMarchFightsAndComesHomeWithItsAwards()
        {
            string log = StartFixture.Play("hero", MapBtn, NearBtn, "NearMapWindow/SrollLsit/0/Info/Btn_Goto", "FunctionCircle/BtnS/3/1", "SelectFormationWindow?",
                "SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure", NearBtn, "NearMapWindow/closeBtn/close", "MapViewPage?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("goToBattle/destinationTitle/back/name: Lv.1 Bandits", log);
            // The formation picker shows the target and the orders the march costs, 1 of 50.
            Assert.Contains("goToBattle/costTitle/desc: Orders: 1/50", log);
            Assert.Contains("request /game/fight/marching", log);
            // The fight's outcome reaches the client as a map_result push, not as a reply to the
            // marching request.
            Assert.Contains("Start: push map_result", log);
            // Back home with 300 gold, the march queue free again.
            Assert.Contains("Res2/text_num: <color=#ffffffff>5300</color>", log);
            // 0/2 means no march is out any more.
            Assert.Contains("QuikQueuePanel/0/Desc: 0/2", log);
        }

        /// <summary>
        /// The farmland is reached from the resource tab, gathered with the first formation, then
        /// recalled from the war info window. The near list is turned back to its monster tab at
        /// the end.
        /// </summary>
        [Fact]
        public void TheFarmlandIsGatheredAndTheFormationRecalledWithItsFood()
        {
            const string W = "WarInfoWindow/Root/";
            string log = StartFixture.Play("hero", MapBtn, NearBtn, "NearMapWindow/PageTagPref/1/UnSelect", "NearMapWindow/SrollLsit/0/Info/Btn_Goto", "FunctionCircle/BtnS/3/1",
                "SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure", "MapViewPage/MainView_HideNode/TS_MainButtomView/LeftView/QuikQueuePanel/0", "WarInfoWindow?",
                W + "rightContent/BtnGroupPanel/back", "PopWindow/root/Op/Btn_Sure", W + "closeBtn", NearBtn, "NearMapWindow/PageTagPref/0/UnSelect", "NearMapWindow/closeBtn/close", "MapViewPage?");

            Assert.Equal(0, StartFixture.LastExit);
            // While it gathers, the war info row shows the farmland as target and 500 as its load.
            Assert.Contains("ScrollList/0/content/infoPanel/targetpanel/nameLv/targetName: Farmland", log);
            Assert.Contains("infoPanel/LoadPanle/value: 500", log);
            Assert.Contains("BtnGroupPanel/back/Text: Recall", log);
            // The food gathered so far, from the server's count and the time gone by.
            Assert.Matches("pop-up: PopWindow/root/Lbl_Content: Recall formation 1\\? It has gathered 1[12][0-9] Food\\.", log);
            Assert.Contains("request /game/fight/collect_recall", log);
            // After the recall the food held reads 3400, and the queue shows no march out.
            Assert.Contains("Res3/text_num: <color=#ffffffff>3400</color>", log);
            Assert.Contains("QuikQueuePanel/0/Desc: 0/2", log);
        }

        /// <summary>
        /// The farmland's info window is opened and closed, then the second resource row's gather
        /// is pressed and refused for the player's level.
        /// </summary>
        [Fact]
        public void AResourcePointIsLookedAtAndOneAboveThePlayersLevelIsNotGathered()
        {
            string log = StartFixture.Play("hero", MapBtn, NearBtn, "NearMapWindow/PageTagPref/1/UnSelect", "NearMapWindow?", "NearMapWindow/SrollLsit/0/Info/CheckBtn",
                "MapResouresInfoWindow?", "MapResouresInfoWindow/Confirm/btn_close", "NearMapWindow/SrollLsit/1/Info/Btn_Goto", "FunctionCircle?", "FunctionCircle/BtnS/3/1",
                NearBtn, "NearMapWindow/PageTagPref/0/UnSelect");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("MapResouresInfoWindow/Confirm/Title: Farmland", log);
            // The tile menu shows the point's base output, 500 an hour, before any gathering.
            Assert.Contains("FunctionCircle/ResPointInfoPanel/baseSpeed/baseText: 500 an hour", log);
            Assert.Contains("FunctionCircle/BtnS/3/1/Writing: Gather", log);
            // The refusal is shown as a tip; the case checks only the tip, not whether a request
            // was sent.
            Assert.Contains("Start: tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): Gathering here needs level 6.", log);
        }

        /// <summary>
        /// Move is the tile menu's move-city button, and Sure the move window's confirm. This local
        /// Sure hides the class's Sure of the same name within this method. The tap at 800,360
        /// picks tile X:101 Y:101; the later tap at 900,360 picks a tile the city cannot stand on.
        /// </summary>
        [Fact]
        public void TheCityMovesToATappedTileForDiamondsAndNotOntoATileItCannotStandOn()
        {
            const string Move = "FunctionCircle/BtnS/2/0", Sure = "MapCityMoveWin/moveNode/SureButton";
            string log = StartFixture.Play("hero", MapBtn, "Background/@800,360", "FunctionCircle?", Move, "MapCityMoveWin?", Sure, "MapViewPage?",
                "Background/@900,360", Move, Sure, "MapViewPage?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("FunctionCircle/InfoPanel/PositionText: <color=#73fb3eff>X:101 Y:101</color>", log);
            Assert.Contains("MapCityMoveWin/moveNode/SureButton/Text: Move the city", log);
            Assert.Contains("reply to /game/scene/move_castle", log);
            // After the move the map's coordinate field reads the new X, 101.
            Assert.Contains("MapViewPage/MainView_NoHide/top/Pos/InputX/Text: 101", log);
            // 80 of the 100 diamonds paid; the tile beside the moved city is no place for it.
            Assert.Contains("Lbl_Content(Clone): The city cannot be built on this tile.", log);
            // Exactly one move_castle request: the second move is refused before it reaches the
            // server.
            Assert.Equal(1, log.Split("request /game/scene/move_castle").Length - 1);
            Assert.Contains("Res1/text_num: <color=#ffffffff>20</color>", log);
        }

        /// <summary>
        /// Pos prefixes the map's coordinate inputs and locate button; Tap is the tap the steps use
        /// on a located tile. C# lets a const field be used above its declaration, so the cases
        /// before this line can already use both.
        /// </summary>
        private const string Pos = "MapViewPage/MainView_NoHide/top/Pos/", Tap = "Background/@640,360";

        /// <summary>
        /// Up is the town upgrade panel. The steps locate the town at (116,96) and try to attack
        /// it, then locate the guild's town at (110,104), open its buildings and press upgrade.
        /// </summary>
        [Fact]
        public void TheGuildsTownIsLevelledUpFromItsStoreAndATownBeyondItsInfluenceIsNotAttacked()
        {
            const string Up = "MapTownBuildingInfoWindow/TownUpgradeDetailPanel/";
            string log = StartFixture.Play("hero", MapBtn, Pos + "InputX=116", Pos + "InputY=96", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle?",
                "FunctionCircle/BtnS/3/1", "PopWindow/root/Op/Btn_Sure", Pos + "InputX=110", Pos + "InputY=104", Pos + "locateBtn", "FunctionCircle?", Tap, Tap,
                "FunctionCircle/BtnS/2/2",
                "MapTownBuildingInfoWindow?", Up + "Part_BuildingOperation/UpgradeBtn");

            // Ashford asks 3000 influence; the guild's Riverford and Stonebridge give 2700.
            Assert.Contains("FunctionCircle/CityInfoPanel/Name: Ashford", log);
            // The attack is refused in a pop-up that the next step confirms; this text is the one
            // the victor and castellan cases expect too.
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Your guild needs 3000 influence over the towns to attack Ashford.", log);
            // Riverford's 150 exp of the 300 of level 3 cost 75 wood and 75 stone of its store.
            Assert.Contains(Up + "Part_Exp/textCityLv/Text: Lv.2/Lv.5", log);
            Assert.Contains(Up + "Part_BuildingOperation/resCostGrid/ResCostItem(Clone)/Writing: <color=#d58cffff>75</color>", log);
            // The upgrade is sent as up_town_level and answered with its tip.
            Assert.Contains("request /game/town_port/up_town_level", log);
            Assert.Contains("Lbl_Content(Clone): The town is levelled up.", log);
            Assert.Equal(0, StartFixture.LastExit);
        }

        /// <summary>
        /// The horse yard is the town's second building tab. Its upgrade button is pressed to start
        /// production.
        /// </summary>
        [Fact]
        public void TheTownsHorseYardMakesWarHorsesFromItsStoredWood()
        {
            const string W = "MapTownBuildingInfoWindow/", Op = W + "CityDefenceDetailPanel/Part_BuildingOperation/";
            string log = StartFixture.Play("hero", MapBtn, Pos + "InputX=110", Pos + "InputY=104", Pos + "locateBtn", "FunctionCircle?", Tap, Tap,
                "FunctionCircle/BtnS/2/2", W + "AllBuildingsTag/1/UnSelect", "MapTownBuildingInfoWindow?", Op + "UpgradeBtn");

            // Ten horses of level 2 at 20 wood and 60 seconds each.
            Assert.Contains(Op + "resCostGrid/ResCostItem(Clone)/Writing: <color=#d58cffff>200</color>", log);
            // Ten horses at 60 seconds each is 600 seconds, shown as 00:10:00, and ten at 20 wood
            // each is the 200 wood asserted above.
            Assert.Contains(Op + "text_costTime: 00:10:00", log);
            // The slider stands at its maximum, 10 of 10, so the whole batch is made.
            Assert.Contains(Op + "productSliderContainer/productSlider/count: 10/10", log);
            Assert.Contains("reply to /game/map_build_port/product_goods", log);
            // Any line with "Exception" in the log fails the case, even when every expected line
            // was found.
            Assert.DoesNotContain("Exception", log);
        }

        /// <summary>
        /// A formation garrisons the guild's town, is recalled from its menu, then wood and iron
        /// are donated from the town's task window. The local Go and Sure hide the class's fields;
        /// this Go has no FormationWindow prefix.
        /// </summary>
        [Fact]
        public void AFormationGarrisonsTheGuildsTownIsRecalledAndWoodIsDonatedButNoIronHeld()
        {
            const string Go = "SelectFormationWindow/Window#/Btn_Go", Sure = "PopWindow/root/Op/Btn_Sure", D = "MapTownTaskWindow/Confirm/Donate/DonationList/";
            string log = StartFixture.Play("hero", MapBtn, Pos + "InputX=110", Pos + "InputY=104", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle/BtnS/1/1",
                Go, Sure, Tap, "FunctionCircle?", "FunctionCircle/BtnS/2/2", "SelectFormationWindow?", Go, Sure, Tap, "FunctionCircle/BtnS/3/3",
                "MapTownTaskWindow/Confirm/TopPageTagPref/2/UnSelect", "MapTownTaskWindow?", D + "0/BtnDonate/BtnDonate", D + "1/BtnDonate/BtnDonate",
                "MapTownTaskWindow/Confirm/Background/btnClose/close", "MapViewPage?");

            // The garrison march uses marching_town, unlike a monster's marching or a city's
            // marching_role.
            Assert.Contains("request /game/fight/marching_town", log);
            // Garrisoned, the town's menu offers the recall; the formation's place is the town.
            Assert.Contains("FunctionCircle/BtnS/2/2/Writing: Recall the garrison", log);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Recall the formation?", log);
            Assert.Contains("request /game/fight/town_recall", log);
            // The recall's own tip.
            Assert.Contains("Lbl_Content(Clone): The formation is recalled.", log);
            // Riverford's level 2 takes 1000 wood for 100 gold (the city's sawmill adds a little
            // wood as it runs), or 500 iron for 60.
            Assert.Matches("Res4/text_num: <color=#ffffffff>20[0-9][0-9]</color>", log);
            Assert.Contains(D + "1/Title/Writing: Donate Iron", log);
            // One contribute request: the wood donation. The iron donation is refused locally with
            // its tip.
            Assert.Equal(1, log.Split("request /game/town_port/contribute").Length - 1);
            // The iron row's award shows 60, the gold the existing comment names for 500 iron.
            Assert.Contains(D + "1/AwardScrollList/0/bottonRightTextBG/Text: 60", log);
            Assert.Contains("Lbl_Content(Clone): Iron is not enough.", log);
            Assert.Equal(0, StartFixture.LastExit);
        }

        /// <summary>
        /// The town at (110,104) is located and its menu's first button opens its team window.
        /// </summary>
        [Fact]
        public void ATownsDefenceIsReadFromItsTile()
        {
            // Located, the guild's town is selected only (its buildings asked): the first tap drops that, the second opens its menu.
            string log = StartFixture.Play("hero", MapBtn, Pos + "InputX=110", Pos + "InputY=104", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle?",
                "FunctionCircle/BtnS/0/0", "MapTownTeamWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("FunctionCircle/CityInfoPanel/Name: Riverford", log);
            Assert.Contains("FunctionCircle/BtnS/1/1/Writing: Garrison", log);
            // The town's defence is read from get_town_info: influence 1200 and defence 3 of 5.
            Assert.Contains("reply to /game/point_port/get_town_info", log);
            Assert.Contains("MapTownTeamWindow/TownInfo/Information/InfluenceText: 1200", log);
            Assert.Contains("MapTownTeamWindow/TownInfo/Information/DefenceInfo: 3/5", log);
        }

        /// <summary>
        /// The first city in the near list's city tab is attacked, and the march is checked in the
        /// war info window before the list returns to its monster tab.
        /// </summary>
        [Fact]
        public void AnotherPlayersCityIsAttackedAndTheMarchIsOnItsWay()
        {
            string log = StartFixture.Play("hero", MapBtn, NearBtn, "NearMapWindow/PageTagPref/2/UnSelect", "NearMapWindow/SrollLsit/0/Info/Btn_Goto", "FunctionCircle/BtnS/3/2",
                "SelectFormationWindow?", "SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure",
                "MapViewPage/MainView_HideNode/TS_MainButtomView/LeftView/QuikQueuePanel/0", "WarInfoWindow?", "WarInfoWindow/Root/closeBtn", NearBtn, "NearMapWindow/PageTagPref/0/UnSelect");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("goToBattle/destinationTitle/back/name: Lv.6 Baron Wolf's city", log);
            // An attack on a player's city goes out as marching_role.
            Assert.Contains("reply to /game/fight/marching_role", log);
            // The war info row shows the target city's position, 104,98, and offers the speed-up.
            Assert.Contains("ScrollList/0/content/infoPanel/targetpanel/position/value: 104,98", log);
            Assert.Contains("BtnGroupPanel/speed/Text: Speed up", log);
        }

        /// <summary>
        /// Func prefixes the march function window and Btns the war info buttons. Its confirm is
        /// pressed twice for the speed-up, once more for the recall.
        /// </summary>
        [Fact]
        public void AMarchIsSpeededUpOnceAtVipZeroThenRecalledForDiamonds()
        {
            const string Func = "MapArmyFuncWindow/Confirm/", Btns = "WarInfoWindow/Root/rightContent/BtnGroupPanel/";
            string log = StartFixture.Play("hero", MapBtn, NearBtn, "NearMapWindow/PageTagPref/2/UnSelect", "NearMapWindow/SrollLsit/0/Info/Btn_Goto", "FunctionCircle/BtnS/3/2",
                "SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure", "MapViewPage/MainView_HideNode/TS_MainButtomView/LeftView/QuikQueuePanel/0",
                Btns + "speed", "MapArmyFuncWindow?", Func + "btnPanel/Btn_Sure", Func + "btnPanel/Btn_Sure", Func + "btn_close",
                Btns + "back", "MapArmyFuncWindow?", Func + "btnPanel/Btn_Sure", "WarInfoWindow?", "WarInfoWindow/Root/closeBtn", NearBtn, "NearMapWindow/PageTagPref/0/UnSelect");

            Assert.Equal(0, StartFixture.LastExit);
            // No Swift Boots in the bag: the mall's 50 diamonds are asked of the 100 held.
            Assert.Contains("MapArmyFuncWindow/Confirm/Info/limitInfo/value: 0/1", log);
            // 50/100 is the diamond cost against the diamonds held.
            Assert.Contains("MapArmyFuncWindow/Confirm/btnPanel/CostPoint/Text: <color=#ffffffff>50/100</color>", log);
            // Only one speed_up request: the second confirm is refused by the VIP limit tip.
            Assert.Equal(1, log.Split("request /game/fight/speed_up").Length - 1);
            Assert.Contains("Lbl_Content(Clone): A march may be speeded up 1 times at your VIP level.", log);
            // The Recall Horn's 30 of the 50 diamonds left; the march turns home.
            Assert.Contains("MapArmyFuncWindow/Confirm/Info/goback/value: The army turns back at once.", log);
            // After the speed-up, 50 diamonds remain, and the recall costs 30 of them.
            Assert.Contains("MapArmyFuncWindow/Confirm/btnPanel/CostPoint/Text: <color=#ffffffff>30/50</color>", log);
            Assert.Contains("reply to /game/fight/recall", log);
            // LastIndexOf takes the last map_state push, so this slice holds only the state after
            // the recall.
            string after = log.Substring(log.LastIndexOf("push map_state"));
            Assert.DoesNotContain("BtnGroupPanel/back/Text", after);
            Assert.Contains("BtnGroupPanel/speed/Text: Speed up", after);
        }

        [Fact]
        public void FavouritesAreRenamedAndDeletedAndACityIsNotScoutedWithoutAnEagleTower()
        {
            // The first favourite is renamed by typing into its field, the second deleted with its
            // Btn2. The near list then leads to a city whose scout is tried without an eagle
            // tower.
            string log = StartFixture.Play("hero", MapBtn, "MapViewPage/MainView_NoHide/top/Pos/favoriteBtn", "FavoriteWindow?",
                "FavoriteWindow/ListPanel/ScrollList/0/InputField=Wolf den", "FavoriteWindow/ListPanel/ScrollList/1/root/Btn2", "FavoriteWindow?",
                "FavoriteWindow/closeBtn/close", NearBtn, "NearMapWindow/PageTagPref/2/UnSelect", "NearMapWindow/SrollLsit/0/Info/Btn_Goto", "FunctionCircle?",
                "FunctionCircle/BtnS/2/1", NearBtn, "NearMapWindow/PageTagPref/0/UnSelect");

            Assert.Equal(0, StartFixture.LastExit);
            // The list shows the server's points, last first.
            Assert.Contains("FavoriteWindow/ListPanel/ScrollList/0/InputField: Farmland east", log);
            Assert.Contains("FavoriteWindow/ListPanel/ScrollList/1/PosBtn/Text: X:104 Y:98", log);
            // The rename and the delete are both sent to the server and answered.
            Assert.Contains("Start: reply to /game/point_port/change_collect_name", log);
            Assert.Contains("Lbl_Content(Clone): The point is renamed.", log);
            Assert.Contains("Start: reply to /game/point_port/delete_collect_point", log);
            // From the delete on, the list must show the renamed point at row 0.
            string after = log.Substring(log.IndexOf("delete_collect_point"));
            Assert.Contains("FavoriteWindow/ListPanel/ScrollList/0/InputField: Wolf den", after);
            // Cut at the window's close press, the check covers only the list as drawn after the
            // delete: no second row's position button.
            Assert.DoesNotContain("ScrollList/1/PosBtn", after.Substring(0, after.IndexOf("closeBtn")));
            // The city's tile menu shows its progress value, 1800 of 2400.
            Assert.Contains("FunctionCircle/ProgressInfoPanel/ProgressValue: 1800/2400", log);
            Assert.Contains("Lbl_Content(Clone): Build an eagle tower to scout.", log);
        }

        [Fact]
        public void TheTeamsGatheringOnAMonsterAreListedAndOneAboveThePlayersLevelIsNotJoined()
        {
            // The second monster's team entry opens the team list, and the second team's join is
            // pressed. This case reads no exit code.
            string log = StartFixture.Play("hero", MapBtn, NearBtn, "NearMapWindow/SrollLsit/1/Info/Btn_Goto", "FunctionCircle/BtnS/3/2", "TeamCreatWindow?",
                "TeamCreatWindow/root/content/rightInfo/ScrollList/1/root/right/OkBtn");

            Assert.Contains("Start: reply to /game/concentrate/get_team_info", log);
            Assert.Contains("TeamCreatWindow/root/content/leftInfo/targetInfo/nameAndLv/name: Wolf Pack", log);
            // The team window's limit is 5 members; the second team already has 2 of them.
            Assert.Contains("TeamCreatWindow/root/content/leftInfo/infoPanel/numLimit/value: 5", log);
            Assert.Contains("ScrollList/0/root/left/P1/NamePanel/value: Baron Wolf's team", log);
            Assert.Contains("ScrollList/1/root/left/P1/NamePanel/value: Lady Ash's team", log);
            Assert.Contains("ScrollList/1/root/left/P1/NamePanel/value/PeoplePanel/value: 2/5", log);
            // Lady Ash's team asks level 8; the player is level 5.
            Assert.Contains("Lbl_Content(Clone): Your level is below the team's level limit.", log);
        }

        /// <summary>
        /// C prefixes the team list, R the team room. The local Sure and Go hide the class's
        /// fields. A team is made, invited twice and disbanded, then another team is joined and
        /// left through the same dissolve button.
        /// </summary>
        [Fact]
        public void ATeamIsMadeInvitedAndDisbandedThenAnotherJoinedAndLeft()
        {
            const string C = "TeamCreatWindow/root/content/", R = "TeamRoomWindow/root/", Sure = "PopWindow/root/Op/Btn_Sure", Go = "SelectFormationWindow/Window#/Btn_Go";
            string log = StartFixture.Play("hero", MapBtn, NearBtn, "NearMapWindow/SrollLsit/1/Info/Btn_Goto", "FunctionCircle/BtnS/3/2", C + "leftInfo/CreatBtn", Go, Sure,
                "TeamRoomWindow?", R + "content/leftInfo/InvitationBtn", R + "content/leftInfo/InvitationBtn", R + "downPanel/BtnPanel/DissolveBtn", Sure,
                NearBtn, "NearMapWindow/SrollLsit/1/Info/Btn_Goto", "FunctionCircle/BtnS/3/2", C + "rightInfo/ScrollList/0/root/right/OkBtn", Go, Sure,
                "TeamRoomWindow?", R + "downPanel/BtnPanel/DissolveBtn", Sure);

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("request /game/concentrate/create", log);
            // Just made, the team holds only the player, 1 of 5, listed at level 5.
            Assert.Contains(R + "title/Txt_Title: Team (1/5)", log);
            Assert.Contains(R + "content/rightInfo/ScrollList/0/Panel/nameAndLv/lv: Lv.5", log);
            // Invited once; the second press within 8 seconds is refused.
            Assert.Equal(1, log.Split("request /game/concentrate/send_invite").Length - 1);
            Assert.Contains("Lbl_Content(Clone): Invite again after 8 seconds.", log);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Disband the team?", log);
            // Baron Wolf's team joined: its captain and the player, their power summed.
            string joined = log.Substring(log.IndexOf("request /game/concentrate/join"));
            Assert.Contains(R + "title/Txt_Title: Team (2/5)", joined);
            Assert.Contains(R + "content/rightInfo/ScrollList/1/Panel/nameAndLv/name: Baron Wolf", joined);
            Assert.Contains(R + "downPanel/power/value: Power: 6400", joined);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Leave the team?", joined);
            Assert.Contains("Lbl_Content(Clone): You are out of the team.", joined);
        }
    

        /// <summary>
        /// The lingerer account joins a team and presses leave, but the server refuses the exit.
        /// </summary>
        [Fact]
        public void ATeamWhoseLeavingTheServerRefusesIsKept()
        {
            const string R = "TeamRoomWindow/root/";
            string log = StartFixture.Play("lingerer", MapBtn, NearBtn, "NearMapWindow/SrollLsit/1/Info/Btn_Goto", "FunctionCircle/BtnS/3/2",
                "TeamCreatWindow/root/content/rightInfo/ScrollList/0/root/right/OkBtn", "SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure",
                R + "downPanel/BtnPanel/DissolveBtn", "PopWindow/root/Op/Btn_Sure", "TeamRoomWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // From the exit's reply on: no "out of the team" tip, and the room still counts two
            // members.
            string refused = log.Substring(log.IndexOf("reply to /game/concentrate/exit"));
            Assert.DoesNotContain("You are out of the team.", refused);
            Assert.Contains(R + "title/Txt_Title: Team (2/5)", refused);
        }

        /// <summary>
        /// V prefixes the dragon hole's challenge view. City building 10202 opens it; the first
        /// floor's pass award is taken, the second floor selected and a team created for it.
        /// </summary>
        [Fact]
        public void TheDragonsHoleGivesTheFirstFloorsPassAwardAndRefusesALockedFloor()
        {
            const string V = "ChallengeMagicDragonHoleView/root/mChallengeRoot/";
            string log = StartFixture.Play("hero", "Background@zhucheng_scene_Combined(Clone)/devel/10202", "BuildingFunctionCircle/BtnS/2/Btn(Clone)",
                "ChallengeMagicDragonHoleView?", V + "left/scrollRect/0/ItemPref", "GetAwardWindow?", V + "left/scrollRect/1/SelectBtn", V + "right/CreateBtn");

            // Assert.True with the log as its message prints the whole log when the exit code is
            // not 0.
            Assert.True(StartFixture.LastExit == 0, log);
            // Floor 2 opens at lord level 10 (MapDragonHoleConfig); the commander is 5.
            Assert.Contains("scrollRect/1/nameBg/name: 2. floor", log);
            Assert.Contains("left/everyDay: Challenges today: 3/3", log);
            // The first floor's award is fetched with get_pass_award and shown by name.
            Assert.Contains("request /game/cave/get_pass_award", log);
            Assert.Contains("CommonItem/nameBG/Text: Fire Dragon Scale", log);
            // Creating a team on floor 2 is refused with this tip.
            Assert.Contains("Lbl_Content(Clone): Pass the floor before it first.", log);
            Assert.DoesNotContain("Exception", log);
        }

        // Teams

        [Fact]
        public void TheTeamsInviteesJoinOneIsKickedAndTheRestMarchTogether()
        {
            // The leader makes a team on the second monster, tries to march alone, invites, kicks
            // the first member, and marches with the one left.
            const string R = "TeamRoomWindow/root/";
            string log = StartFixture.Play("hero", MapBtn, NearBtn, "NearMapWindow/SrollLsit/1/Info/Btn_Goto", "FunctionCircle/BtnS/3/2", "TeamCreatWindow/root/content/leftInfo/CreatBtn",
                "SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure", R + "downPanel/BtnPanel/WarBtn", R + "content/leftInfo/InvitationBtn", "TeamRoomWindow?",
                R + "content/rightInfo/ScrollList/0/RemoveBtn", "PopWindow/root/Op/Btn_Sure", "TeamRoomWindow?", R + "downPanel/BtnPanel/WarBtn",
                "MapViewPage/MainView_HideNode/TS_MainButtomView/LeftView/QuikQueuePanel/0", "WarInfoWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // Alone, the leader may not march (TeamSampleConfig: two members at least).
            Assert.Contains("Lbl_Content(Clone): The team marches with 2 members at least.", log);
            // The invitees come with the server's push; Oswin is kicked.
            string before = log.Substring(log.IndexOf("push concentrate_team_info"), log.IndexOf("request /game/concentrate/kick") - log.IndexOf("push concentrate_team_info"));
            Assert.Contains(R + "title/Txt_Title: Team (3/5)", before);
            Assert.Contains(R + "content/rightInfo/ScrollList/0/Panel/nameAndLv/name: Oswin", before);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Kick Oswin out of the team?", before);
            // From the kick's reply on, the room holds two members, 2000 power in all, and the
            // kicked name never appears again.
            string after = log.Substring(log.IndexOf("reply to /game/concentrate/kick"));
            Assert.Contains(R + "title/Txt_Title: Team (2/5)", after);
            Assert.Contains(R + "content/rightInfo/ScrollList/0/Panel/nameAndLv/name: Brenna", after);
            Assert.Contains(R + "downPanel/power/value: Power: 2000", after);
            Assert.DoesNotContain("Oswin", after);
            // The team marches: the room closes and the march heads for the Wolf Pack.
            Assert.Contains("window closed: TeamRoomWindow", after);
            Assert.Contains("push map_state", after);
            // The march then shows "Destination" as its target name, at the monster's tile 95,99.
            Assert.Contains("targetpanel/nameLv/targetName: Destination", after);
            Assert.Contains("targetpanel/position/value: 95,99", after);
        }

        /// <summary>
        /// The outcast account joins a team and is kicked by its leader through a push.
        /// </summary>
        [Fact]
        public void ATeammateKickedByTheLeaderIsOutOfTheTeamAndItsRoom()
        {
            string log = StartFixture.Play("outcast", MapBtn, NearBtn, "NearMapWindow/SrollLsit/1/Info/Btn_Goto", "FunctionCircle/BtnS/3/2",
                "TeamCreatWindow/root/content/rightInfo/ScrollList/0/root/right/OkBtn", "SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure");

            Assert.Equal(0, StartFixture.LastExit);
            // Only what follows the kick push: the tip and the room's closing.
            string kicked = log.Substring(log.IndexOf("push concentrate_team_kick"));
            Assert.Contains("Lbl_Content(Clone): The team leader put you out of the team.", kicked);
            Assert.Contains("window closed: TeamRoomWindow", kicked);
        }

        // The dragon's hole and its cave teams
        private const string Nest = "Background@zhucheng_scene_Combined(Clone)/devel/10202", Hole = "BuildingFunctionCircle/BtnS/2/Btn(Clone)";
        /// <summary>
        /// Hv prefixes the dragon hole view; Room is the team room, as in the team cases.
        /// </summary>
        private const string Hv = "ChallengeMagicDragonHoleView/root/", Room = "TeamRoomWindow/root/";
        /// <summary>
        /// Go here includes the FormationWindow prefix. Cases that declare their own Go or Sure use
        /// those instead.
        /// </summary>
        private const string Go = "FormationWindow/SelectFormationWindow/Window#/Btn_Go", Sure = "PopWindow/root/Op/Btn_Sure";

        [Fact]
        public void TheDragonsHoleShowsItsRankAFloorsTierAwardsAndSellsForCrystals()
        {
            // Shop is the dragon hole's shop view, opened from the view's third right-hand tab
            // after the rank tab.
            const string Shop = Hv + "mShopWindowRoot/MagicDragonHoleShopView/Window/";
            string log = StartFixture.Play("hero", Nest, Hole, Hv + "mChallengeRoot/left/scrollRect/0/CheckBtn", "MagicDragonTierInfoView?",
                "MagicDragonTierInfoView/Bg/btn_close", Hv + "RightPageTagPref/1/UnSelect", "ChallengeMagicDragonHoleView?", Hv + "RightPageTagPref/2/UnSelect",
                Shop + "scrollView/0/Btn", "PopIconWindow/Confirm/Op/Btn_Sure", Shop + "scrollView/1/Btn", "PopIconWindow/Confirm/Op/Btn_Sure", "ChallengeMagicDragonHoleView?");

            Assert.True(StartFixture.LastExit == 0, log);
            // The first floor's tier window shows its name, its fifth tier row as 5 stars, and its
            // enemy text.
            Assert.Contains("MagicDragonTierInfoView/Bg/Top/Text: 1. floor", log);
            Assert.Contains("Bg/scrollRect/4/Desc: 5 stars", log);
            Assert.Contains("Bg/enemyDesc/Text: Infantry and archers hold the first floor.", log);
            // The rank (type 8): the player unranked, his highest floor 1 (get_extra_user's cave).
            Assert.Contains("Bottom/scrollRect/0/name: Ariadne", log);
            Assert.Contains("Bottom/scrollRect/0/trie: 2", log);
            Assert.Contains("mRanking/Num: Not ranked", log);
            // The rank view shows the player's highest floor, 1.
            Assert.Contains("MagicDragonHoleRankView/Bg/tire/Num: 1", log);
            // 120 crystals: a scale for 30 bought, ten for 200 refused.
            Assert.Contains("request /game/shop/buy", log);
            Assert.Contains("window open: GetAwardWindow", log);
            Assert.Contains("Lbl_Content(Clone): Dragon crystals is not enough.", log);
            // 120 crystals less the 30 spent leaves the 90 shown; the 200 purchase is then
            // refused.
            Assert.Contains("ShowResItem/text_num: 90", log);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void ACaveTeamKicksAPushedJoinerIsRefusedToMarchAloneAndMarchesWithAnInvitedOne()
        {
            // The left background press is confirmed before a team is made. The room kicks its
            // pushed second member, tries to march, invites, and marches.
            string log = StartFixture.Play("hero", Nest, Hole, Hv + "mChallengeRoot/left/Background", Sure, Hv + "mChallengeRoot/right/CreateBtn", Go, Sure,
                "TeamRoomWindow?", Room + "content/rightInfo/ScrollList/1/RemoveBtn", Sure, Room + "downPanel/BtnPanel/WarBtn",
                Room + "content/leftInfo/InvitationBtn", "TeamRoomWindow?", Room + "downPanel/BtnPanel/WarBtn");

            Assert.True(StartFixture.LastExit == 0, log);
            // Auto use on: the team is made without asking about it again.
            Assert.Contains("request /game/cave/set_auto_use", log);
            Assert.DoesNotContain("You can turn it on later.", log);
            Assert.Contains("push cave_team_info", log);
            // The pushed joiner makes the room 2 of 3 before the kick.
            Assert.Contains(Room + "title/Txt_Title: Team (2/3)", log);
            Assert.Contains("ScrollList/1/Panel/nameAndLv/name: Brenna", log);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Kick Brenna out of the team?", log);
            // Marching with the leader alone is refused, the same rule as the map teams.
            Assert.Contains("Lbl_Content(Clone): The team marches with 2 members at least.", log);
            // From the cave invite on, the invited member is listed, the power reads 3800, and the
            // fight request is sent.
            string invited = log.Substring(log.IndexOf("request /game/cave_port/send_invite"));
            Assert.Contains("ScrollList/1/Panel/nameAndLv/name: Oswin", invited);
            Assert.Contains(Room + "downPanel/power/value: Power: 3800", invited);
            Assert.Contains("request /game/cave_port/fight", invited);
            Assert.Contains("Lbl_Content(Clone): The team sets out for floor 1.", invited);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void TheOwnCaveTeamIsListedFirstInTheHoleAndDisbanded()
        {
            // Cancel on the auto-use pop-up gives the "turn it on later" text. The team is made,
            // the room closed, reopened from the hole's list and disbanded.
            string log = StartFixture.Play("hero", Nest, Hole, Hv + "mChallengeRoot/right/CreateBtn", "PopWindow/root/Op/Btn_Cancel", Go, Sure,
                Room + "closeBtn", "ChallengeMagicDragonHoleView?", Hv + "mChallengeRoot/right/scrollRect/0/GoBtn", Room + "downPanel/BtnPanel/DissolveBtn", Sure,
                "ChallengeMagicDragonHoleView?");

            Assert.True(StartFixture.LastExit == 0, log);
            Assert.Contains("You can turn it on later.", log);
            // From the room's close press on: the list now puts the player's team first and
            // another player's second.
            string listed = log.Substring(log.IndexOf("TeamRoomWindow: root/closeBtn pressed"));
            Assert.Contains("right/scrollRect/0/TeamName: Commander", listed);
            Assert.Contains("right/scrollRect/0/TeamInfo: 2/3", listed);
            Assert.Contains("right/scrollRect/1/TeamName: Ariadne", listed);
            Assert.Contains("request /game/cave_port/get_cave_team", listed);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Disband the team?", listed);
            // After the quit request the player's team is gone: the other team moves to row 0 and
            // no row 1 is left.
            string disbanded = listed.Substring(listed.IndexOf("request /game/cave_port/quit"));
            Assert.Contains("Lbl_Content(Clone): The team is disbanded.", disbanded);
            Assert.Contains("right/scrollRect/0/TeamName: Ariadne", disbanded);
            Assert.DoesNotContain("scrollRect/1/TeamName", disbanded);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void AnotherPlayersCaveTeamIsJoinedFromTheHolesListAFloorAboveTheLordsLevelRefused()
        {
            const string Teams = Hv + "mChallengeRoot/right/scrollRect/0/GoBtn";
            // Floor 2 is selected and its teams pressed, which is refused; floor 1 is selected and
            // its first team joined.
            string log = StartFixture.Play("hero", Nest, Hole, Hv + "mChallengeRoot/left/scrollRect/1/SelectBtn", Teams,
                Hv + "mChallengeRoot/left/scrollRect/0/SelectBtn", Teams, Go, Sure, "TeamRoomWindow?");

            Assert.True(StartFixture.LastExit == 0, log);
            Assert.Contains("Lbl_Content(Clone): Pass the floor before it first.", log);
            // The team is pushed before the join's reply, whose handler looks it up.
            string joined = log.Substring(log.IndexOf("push cave_team_info"));
            // The slice starts at the push, at index 0, so the reply's index being above 0 means
            // the join's reply comes after the push.
            Assert.True(joined.IndexOf("reply to /game/cave_port/join") > 0, log);
            Assert.Contains(Room + "title/Txt_Title: Team (2/3)", joined);
            int ariadne = joined.IndexOf("ScrollList/0/Panel/nameAndLv/name: Ariadne");
            // The team's creator must be listed at row 0 and the player at row 1, with the
            // creator's line found first.
            Assert.True(ariadne > 0 && joined.IndexOf("ScrollList/1/Panel/nameAndLv/name: Commander") > ariadne, log);
            // Being a member, the player sees the dissolve button labelled Leave.
            Assert.Contains(Room + "downPanel/BtnPanel/DissolveBtn: Leave", joined);
            Assert.DoesNotContain("Exception", log);
        }

        // Map buildings

        [Fact]
        public void ASiegeCampTakesWoodForItsNextLevelUntilItsUpgradeStartsButNoStoneThePlayerLacks()
        {
            const string U = "MapBuildingUpgradeView/", I = U + "Part2/Grid/resSliderItem(Clone)/InputField";
            string log = StartFixture.Play("hero", MapBtn, Pos + "InputX=104", Pos + "InputY=100", Pos + "locateBtn", "FunctionCircle?", Tap, Tap,
                "FunctionCircle/BtnS/2/1", "MapBuildingUpgradeView?", U + "Part2/SureBtn", I + "=1000", U + "Part2/Grid/resSliderItem(Clone)#2/InputField=500",
                U + "Part2/SureBtn", "MapBuildingUpgradeView?", I + "=5000", U + "Part2/SureBtn");

            Assert.Equal(0, StartFixture.LastExit);
            // Level 2 of 3: its health now and next, and the 2000 wood and 1000 stone of level 3.
            Assert.Contains(U + "Part1/AttrInfo/Panel/AttriGrid/Attr0/aValue: Health <color=#b3f170ff>12000</color>", log);
            Assert.Contains(U + "Part1/AttrInfo/AName/Text: Siege camp <color=#b3f170ff>Lv.3</color>", log);
            // 0/3000 is the 2000 wood and 1000 stone of the next level together.
            Assert.Contains(U + "Part2/Slider/Text: 0/3000", log);
            Assert.Contains(U + "Part2/TimeCost/Value: 00:20:00", log);
            // The first confirm, pressed before anything is typed, is refused with this tip.
            Assert.Contains("Lbl_Content(Clone): Choose what to donate first.", log);
            Assert.Contains(U + "Bg/Txt_Title: Siege camp Upgrade", log);
            // The camp gives nothing back for a part donation: not the town's "The town gives:".
            Assert.Contains("Lbl_Content(Clone): Donated.", log);
            Assert.DoesNotContain("The town gives", log);
            // The player holds no stone; the wood typed is donated, then the rest of the 3000
            // (5000 typed, 2000 left) starts the upgrade.
            Assert.Contains("resSliderItem(Clone)#2/InputField typed: 0", log);
            // After the first donation, 1000 of the 3000 are in.
            Assert.Contains(U + "Part2/Slider/Text: 1000/3000", log);
            Assert.Contains("InputField typed: 2000", log);
            // Two uplevel_donate requests: the part donation and the one that completes the
            // upgrade.
            Assert.Equal(2, log.Split("request /game/map_build_port/uplevel_donate").Length - 1);
            Assert.Contains("Lbl_Content(Clone): The donations are complete: the building is being upgraded.", log);
            Assert.Contains("window closed: MapBuildingUpgradeView", log);
        }

        [Fact]
        public void ASiegeCampAtItsTopLevelIsNotUpgradedAndDestroyedNoLongerTakesDonations()
        {
            const string U = "MapBuildingUpgradeView/";
            // The camp at (96,104) is at its top level. Its upgrade is pressed and refused, it is
            // destroyed from its menu, then its upgrade is tried again.
            string log = StartFixture.Play("hero", MapBtn, Pos + "InputX=96", Pos + "InputY=104", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle?",
                "FunctionCircle/BtnS/2/1", "MapBuildingUpgradeView?", U + "Part2/SureBtn", U + "Bg/closeBg/btn_close", Tap, "FunctionCircle/BtnS/3/2", "PopWindow/root/Op/Btn_Sure", Tap, "FunctionCircle?", "FunctionCircle/BtnS/3/1", "MapBuildingUpgradeView/Part2/SureBtn");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("Lbl_Content(Clone): The building is at its top level.", log);
            // Splitting gives one piece, so the count is 0: no donation request was ever sent.
            Assert.Equal(0, log.Split("request /game/map_build_port/uplevel_donate").Length - 1);
            Assert.Contains("FunctionCircle/BtnS/3/2/Writing: Destroy", log);
            // Level 3's destroying time (MapBuildingConfig destoryTimeCost).
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Destroy the building? It takes 1h 0min 0s.", log);
            Assert.Contains("request /game/map_build_port/destroy", log);
            // Destroying, its menu has no Destroy and its level takes no donations.
            string after = log.Substring(log.IndexOf("push mapinfo_change"));
            Assert.Contains("FunctionCircle/BtnS/3/1/Writing: Upgrade", after);
            Assert.DoesNotContain("Writing: Destroy", after);
            Assert.Contains("Lbl_Content(Clone): The building is being destroyed.", after);
        }

        [Fact]
        public void TheTownsBowyerMakesTheBowsItStillHasRoomFor()
        {
            // W prefixes the town building's detail panel. Its second building tab and the panel's
            // second page tab reach the bowyer.
            const string W = "MapTownBuildingInfoWindow/CityDefenceDetailPanel/", Op = W + "Part_BuildingOperation/";
            string log = StartFixture.Play("hero", MapBtn, Pos + "InputX=110", Pos + "InputY=104", Pos + "locateBtn", "FunctionCircle?", Tap, Tap,
                "FunctionCircle/BtnS/2/2", "MapTownBuildingInfoWindow/AllBuildingsTag/1/UnSelect", W + "PageTag/1/UnSelect", "MapTownBuildingInfoWindow?", Op + "UpgradeBtn");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("TownBuildingPreviewPanel/text_title: Bowyer", log);
            // Level 2's attack; the town keeps 6 of the 10 bows it may hold: 4 made for 80 wood.
            Assert.Contains("showAttributeItem(Clone)/text_CurValue: 40", log);
            // 10 bows held at most less the 6 kept leaves 4, and 80 wood for 4 is 20 each.
            Assert.Contains(Op + "productSliderContainer/productSlider/count: 4/4", log);
            Assert.Contains(Op + "resCostGrid/ResCostItem(Clone)/Writing: <color=#d58cffff>80</color>", log);
            // 00:04:00 for 4 bows is one minute each.
            Assert.Contains(Op + "text_costTime: 00:04:00", log);
            Assert.Contains("reply to /game/map_build_port/product_goods", log);
            Assert.DoesNotContain("Exception", log);
        }

        // The near list's tabs; a march's troops and a rally's members

        [Fact]
        public void TheNearListsTabsSwitchTheirListsAndTheirSearchTypes()
        {
            // The near list's three tabs are pressed in the order resources, cities and monsters,
            // and each is awaited.
            const string Tab = "NearMapWindow/PageTagPref/";
            string log = StartFixture.Play("hero", MapBtn, NearBtn, Tab + "1/UnSelect", "NearMapWindow?", Tab + "2/UnSelect", "NearMapWindow?", Tab + "0/UnSelect", "NearMapWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.DoesNotContain("Exception", log);
            // Each tab's press index starts its part of the log. The Substring calls below assume
            // res < cities < monsters; another order would make a length negative and throw.
            int res = log.IndexOf("PageTagPref/1/UnSelect pressed"), cities = log.IndexOf("PageTagPref/2/UnSelect pressed"), monsters = log.IndexOf("PageTagPref/0/UnSelect pressed");
            // The resource tab searches farmland and timberland, the cities' tab has no search.
            Assert.Contains("NearMapWindow/SearchPart/SrollLsit/0/text_name: Farmland", log.Substring(res, cities - res));
            Assert.Contains("NearMapWindow/SearchPart/SrollLsit/1/text_name: Timberland", log.Substring(res, cities - res));
            Assert.DoesNotContain("Bandits", log.Substring(res, cities - res));
            Assert.Contains("NearMapWindow/SrollLsit/0/Info/Name: Baron Wolf", log.Substring(cities, monsters - cities));
            // The cities' part has no SearchPart line at all, so that tab draws no search.
            Assert.DoesNotContain("SearchPart", log.Substring(cities, monsters - cities));
            Assert.Contains("NearMapWindow/SearchPart/SrollLsit/0/text_name: Bandits", log.Substring(monsters));
            Assert.Contains("NearMapWindow/SrollLsit/1/Info/Name: Wolf Pack", log.Substring(monsters));
        }

        [Fact]
        public void AMarchLocatedFromTheWarInfoWindowShowsItsFormationsTroops()
        {
            // The marshal account attacks the first city, locates the march from the war info
            // window's goto button, and opens its troops from the march's menu.
            string log = StartFixture.Play("marshal", MapBtn, NearBtn, "NearMapWindow/PageTagPref/2/UnSelect", "NearMapWindow/SrollLsit/0/Info/Btn_Goto", "FunctionCircle/BtnS/3/2",
                "SelectFormationWindow/Window#/Btn_Go", "MapViewPage/MainView_HideNode/TS_MainButtomView/LeftView/QuikQueuePanel/0", "WarInfoWindow/Root/rightContent/BtnGroupPanel/goto",
                "FunctionCircle?", "FunctionCircle/BtnS/1/0", "CheckFormationWindow?", NearBtn, "NearMapWindow/PageTagPref/0/UnSelect");

            Assert.Equal(0, StartFixture.LastExit);
            // The march's menu: its owner asked of the server, its target, its three actions.
            Assert.Contains("FunctionCircle/MarchInfoPanel/Txt_groupName: Guild: Iron Wolves", log);
            Assert.Contains("FunctionCircle/InfoPanel/PositionText: Target: <color=#73fb3eff>X:104 Y:98</color>", log);
            Assert.Contains("FunctionCircle/BtnS/1/0/Writing: Troops", log);
            Assert.Contains("window open: CheckFormationWindow", log);
            // The formation window shows 2 of 2 heroes, at levels 3 and 8.
            Assert.Contains("CheckFormationWindow/Title/Text: Formation 1 (2/2)", log);
            Assert.Contains("CheckFormationWindow/Army/temp(Clone)/roleInfo/Level/Text: Lv.3", log);
            Assert.Contains("CheckFormationWindow/Army/temp(Clone)/roleInfo/Level/Text: Lv.8", log);
            // The heroes' power counts the Fire Dragon's attributes (level 3 and star 1: attack 50, defence 25, health 500)
            // and Huang Zhong's star 2 what star 1 gave (RiseStarConfig 4220: attack 20, defence 9, health 150).
            Assert.Contains("CheckFormationWindow/FightValue/value: Power: 2239", log);
        }

        [Fact]
        public void ARallyFightingShowsItsMembersAndNoSecondSpeedUpAtVipZero()
        {
            const string R = "TeamRoomWindow/root/";
            // The rallier account makes a team, invites, marches, locates the march, presses the
            // speed-up in its menu, and opens the team's info.
            string log = StartFixture.Play("rallier", MapBtn, NearBtn, "NearMapWindow/SrollLsit/1/Info/Btn_Goto", "FunctionCircle/BtnS/3/2", "TeamCreatWindow/root/content/leftInfo/CreatBtn",
                "SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure", R + "content/leftInfo/InvitationBtn", "TeamRoomWindow?", R + "downPanel/BtnPanel/WarBtn",
                "MapViewPage/MainView_HideNode/TS_MainButtomView/LeftView/QuikQueuePanel/0", "WarInfoWindow/Root/rightContent/BtnGroupPanel/goto", "FunctionCircle?",
                "FunctionCircle/BtnS/3/1", "FunctionCircle/BtnS/2/0", "TeamInfoWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("FunctionCircle/TeamInfoPanel/root/NamePanel/Txt_name_self: Commander's team", log);
            // The team's one speed-up is used: VIP 0 allows no second.
            Assert.Contains("Lbl_Content(Clone): A march may be speeded up 1 times at your VIP level.", log);
            Assert.Contains("TeamInfoWindow/root/title/value: Commander's team", log);
            // Team members are listed numbered, with each member's power.
            Assert.Contains("TeamInfoWindow/root/content/ScrollList/1/name: 2.Brenna", log);
            Assert.Contains("TeamInfoWindow/root/content/ScrollList/2/power/value: 300", log);
        }

        [Fact]
        public void AnOpenTileIsAddedToTheFavouritesAndAPointAlreadyThereIsNot()
        {
            const string C = "CollectWindow/Confirm/";
            // C prefixes the bookmark window. An open tile is saved under a typed name with Btn2
            // chosen, then an enemy city and a resource point already saved are tried again.
            string log = StartFixture.Play("hero", MapBtn, "Background/@800,360", "FunctionCircle?", "FunctionCircle/InfoPanel/Collect", "CollectWindow?", C + "NameInput=Wolf watch",
                C + "Panel/Btn2", C + "Btn_Sure", Pos + "favoriteBtn", "FavoriteWindow/LeftPageTagPref/2/UnSelect", "FavoriteWindow?", "FavoriteWindow/closeBtn/close",
                NearBtn, "NearMapWindow/PageTagPref/2/UnSelect", "NearMapWindow/SrollLsit/0/Info/Btn_Goto", "FunctionCircle?", "FunctionCircle/InfoPanel/Collect", C + "Btn_Sure",
                NearBtn, "NearMapWindow/PageTagPref/1/UnSelect", "NearMapWindow/SrollLsit/0/Info/Btn_Goto", "FunctionCircle/InfoPanel/Collect", C + "Btn_Sure",
                NearBtn, "NearMapWindow/PageTagPref/0/UnSelect");

            Assert.Equal(0, StartFixture.LastExit);
            // The open tile's default name is "Open land", and Btn3 is labelled Enemies.
            Assert.Contains(C + "NameInput/Text: Open land", log);
            Assert.Contains(C + "Panel/Btn3/Text: Enemies", log);
            Assert.Contains("request /game/point_port/set_collect_point", log);
            Assert.Contains("Lbl_Content(Clone): The point is saved.", log);
            // The friends' tab holds the new point only.
            string friends = log.Substring(log.IndexOf("LeftPageTagPref/2/UnSelect pressed"));
            Assert.Contains("FavoriteWindow/ListPanel/ScrollList/0/InputField: Wolf watch", friends);
            Assert.Contains("FavoriteWindow/ListPanel/ScrollList/0/PosBtn/Text: X:101 Y:101", friends);
            // Up to the window's close, no row 1 is drawn.
            Assert.DoesNotContain("ScrollList/1/", friends.Substring(0, friends.IndexOf("closeBtn")));
            // Baron Wolf's city is among the enemies already: no second request.
            Assert.Contains("Lbl_Content(Clone): The point is among your enemies already.", log);
            // The Farmland saved before is among the resource points.
            Assert.Contains("Lbl_Content(Clone): The point is among your resource points already.", log);
            // One set_collect_point request: the two points already saved are refused locally.
            Assert.Equal(1, log.Split("request /game/point_port/set_collect_point").Length - 1);
        }

        [Fact]
        public void ACitysMenuFromAnotherOfItsCellsKeepsItsPositionAfterARefusedAction()
        {
            // The tap at 700,400 hits (105,98), a cell of Baron Wolf's city at (104,98); its scout
            // is refused, and the city, among the enemies already, is not bookmarked again.
            string log = StartFixture.Play("hero", MapBtn, Pos + "InputX=104", Pos + "InputY=98", Pos + "locateBtn", "FunctionCircle?", Tap, "Background/@700,400",
                "FunctionCircle?", "FunctionCircle/BtnS/2/1", "FunctionCircle/InfoPanel/Collect", "CollectWindow/Confirm/Btn_Sure");

            Assert.Equal(0, StartFixture.LastExit);
            // The menu shows the city's own position, X:104 Y:98, not the tapped cell's.
            Assert.Contains("FunctionCircle/InfoPanel/PositionText: <color=#73fb3eff>X:104 Y:98</color>", log);
            Assert.Contains("Lbl_Content(Clone): Build an eagle tower to scout.", log);
            Assert.Contains("Lbl_Content(Clone): The point is among your enemies already.", log);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void AResourcePointsGatheringBonusesAreListedByTheirSources()
        {
            const string T = "CommonPopTipWindow/Panel/BG/";
            // The farmland's info window shows its output with bonuses, and its bonus button lists
            // them by source.
            string log = StartFixture.Play("marshal", MapBtn, NearBtn, "NearMapWindow/PageTagPref/1/UnSelect", "NearMapWindow/SrollLsit/0/Info/CheckBtn", "MapResouresInfoWindow?",
                "MapResouresInfoWindow/Confirm/attrBtn", "CommonPopTipWindow?", "MapResouresInfoWindow/Confirm/btn_close", "NearMapWindow/SrollLsit/1/Info/Btn_Goto",
                "FunctionCircle?", "FunctionCircle/BtnS/3/1", NearBtn, "NearMapWindow/PageTagPref/0/UnSelect");

            Assert.Equal(0, StartFixture.LastExit);
            // The standard's 50 and the Frost Keep's 10 % on the farmland's 600 food an hour.
            Assert.Contains("MapResouresInfoWindow/Confirm/Panel/Output: Gathering: 　　　　600(+<color=#73fb3e>115</color>)", log);
            Assert.Contains(T + "Title: Gathering bonuses", log);
            Assert.Contains(T + "Info/Desc(Clone)/Left: Buffs", log);
            Assert.Contains(T + "Info/Desc(Clone)/Right: <color=#73fb3e>(+50)</color>", log);
            Assert.Contains(T + "Info/Desc(Clone)/Left: City skin", log);
            Assert.Contains(T + "Info/Desc(Clone)/Right: <color=#73fb3e>(+10%)</color>", log);
            // As for the hero, the second resource row is refused for the player's level.
            Assert.Contains("Lbl_Content(Clone): Gathering here needs level 6.", log);
        }

        [Fact]
        public void TheHuntBossesRankAwardsAreListedByPlace()
        {
            const string A = "MapMonsterBossRankAwardWindow/AwardList/";
            // A is the boss's rank award list. The hunter account locates the boss at (102,96),
            // tries to attack it and opens its info and awards.
            string log = StartFixture.Play("hunter", MapBtn, Pos + "InputX=102", Pos + "InputY=96", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle/BtnS/3/1",
                "FunctionCircle/BtnS/2/0", "MapMonsterBossInfoWindow/Part3/ShowAwardBtn", "MapMonsterBossRankAwardWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // The attack is refused: the boss is for lords below level 5.
            Assert.Contains("Lbl_Content(Clone): The boss is for lords below level 5.", log);
            // First place, second and third, fourth to tenth (MapMonsterConfig 808's RankAward).
            Assert.Contains(A + "0/Panel/ItemGrid/0/nameBG/Text: Diamonds", log);
            Assert.Contains(A + "0/Panel/ItemGrid/1/bottonRightTextBG/Text: 3000", log);
            Assert.Contains(A + "1/Panel/ItemGrid/0/bottonRightTextBG/Text: 50", log);
            Assert.Contains(A + "2/RankText: 4-10", log);
            Assert.Contains(A + "2/Panel/ItemGrid/0/nameBG/Text: Wood", log);
            // The 4-10 rank lists one item only: there is no second item grid entry.
            Assert.DoesNotContain(A + "2/Panel/ItemGrid/1/", log);
        }

        [Fact]
        public void ATownWonByTheGuildShowsItsEffectAndJoinsTheGuildsTowns()
        {
            const string G = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/guildBtn", T = "SociatySystemView/root/Panel2/";
            // G opens the guild from the main page, T is its towns' panel. The victor account
            // attacks the town at (116,96), returns to the city, sees the change effect, waits,
            // and opens the guild's towns.
            string log = StartFixture.Play("victor", MapBtn, Pos + "InputX=116", Pos + "InputY=96", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle?",
                "FunctionCircle/BtnS/3/1", "PopWindow/root/Op/Btn_Sure", CityBtn, "MapViewPage?", CityBtn, "TownChangeEffectWindow?", "wait:3", G,
                "SociatySystemView/root/RightPageTagPref/2/UnSelect", "SociatySystemView?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Your guild needs 3000 influence over the towns to attack Ashford.", log);
            // From the town_owner push on: the effect window opens and closes, and the town is
            // listed with its link.
            string won = log.Substring(log.IndexOf("push town_owner"));
            Assert.Contains("window open: TownChangeEffectWindow", won);
            Assert.Contains("window closed: TownChangeEffectWindow", won);
            Assert.Contains(T + "ScrollList/1/Name: <color=#5caae6ff>Ashford</color>", won);
            Assert.Contains(T + "ScrollList/1/Pos: <a href=(116,96)><color=#73fb3eff>(116,96)</color></a>", won);
            // The guild now holds 3 of 4 towns.
            Assert.Contains(T + "root/cityNumber: Towns 3/4", won);
        }

        [Fact]
        public void TheCityMovedByAGuildAndByAPlayerIsToldAndTheRevengeNeedsATrackersMap()
        {
            const string E = "CityExlieWindow/Panel/";
            // The exile account meets the exile window at login, closes it, goes to the map, meets
            // it again, and chooses revenge.
            string log = StartFixture.Play("exile", "CityExlieWindow?", E + "Btn1", MapBtn, "CityExlieWindow?", E + "Btn2", "PopWindow/root/Op/Btn_Sure", "ShopMallWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // At login the castle's data tells of the Silver Hawks' move.
            Assert.Contains(E + "Tip/name: A guild", log);
            Assert.Contains(E + "Tip/tip: Silver Hawks took the land of your city and moved it here.", log);
            Assert.Contains(E + "Tip/name/pos: (X:100 Y:100)", log);
            // On the map the server moves it again: Baron Wolf's doing.
            string moved = log.Substring(log.IndexOf("push random_move_castle"));
            Assert.Contains(E + "Tip/name: Baron Wolf", moved);
            Assert.Contains(E + "Tip/name/pos: (X:101 Y:101)", moved);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Baron Wolf is gone from here. Use a Tracker's Map to find them?", moved);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Tip: Tracker's Map held: 0", moved);
            Assert.Contains("Lbl_Content(Clone): You have no Tracker's Map: buy one in the mall.", moved);
            Assert.Contains("window open: ShopMallWindow", moved);
            // With no Tracker's Map held, the revenge request is never sent; the player is led to
            // the mall.
            Assert.DoesNotContain("/game/report/revenge", log);
        }

        [Fact]
        public void ACityIsScoutedFromTheEagleTowerForGoldAndNoSecondScoutWhileTheFirstIsOut()
        {
            const string Goto = "NearMapWindow/SrollLsit/0/Info/Btn_Goto";
            // The marshal account scouts the first city from its tile menu, then tries again while
            // the first scout is out.
            string log = StartFixture.Play("marshal", MapBtn, NearBtn, "NearMapWindow/PageTagPref/2/UnSelect", Goto, "FunctionCircle?", "FunctionCircle/BtnS/2/1",
                "MapLookBridInfoWindow?", "MapLookBridInfoWindow/Confirm/Btn_Sure", NearBtn, Goto, "FunctionCircle?", "FunctionCircle/BtnS/2/1", NearBtn,
                "NearMapWindow/PageTagPref/0/UnSelect", "NearMapWindow/closeBtn/close", "MapViewPage?");

            Assert.Equal(0, StartFixture.LastExit);
            // The level 1 tower's scout costs 200 gold (EagleTowerConfig).
            Assert.Contains("MapLookBridInfoWindow/Confirm/Lbl_Tip: Send a scout to Baron Wolf's city at (104,98)?", log);
            Assert.Contains("MapLookBridInfoWindow/Confirm/Btn_Sure/Cost/Text: 200", log);
            Assert.Contains("request /game/report/spy_report", log);
            Assert.Contains("Lbl_Content(Clone): The scout sets out.", log);
            // 5000 gold less the 200 the scout costs leaves 4800.
            Assert.Contains("Res2/text_num: <color=#ffffffff>4800</color>", log);
            // The tower sends one scout at a time: the one out is the server's map_state.
            string again = log.Substring(log.IndexOf("push map_state"));
            Assert.Contains("Lbl_Content(Clone): All your scouts are out: wait for one to return.", again);
            // One spy_report request: the second scout never leaves.
            Assert.Equal(1, log.Split("request /game/report/spy_report").Length - 1);
        }

        [Fact]
        public void ATownsArrowTowerIsCheckedButNotAttackedWithoutTheInfluence()
        {
            // The castellan account reaches the arrow tower at (118,96), tries to attack it,
            // confirms the pop-up and checks its info.
            string log = StartFixture.Play("castellan", MapBtn, Pos + "InputX=118", Pos + "InputY=96", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle?",
                "FunctionCircle/BtnS/2/0", "PopWindow/root/Op/Btn_Sure", "FunctionCircle/BtnS/3/1", "CheckBuildingInfoWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // Ashford's tower (point_move's map_build), at its town's level.
            Assert.Contains("FunctionCircle/ProgressInfoPanel/ProgressValue: Health: 2000/2000", log);
            Assert.Contains("FunctionCircle/BtnS/2/0/Writing: Attack", log);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Your guild needs 3000 influence over the towns to attack Ashford.", log);
            Assert.Contains("window open: CheckBuildingInfoWindow", log);
            Assert.Contains("CheckBuildingInfoWindow/root/Info/infoTextContent/text1: <color=#ffffffff>Arrow tower1 Lv.1</color>", log);
            Assert.Contains("text2: <color=#ffffffff>Health: <color=#d58cffff>2000</color>/<color=#d58cffff>2000</color></color>", log);
        }

        // A town's menu: troops carried, a fight out of the town (the account castellan)

        [Fact]
        public void TroopsAreCarriedToTheGuildsTownAndNoMoreOnceTheDaysAreUsed()
        {
            // The castellan account carries troops from the war hall at (88,92) to the guild's
            // town, then presses the transport again once the day's quota is used.
            string log = StartFixture.Play("castellan", MapBtn, Pos + "InputX=88", Pos + "InputY=92", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle/BtnS/4/4",
                "SelectFormationWindow?", "SelectFormationWindow/Window#/Btn_Go", "MapViewPage?", Tap, "FunctionCircle?", "FunctionCircle/BtnS/4/4",
                "MapViewPage/MainView_HideNode/TS_MainButtomView/LeftView/QuikQueuePanel/0", "WarInfoWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("FunctionCircle/BtnS/4/4/Writing: Transport troops", log);
            // 100 of the war hall's 1000 a day are left (900 carried) of the 300 idle soldiers.
            Assert.Contains("SelectFormationWindow/Window#/InfoRoot/TranportSolder/Slider/chooseCount: 100/100", log);
            Assert.Contains("request /game/building_port/war_hill_transport", log);
            Assert.Contains("Lbl_Content(Clone): No troops may be carried any more today.", log);
            // One war_hill_transport request: the second transport is refused with the tip.
            Assert.Equal(1, log.Split("request /game/building_port/war_hill_transport").Length - 1);
            // The queue then lists the transport: the war hall's position at row 1 and the town at
            // row 0.
            Assert.Contains("ScrollList/1/content/infoPanel/targetpanel/position/value: 88,92", log);
            Assert.Contains("ScrollList/0/content/infoPanel/targetpanel/nameLv/targetName: Town-Riverford", log);
        }

        [Fact]
        public void AGarrisonFightsOutOfItsTownAgainstTheInnerWalls()
        {
            // The castellan account attacks the town's inner walls while formation 1 garrisons it;
            // the second confirm answers the fight-out pop-up.
            string log = StartFixture.Play("castellan", MapBtn, Pos + "InputX=110", Pos + "InputY=104", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle?",
                "FunctionCircle/BtnS/1/1", "SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure", "PopWindow?", "PopWindow/root/Op/Btn_Sure",
                "MapViewPage/MainView_HideNode/TS_MainButtomView/LeftView/QuikQueuePanel/0", "WarInfoWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // Riverford's inner walls are the Silver Hawks', the outer the guild's: formation 1
            // garrisons it.
            Assert.Contains("FunctionCircle/CityInfoPanel/Info1/Attribution/num: [SH]Silver Hawks", log);
            Assert.Contains("FunctionCircle/BtnS/1/1/Writing: Attack the inner walls", log);
            Assert.Contains("FunctionCircle/BtnS/3/3/Writing: Recall the garrison", log);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Formation 1 garrisons Riverford: fight out of the town against its inner walls?", log);
            Assert.Contains("request /game/fight/town_fight", log);
            // No marching_town request: the formation fights out of the town instead of marching
            // anew.
            Assert.DoesNotContain("request /game/fight/marching_town", log);
            // From the first map_state push on, the war info row shows the town's position and the
            // recall button.
            string after = log.Substring(log.IndexOf("push map_state"));
            Assert.Contains("ScrollList/0/content/infoPanel/targetpanel/position/value: 110,104", after);
            Assert.Contains("BtnGroupPanel/back/Text: Recall", after);
        }

        [Fact]
        public void AGuildMembersCityIsHelpedInItsDefence()
        {
            // The castellan account helps defend the guild member's city at (101,101).
            string log = StartFixture.Play("castellan", MapBtn, Pos + "InputX=101", Pos + "InputY=101", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle?",
                "FunctionCircle/BtnS/2/1", "SelectFormationWindow?", "SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure",
                "MapViewPage/MainView_HideNode/TS_MainButtomView/LeftView/QuikQueuePanel/0", "WarInfoWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("FunctionCircle/BtnS/2/1/Writing: Help defend", log);
            Assert.Contains("SelectFormationWindow/Window#/InfoRoot/goToBattle/destinationTitle/back/name: Lv.12 Brenna's city", log);
            Assert.Contains("request /game/garrison_port/dispatch", log);
            // Only after a map_state push does the war info list show the help march at row 1.
            Assert.Contains("ScrollList/1/content/infoPanel/targetpanel/position/value: 101,101", log.Substring(log.IndexOf("push map_state")));
        }

        // Revenge with a Tracker's Map, a town's arrow towers, a march that
        // arrives and comes home, the transport panel (the accounts avenger, raider, mason, breeder)

        private const string Queue = "MapViewPage/MainView_HideNode/TS_MainButtomView/LeftView/QuikQueuePanel/0";

        [Fact]
        public void TheRevengeWithATrackersMapGoesWhereTheAttackerStandsNow()
        {
            const string E = "CityExlieWindow/Panel/";
            // The avenger account holds one Tracker's Map, so the revenge goes through and the map
            // moves to the attacker.
            string log = StartFixture.Play("avenger", E + "Btn1", MapBtn, "CityExlieWindow?", E + "Btn2", "PopWindow/root/Op/Btn_Sure", "MapViewPage?", "FunctionCircle?", Tap, Tap, "FunctionCircle?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Tip: Tracker's Map held: 1", log);
            // From the revenge reply on: the coordinate fields read 104 and 98, and the tile's
            // menu offers the attack.
            string found = log.Substring(log.IndexOf("reply to /game/report/revenge"));
            // Baron Wolf's city stands at (104,98): the map goes there, and its menu offers the attack.
            Assert.Contains(Pos + "InputX: 104", found);
            Assert.Contains(Pos + "InputY: 98", found);
            Assert.Contains("FunctionCircle/BtnS/3/2/Writing: Attack", found);
            Assert.Contains("FunctionCircle/InfoPanel/PositionText: <color=#73fb3eff>X:104 Y:98</color>", found);
            // The no-map tip never appears, since the map is held.
            Assert.DoesNotContain("You have no Tracker's Map", log);
        }

        [Fact]
        public void TheFormationPickerShowsItsTransportPanelOnlyOnATransport()
        {
            // The formation picker is opened for a help defence, closed, and opened again for a
            // transport from (88,92).
            string log = StartFixture.Play("castellan", MapBtn, Pos + "InputX=101", Pos + "InputY=101", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle/BtnS/2/1",
                "SelectFormationWindow?", "FormationWindow/closeBtn", Pos + "InputX=88", Pos + "InputY=92", Pos + "locateBtn", "FunctionCircle?", Tap, Tap,
                "FunctionCircle/BtnS/4/4", "SelectFormationWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // The first window close splits the help picker from the transport picker.
            int closed = log.IndexOf("window closed: FormationWindow");
            string help = log.Substring(0, closed), transport = log.Substring(closed);
            Assert.Contains("destinationTitle/back/name: Lv.12 Brenna's city", help);
            // The help picker has no transport slider; the transport picker has it, at 100 of 100.
            Assert.DoesNotContain("TranportSolder", help);
            Assert.Contains("destinationTitle/back/name: Lv.3 Stonebridge", transport);
            Assert.Contains("SelectFormationWindow/Window#/InfoRoot/TranportSolder/Slider/chooseCount: 100/100", transport);
        }

        [Fact]
        public void AMarchReachesBaronWolfsCityFightsAndComesHomeOnItsTimer()
        {
            const string War = "WarInfoWindow/Root/leftContent/ScrollList/0/content/infoPanel/";
            // The raider account attacks the first city, opens the war info window and waits twice
            // for the march to arrive and come home.
            string log = StartFixture.Play("raider", MapBtn, NearBtn, "NearMapWindow/PageTagPref/2/UnSelect", "NearMapWindow/SrollLsit/0/Info/Btn_Goto", "FunctionCircle/BtnS/3/2",
                "SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure", Queue, "WarInfoWindow?", "wait:6", "WarInfoWindow?", "wait:6", "WarInfoWindow?",
                "WarInfoWindow/Root/closeBtn", NearBtn, "NearMapWindow/PageTagPref/0/UnSelect", "NearMapWindow/closeBtn/close", "MapViewPage?");

            Assert.Equal(0, StartFixture.LastExit);
            // Out: Baron Wolf's city in seconds; there (fight/arrive): the fight, then the way home.
            int there = log.IndexOf("request /game/fight/arrive"), home = log.LastIndexOf("request /game/fight/arrive");
            Assert.True(there > 0 && home > there);
            Assert.Contains(War + "targetpanel/position/value: 104,98", log.Substring(0, there));
            // Before arriving, the timer shows under ten seconds, matched by "00:00:0".
            Assert.Contains(War + "timePanel/Slider/TimeValue: 00:00:0", log.Substring(0, there));
            // Between the two arrivals: the win tip, the march heading for the castle and 170 in
            // its force panel.
            string back = log.Substring(there, home - there);
            Assert.Contains("Lbl_Content(Clone): Your attack won.", back);
            Assert.Contains(War + "targetpanel/position/value: 100,100", back);
            Assert.Contains("ForcePanel/value: 170", back);
            // Home (fight/arrive at the castle): the loot, and no march left.
            string after = log.Substring(home);
            Assert.Contains("push map_goback", after);
            Assert.DoesNotContain(War + "targetpanel", after);
            Assert.Contains("Res2/text_num: <color=#ffffffff>5400</color>", after);
        }

        [Fact]
        public void AGarrisonRecalledFromItsTownReportsItsWayHomeWithGoback()
        {
            // The raider account garrisons the town, recalls it from the town's menu and waits for
            // the way home.
            string log = StartFixture.Play("raider", MapBtn, Pos + "InputX=110", Pos + "InputY=104", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle/BtnS/1/1",
                "SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure", Tap, "FunctionCircle?", "FunctionCircle/BtnS/2/2", "SelectFormationWindow/Window#/Btn_Go",
                "PopWindow/root/Op/Btn_Sure", Queue, "WarInfoWindow?", "wait:6", "WarInfoWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // The goback request must be logged. Before it, the march shows the castle's position.
            int home = log.IndexOf("request /game/fight/goback");
            Assert.True(home > 0);
            Assert.Contains("targetpanel/position/value: 100,100", log.Substring(0, home));
            // A recalled garrison reports only goback, never arrive.
            Assert.DoesNotContain("request /game/fight/arrive", log);
            Assert.Contains("push map_goback", log.Substring(home));
            Assert.DoesNotContain("targetpanel", log.Substring(home));
        }

        /// <summary>
        /// TownWin is the town building window and Towers its arrow tower panel. The constant
        /// concatenation is done when the code is built.
        /// </summary>
        private const string TownWin = "MapTownBuildingInfoWindow", Towers = TownWin + "/BowTowerDetailPanel/";

        [Fact]
        public void ATownsArrowTowerIsRebuiltAndStoppedAnotherRepairedAndNoSecondWorkWhileOneRuns()
        {
            // Op is the arrow tower panel's operation button. The mason account rebuilds tower 1,
            // stops it, repairs tower 2, then tries tower 1 again while the repair runs.
            const string Op = Towers + "Part_BuildingOperation/UpgradeBtn";
            string log = StartFixture.Play("mason", MapBtn, Pos + "InputX=110", Pos + "InputY=104", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle/BtnS/2/2",
                TownWin + "/AllBuildingsTag/2/UnSelect", TownWin + "?", Op, TownWin + "?", Towers + "Part_BuildingState/CancleBtn", "PopWindow/root/Op/Btn_Sure", "GetAwardWindow?", TownWin + "?",
                Towers + "PageTag/1/UnSelect", TownWin + "?", Op, TownWin + "?", Towers + "PageTag/0/UnSelect", Op);

            Assert.Equal(0, StartFixture.LastExit);
            // The page tags list four towers; the fourth is labelled "Arrow tower4".
            Assert.Contains(Towers + "PageTag/3/UnSelect/Text: Arrow tower4", log);
            // Tower 1 is destroyed: rebuilt for the town's 300 wood and 200 stone, then stopped for half of it.
            Assert.Contains("UpgradeBtn/Desc: Rebuild", log);
            Assert.Contains("resCostGrid/ResCostItem(Clone)/Writing: <color=#d58cffff>300</color>", log);
            Assert.Contains("text_CurValue: 1.2 shots a second", log);
            Assert.Contains(Towers + "Part_BuildingState/StateDescText: Rebuilding", log);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Stop the work? Half of its cost comes back to the town.", log);
            // The stop returns 150, half of the 300 wood paid.
            Assert.Contains("GetAwardWindow/Content/CommonItem/bottonRightTextBG/Text: 150", log);
            // From the award window's line up to the second page tag's press, tower 1 offers
            // Rebuild again.
            string stopped = log.Substring(log.IndexOf("GetAwardWindow shows:"));
            Assert.Contains("UpgradeBtn/Desc: Rebuild", stopped.Substring(0, stopped.IndexOf("PageTag/1/UnSelect pressed")));
            // Tower 2 has lost 1000 of its 2500: repaired in 24 seconds.
            Assert.Contains("text_CurValue: 1500/2500", log);
            // The repair of 1000 lost health takes 24 seconds.
            Assert.Contains(Towers + "Part_BuildingOperation/text_costTime: 00:00:24", log);
            Assert.Contains(Towers + "Part_BuildingState/StateDescText: Repairing", log);
            // While it is repaired, tower 1 is not rebuilt.
            Assert.Contains("Lbl_Content(Clone): The Arrow towers' builders are at work: wait for the work under way to end.", log);
            // Three handle_town_build requests for the four operations pressed: the last, refused,
            // never reaches the server.
            Assert.Equal(3, log.Split("request /game/map_build_port/handle_town_build").Length - 1);
        }

        [Fact]
        public void AnArrowTowersRebuildingTheServerRefusesToStopGivesNothingBack()
        {
            // The stonecutter account starts a rebuild and tries to stop it; the server answers
            // with an error.
            string log = StartFixture.Play("stonecutter", MapBtn, Pos + "InputX=110", Pos + "InputY=104", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle/BtnS/2/2",
                TownWin + "/AllBuildingsTag/2/UnSelect", TownWin + "?", Towers + "Part_BuildingOperation/UpgradeBtn", TownWin + "?", Towers + "Part_BuildingState/CancleBtn",
                "PopWindow/root/Op/Btn_Sure", TownWin + "?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("error reply: city_weapon_queue_busy", log);
            // No award window opens after the refused stop.
            Assert.DoesNotContain("window open: GetAwardWindow", log);
        }

        [Fact]
        public void ATownsHorseYardReportsAHorseMadeWhileItsWindowIsOpen()
        {
            // The breeder account opens the horse yard and waits while a horse is made.
            string log = StartFixture.Play("breeder", MapBtn, Pos + "InputX=110", Pos + "InputY=104", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle/BtnS/2/2",
                TownWin + "/AllBuildingsTag/1/UnSelect", TownWin + "?", "wait:6", TownWin + "?", TownWin + "/closeBtn/close");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(TownWin + "/CityDefenceDetailPanel/Part_BuildingState/StateDescText: Making", log);
            // The yard shows 2 of 2 horses in production.
            Assert.Contains(TownWin + "/CityDefenceDetailPanel/Part_BuildingState/text_curProductNum: 2/2", log);
            // The horse's end is reported once (the window listens once), then the town is reloaded.
            int made = log.IndexOf("request /game/map_build_port/product_goods_finish"), answered = log.IndexOf("reply to /game/map_build_port/product_goods_finish");
            Assert.True(made > 0 && answered > made);
            // The text strictly between the request and its reply may hold no second finish
            // request. With the request at index 100 and the reply at 150, the check covers
            // indices 101 to 149.
            Assert.DoesNotContain("request /game/map_build_port/product_goods_finish", log.Substring(made + 1, answered - made - 1));
            // After the finish the town's info is fetched again.
            Assert.Contains("request /game/town_port/get_town_info", log.Substring(made));
        }

        // A guild siege camp garrisoned and recalled (hero; the camp at (104,100))

        [Fact]
        public void ASiegeCampIsGarrisonedAndItsFormationRecalledFromTheWarInfoWindow()
        {
            const string War = "WarInfoWindow/Root/leftContent/ScrollList/0/content/infoPanel/";
            // The hero garrisons the siege camp at (104,100) and recalls it from the war info
            // window.
            string log = StartFixture.Play("hero", MapBtn, Pos + "InputX=104", Pos + "InputY=100", Pos + "locateBtn", "FunctionCircle?", Tap, Tap, "FunctionCircle?",
                "FunctionCircle/BtnS/1/0", "SelectFormationWindow?", "SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure", Queue, "WarInfoWindow?",
                "WarInfoWindow/Root/rightContent/BtnGroupPanel/back", "PopWindow/root/Op/Btn_Sure", "WarInfoWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("FunctionCircle/BtnS/1/0/Writing: Garrison the building", log);
            Assert.Contains("destinationTitle/back/name: Lv.2 Siege camp", log);
            // The formation is not full, so a confirm pop-up comes first.
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: The formation is not full. Fight anyway?", log);
            // The formation garrisons the camp (state 24): the camp's name and place, the guild, no time.
            int march = log.IndexOf("request /game/fight/marching"), recall = log.IndexOf("request /game/fight/occ_recall");
            // march and recall must both be logged, the recall after the march, for the slice
            // between them to exist.
            Assert.True(march > 0 && recall > march);
            string there = log.Substring(march, recall - march);
            Assert.Contains("push map_state", there);
            Assert.Contains(War + "targetpanel/nameLv/targetName: Siege camp", there);
            Assert.Contains(War + "targetpanel/position/value: 104,100", there);
            Assert.Contains(War + "junTuanPanel/value: IWF", there);
            // While the camp is garrisoned, the war info row has no time panel.
            Assert.DoesNotContain(War + "timePanel", there);
            Assert.Contains("WarInfoWindow/Root/rightContent/BtnGroupPanel/back/Text: Recall", there);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Recall the formation", there);
            // Recalled: on its way home to the castle, the 300 seconds of the recall's push.
            string back = log.Substring(recall);
            Assert.Contains("push map_state", back);
            Assert.Contains("Lbl_Content(Clone): The formation is recalled.", back);
            Assert.Contains(War + "targetpanel/position/value: 100,100", back);
            // The "00:04:" prefix fits the recall's 300 seconds once the timer has ticked below
            // five minutes.
            Assert.Contains(War + "timePanel/Slider/TimeValue: 00:04:", back);
        }

        // A resource tile that no army holds offers the attack/collect entry.

        [Fact]
        public void AResourceTileWithoutAnArmyOffersItsAttackEntry()
        {
            // A fresh MapTileResourceData is asked for its tile functions with both arguments 0.
            // Nothing is played and no server is involved.
            var funcs = new GameLib.MapTileResourceData().GetTileFuncList(0, 0);

            // Assert.Equal on these sequences compares element by element, so both the two members
            // and their order must match.
            Assert.Equal(new[] { GameLib.PlayerMapFunc.ChaKan, GameLib.PlayerMapFunc.GongDaZiYuan }, funcs);
        }

        // A diamond's own centre lies inside it, in either winding order.

        [Fact]
        public void ADiamondHoldsItsCentreInEitherWindingOrder()
        {
            var diamond = new UnityEngine.GameObject("diamond").transform;
            // Four corners at top, right, bottom and left make a diamond around the origin.
            foreach (var corner in new[] { new UnityEngine.Vector3(0, 1, 0), new UnityEngine.Vector3(1, 0, 0), new UnityEngine.Vector3(0, -1, 0), new UnityEngine.Vector3(-1, 0, 0) })
            {
                var child = new UnityEngine.GameObject("corner").transform;
                child.SetParent(diamond);
                // The parent sits at the origin with no rotation or scale, so each corner's local
                // position is also its world position.
                child.localPosition = corner;
            }

            // The origin must lie inside the polygon built with the flag true and with the flag
            // false, so the result may not depend on the corners' winding.
            Assert.True(new GameLib.Polygon(diamond, UnityEngine.Vector3.zero, true).IsPolygonInter(UnityEngine.Vector2.zero));
            Assert.True(new GameLib.Polygon(diamond, UnityEngine.Vector3.zero, false).IsPolygonInter(UnityEngine.Vector2.zero));
        }
    }
}
