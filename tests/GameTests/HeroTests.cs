/*
 * Plays scripted sessions of the game and checks the text log each run returns, covering heroes,
 * equipment, formations, the hero palace, garrisons, dragons, crystals and the tavern. Each test
 * passes a profile name ("hero", "wealthy", "summoner" or "spymaster") and a list of step strings
 * to StartFixture.Play, then requires StartFixture.LastExit to be 0 before it reads the log. Shows
 * checks that expected lines appear anywhere in the log, and Count checks how many times a server
 * request line was logged. Where order matters, a test splits the log at a marker so a check
 * applies only before or after an event. A few tests also read game objects or bag data directly
 * once the run ends. Tests in the "Start" collection never run in parallel with each other, so
 * they can rely on one run's leftover scene and the static LastExit.
 */
using HonorCore.Net.Erl;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Heroes, as the player goes from the main page's hero button, against the game-server
    /// stand-in's Heroes block and the hero tables.
    /// </summary>
    [Collection("Start")]
    public class HeroTests
    {
        /// <summary>
        /// Path of the main page's hero button; Play always presses it right after the profile
        /// name, so Play's steps start inside the hero list.
        /// </summary>
        private const string HeroBtn = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/heroBtn";
        /// <summary>
        /// Tile 1 of the hero list, which the tests' own comments and logged names identify as Zhao
        /// Yun.
        /// </summary>
        private const string ZhaoYun = "HeroView/ListPanelForHero/ScrollList/Panel/1/Btn";
        /// <summary>
        /// Common prefix of the hero window's tabs; tests append a tab path to it, e.g. Info +
        /// "RightPageTagPref/2/UnSelect" for the star tab.
        /// </summary>
        private const string Info = "HeroWindow/MoveRoot/HeroWindow_Info/";

        /// <summary>
        /// Plays the steps after the hero button. A test that opens the hero window closes it
        /// (key:Escape) before it ends: the next boot's window manager must not outlive it.
        /// </summary>
        private static string Play(params string[] steps)
        {
            // Two slots are reserved ahead of the caller's steps: slot 0 holds the profile and
            // slot 1 holds the hero button. Three steps give an array of five.
            string[] args = new string[steps.Length + 2];
            args[0] = "hero";
            args[1] = HeroBtn;
            // CopyTo at index 2 keeps the caller's order, so the steps run after the hero button.
            steps.CopyTo(args, 2);
            // StartFixture.Play receives one flat array, the same shape the other tests build
            // inline when they start somewhere other than the hero button.
            string log = StartFixture.Play(args);
            // The whole log is the failure message, so a run that exits non-zero shows everything
            // it did. Checking before returning means no caller reads a log from a failed run.
            Assert.True(StartFixture.LastExit == 0, log);
            return log;
        }

        [Fact]
        public void TheHeroListShowsTheCardsAndPiecesThenAHeroLevelsUpToTheCommandersLimit()
        {
            // Sequence: open Zhao Yun's level panel, press once, press five, then press once more
            // at the level cap. Each "Name?" step sits between presses so the window's state is
            // logged for the checks below.
            string log = Play("HeroView?", ZhaoYun, Info + "HeroWindow_Info/Level/Btn_OpenLevel",
                "HeroUpLevelWindow/Window#/Confirm/Op/Btn_One", "HeroUpLevelWindow?",
                "HeroUpLevelWindow/Window#/Confirm/Op/Btn_Five", "HeroUpLevelWindow?",
                "HeroUpLevelWindow/Window#/Confirm/Op/Btn_One", "key:Escape", "key:Escape");

            // The list lines are checked before any level change: Huang Zhong in tile 0, Zhao Yun
            // at Lv.3 in tile 1, and tile 3's pieces at 12 of 30. After that come the two levels
            // reached, 4 and then 8.
            Shows(log, "Panel/0/Btn/name: <color=#ffffffff>Huang Zhong</color>",
                "Panel/1/Btn/level: Lv.3",
                "Panel/3/Btn/NotPlay/pieceImg/pieceNum: <color=#ff0000ff>12</color>/30",
                "Lbl_Level: Lv.4",
                "Lbl_Level: Lv.8");
            // Level 8 is the limit of a level 5 commander (UserConfig LevelLimit): no request.
            Assert.True(log.IndexOf("Lbl_Content(Clone): A hero cannot rise past the commander's hero level limit.") > log.IndexOf("Lbl_Level: Lv.8"));
            // Only two up_exp requests are allowed, for the first single press and the five press.
            // The last press at Lv.8 must be refused in the client with the limit message and send
            // nothing.
            Assert.Equal(2, Count(log, "request /game/card_port/up_exp"));
        }

        [Fact]
        public void StarCellsLightOneThenAllAndTheStarRises()
        {
            // Lights one star cell with ActionBtn, then the remaining ones with OneKeyActionBtn,
            // raises the star and dismisses the success window. The log is left with the hero
            // window's state after the star rises.
            string log = Play(ZhaoYun, Info + "RightPageTagPref/2/UnSelect", Info + "HeroWindow_RiseStar/OpenCondition/ActionBtn",
                Info + "HeroWindow_RiseStar/OpenCondition/OneKeyActionBtn", "HeroWindow?", Info + "HeroWindow_RiseStar/UpStar/UpStarBtn",
                "HeroUpStarSuccessWindow?", "HeroUpStarSuccessWindow/", "HeroWindow?", "key:Escape");

            // Cell 3 and cell 9 of the first star row both show the +5 attack line. This proves
            // the one-key press reached the row's last cell as well as the first.
            Shows(log, "Stars_1/3/0/Text: Attack<color=#00ff00> +5</color>",
                "Stars_1/9/0/Text: Attack<color=#00ff00> +5</color>",
                "request /game/card_port/up_star");
            // Star 1 to 2: the attack growth of RoleConfig (per level, x10000).
            Shows(log, "Root/AttributeGrid/Text(Clone)/Text: 100000.00",
                "Root/AttributeGrid/Text(Clone)/Text1: 110000.00",
                "window closed: HeroUpStarSuccessWindow", "Lbl_Content(Clone): Star up!");
        }

        [Fact]
        public void AHeroRaisedToStarTwoIsDismantledOrRebornForTheGoldOfEachOfItsStars()
        {
            // Repeats the star-raise steps of the previous test. Only the bag state afterwards is
            // checked here, so the returned log is dropped.
            Play(ZhaoYun, Info + "RightPageTagPref/2/UnSelect", Info + "HeroWindow_RiseStar/OpenCondition/ActionBtn",
                Info + "HeroWindow_RiseStar/OpenCondition/OneKeyActionBtn", "HeroWindow?", Info + "HeroWindow_RiseStar/UpStar/UpStarBtn",
                "HeroUpStarSuccessWindow?", "HeroUpStarSuccessWindow/", "HeroWindow?", "key:Escape");

            // Reads the hero straight from the game's bag by uid "5001" after the run, so the
            // checks below see the client's own data and not the log.
            GameLib.RoleData zhaoYun = GameLib.BagManager.Inst.GetRoleDataByUid("5001");
            // Star 2 must hold before the gold sums: dismantling gives 1000 + 2000 + 500 + 3×100 +
            // 100 = 3900, and rebirth keeps stage 1, dropping its 500 + 300 to leave 3100.
            Assert.Equal(2, zhaoYun.Star);
            // Star 1's 1000 gold and star 2's 2000 (RiseStarConfig 2110, 2120); stage 1's 500 and
            // its three cells' 100 each (RiseStageConfig 211), the lit cell 251's 100.
            Assert.Equal(3900, zhaoYun.Resolve().Find(n => n.sid == 90005).NeedCount);
            // Rebirth keeps stage 1 (his first): the stars' 3000 and the lit cell's 100.
            Assert.Equal(3100, zhaoYun.Rebirth().Find(n => n.sid == 90005).NeedCount);
        }

        [Fact]
        public void AStarCellNeedsTheHerosPieces()
        {
            // Opens Huang Zhong (tile 0) on the star tab and presses the cell button without
            // enough pieces.
            string log = Play("HeroView/ListPanelForHero/ScrollList/Panel/0/Btn", Info + "RightPageTagPref/2/UnSelect", "HeroWindow?",
                Info + "HeroWindow_RiseStar/OpenCondition/ActionBtn", "key:Escape");

            // The counter shows 3 owned of the 5 a cell needs. The refusal tip confirms the client
            // stopped the action itself.
            Shows(log, "HeroWindow_RiseStar/OpenCondition/number: <color=#ff0000ff>3</color>/5",
                "Lbl_Content(Clone): Not enough hero pieces.");
            // No active_star request may appear: the piece check happens before anything is sent.
            Assert.DoesNotContain("request /game/card_port/active_star", log);
        }

        [Fact]
        public void QualityCellsLightThenTheQualityRisesThenTheNextNeedsAHigherLevel()
        {
            // The one-key cell button is pressed twice. The first press lights the stage's cells
            // and the second raises the quality. After the success window closes, a third press
            // reaches a step whose level requirement fails.
            string log = Play(ZhaoYun, Info + "RightPageTagPref/3/UnSelect", Info + "HeroWindow_RiseStage/buttom/OneKeyRiseStageCellBtn",
                Info + "HeroWindow_RiseStage/buttom/OneKeyRiseStageCellBtn", "HeroUpStageSuccessShowWindow/mask", "HeroWindow?",
                Info + "HeroWindow_RiseStage/buttom/OneKeyRiseStageCellBtn", "key:Escape");

            // "\\n" is a backslash and an n in the searched text, so this matches a tip whose line
            // breaks are logged escaped, not as real newlines.
            Shows(log, "Cells lit:\\nDefence<color=#00ff00> +5</color>\\nHealth<color=#00ff00> +100</color>",
                "request /game/card_port/up_quality",
                "Info/NameInfo/name: <color=#ffffffff>Zhao Yun+1</color>");
            // The next step (RiseStageConfig 212) needs a level 4 hero.
            Assert.Contains("Lbl_Content(Clone): The hero's level is too low.", log);
        }

        [Fact]
        public void ASkillRisesToTheTopLevelOfTheHerosStar()
        {
            // Opens Zhao Yun's first skill, presses its upgrade button once and reads the skill
            // window before closing both windows.
            string log = Play(ZhaoYun, Info + "HeroWindow_Info/Skill/SkillItem(Clone)", "HeroWindowSkill/UpBtn", "HeroWindowSkill?", "key:Escape", "key:Escape");

            // After one rise the skill stands at Lv.2 with the 140% text, and the star tip shows
            // that Lv.2 is the top for the current star.
            Shows(log, "HeroWindowSkill/lv: Lv.2",
                "Des: Strikes the enemy in front for <color=#7fb05eff>140%</color> of the attack.",
                "HeroWindowSkill/OpenTips: Raise the hero's star to level the skill further.");
        }

        [Fact]
        public void AHeroIsSummonedFromItsPiecesAndJoinsTheList()
        {
            // Pressing tile 2, which holds only Ma Chao's pieces, sends the exchange request. The
            // tile then shows the summoned hero.
            string log = Play("HeroView/ListPanelForHero/ScrollList/Panel/2/Btn", "GetAwardWindow?", "HeroView?");

            // The award window names Ma Chao, and the same tile 2 then shows him at Lv.1. This
            // proves the list was rebuilt in place after the exchange.
            Shows(log, "request /game/exchange_port/exchange",
                "GetAwardWindow/Content/CommonItem/nameBG/Text: Ma Chao",
                "Panel/2/Btn/name: <color=#ffffffff>Ma Chao</color>",
                "Panel/2/Btn/level: Lv.1");
        }

        [Fact]
        public void ASummonedHerosIconOpensTheHeroNotItsPiecesInfo()
        {
            // Tile 2 showed Ma Chao's pieces, then shows Ma Chao himself.
            string log = Play("HeroView/ListPanelForHero/ScrollList/Panel/2/Btn", "GetAwardWindow?", "HeroView?",
                "HeroView/ListPanelForHero/ScrollList/Panel/2/Btn/RoleItemNew/RoleItemBase", "HeroWindow?", "key:Escape");

            // Pressing the summoned hero's icon must not open the item info window that a piece
            // tile would open.
            Assert.DoesNotContain("window open: ItemInfoWindow", log);
            // The hero window opens on Ma Chao himself.
            Shows(log, "window open: HeroWindow", "Info/NameInfo/name: <color=#ffffffff>Ma Chao</color>");
        }

        [Fact]
        public void TooFewPiecesOnlyPreviewTheHero()
        {
            // Tile 3 has 12 of the 30 pieces (see the first test), so pressing it only opens the
            // preview.
            string log = Play("HeroView/ListPanelForHero/ScrollList/Panel/3/Btn", "CommonHeroPreView?");

            // No exchange request may go out when the pieces fall short.
            Assert.DoesNotContain("request /game/exchange_port/exchange", log);
            // The preview still names Zhang Fei and his troop type, so it was filled from the hero
            // tables without owning him.
            Shows(log, "CommonHeroPreView/root/Background/Txt_Title: <color=#ffffffff>Zhang Fei</color>",
                "heroInfo/info1/info2: Troop: Shield");
        }

        [Fact]
        public void EquipmentIsPutOnStrengthenedAndTakenOff()
        {
            // E is the prefix of the replace tab's widgets and S of the strengthen tab's buttons.
            // Both keep the long step paths below readable.
            const string E = "HeroEquipWindow/root/EquipRoot/HeroEquipInfoWidgets/";
            const string S = "HeroEquipWindow/root/StrengthRoot/EquipmentStrengthWindow/Window/Strengthen/";
            // Order: an empty fourth slot is refused, then slot 0 opens the equip window. Item 1
            // is chosen and replaced, then strengthened once and to the top. The replace tab is
            // reopened to take the item off.
            string log = Play(ZhaoYun, Info + "RightPageTagPref/1/UnSelect", Info + "HeroWindow_Equip/Equip/EquipList/3",
                Info + "HeroWindow_Equip/Equip/EquipList/0", "HeroEquipWindow?", E + "listPanel/scrollView/1", E + "ReplaceEquip/Btn_replace",
                "HeroEquipWindow/root/Background/Tabs/BtnStrength", S + "Btn_StrengthOnce", S + "Btn_StrengthAll", "HeroEquipWindow?",
                "HeroEquipWindow/root/Background/Tabs/BtnReplace", E + "CurEquip/Btn_Putoff", "key:Escape", "key:Escape");

            // Nothing in the bag for the fourth place; the Steel Blade needs a level 6 hero.
            Shows(log, "Lbl_Content(Clone): No equipment for this place.",
                "ReplaceEquip/Txt_ReqLv: <color=#ff0000>Needs hero level 6</color>",
                "request /game/equipment/put_equipment",
                "Lbl_AttrNum: <color=#73fb3eff> +30</color>",
                "CurEquip/HeroSelectEquipInfo/Item/itemPos/Level: Lv.<color=#00ff00>5</color>/5",
                "Lbl_AttrNum: <color=#00ff00>+24</color>",
                "request /game/equipment/off_equipment",
                "Lbl_AttrNum: <color=#ff4848ff> -60</color>");
        }

        [Fact]
        public void AutoStrengthenRaisesTheWornEquipmentToItsTopThenHasNothingLeft()
        {
            // The "All" auto-strengthen button is pressed twice on Huang Zhong's equipment tab.
            // The second press finds everything at its top.
            string log = Play("HeroView/ListPanelForHero/ScrollList/Panel/0/Btn", Info + "RightPageTagPref/1/UnSelect",
                Info + "HeroWindow_Equip/Equip/All", Info + "HeroWindow_Equip/Equip/All", "key:Escape");

            // Leather Armour from level 2 to 5: 3 levels of +4 defence, for 300+400+500 money.
            Shows(log, "Lbl_Content(Clone): Defence<color=#00ff00> +12</color>",
                "Lbl_Content(Clone): The equipment is at its top level.");
            // Exactly one auto_streng request: the second press is refused in the client with the
            // top-level tip.
            Assert.Equal(1, Count(log, "request /game/equipment/auto_streng"));
        }

        [Fact]
        public void BagEquipmentIsResolvedIntoMaterialsAndTheServerRefusesTheIronSword()
        {
            const string B = "BagWindow/BagItemInfoPanel/";
            // Starts from the bag button rather than the hero button, so it calls
            // StartFixture.Play directly and checks the exit code itself. Resolve is confirmed
            // twice: the second time for the remaining item, which the server refuses.
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/bagBtn", "BagWindow/RightPageTagPref/3/UnSelect",
                B + "BtnGrid/Btn2", "PopWindow/root/Op/Btn_Sure", "GetAwardWindow?", "BagWindow?", B + "BtnGrid/Btn2", "PopWindow/root/Op/Btn_Sure", "PopWindow/root/Op/Btn_Sure");

            // Same exit check Play makes, since this test bypasses Play.
            Assert.True(StartFixture.LastExit == 0, log);
            // The Steel Blade goes for 300 iron and 2 copper ore; the Iron Sword is left, then refused.
            Shows(log, "pop-up: PopWindow/root/Lbl_Content: Resolve this equipment into materials?",
                "GetAwardWindow/Content/CommonItem/nameBG/Text: Iron",
                "GetAwardWindow/Content/CommonItem/nameBG/Text: Copper Ore",
                "BagItemInfoPanel/itemPos/nameBG/Text: Iron Sword",
                "Desc1/PropertyItem(Clone)/left/right: 30",
                "error reply: equip_cannot_resolve",
                "Lbl_Content(Clone): The equipment cannot be resolved.");
            // Two resolve requests: both reached the server, and the second came back as the
            // logged error reply.
            Assert.Equal(2, Count(log, "request /game/equipment/resolve_equip"));
        }

        [Fact]
        public void TheCityFormationShowsItsHeroesRefusesSoldiersWithoutIdleOnesAndTurnsAutoSupplyOnAndOff()
        {
            const string F = "FormationWindow/FormationView/";
            // Opens the formation window and presses one-key allocate once. The auto-supply toggle
            // is then pressed twice, turning it on and back off.
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/formationBtn",
                "FormationWindow?", F + "RightBottomRoot/BtnOneKeyAllocate", F + "RightRoot/AutoSupply/btn", F + "RightRoot/AutoSupply/btn");

            Assert.True(StartFixture.LastExit == 0, log);
            // Zhao Yun stands in formation 1 and tile 0's hero in formation 2. The allocate press
            // is refused for lack of idle soldiers, and the two toggle tips follow.
            Shows(log, "iconRoot/Content/1/info/RoleItemNew/nameBG/Text: Zhao Yun",
                "iconRoot/Content/1/info/RoleItemNew/formation/Text: 1",
                "iconRoot/Content/0/info/RoleItemNew/formation/Text: 2",
                "Lbl_Content(Clone): There are no idle soldiers in the drill ground.",
                "Lbl_Content(Clone): The formation refills its soldiers by itself.",
                "Lbl_Content(Clone): The formation no longer refills its soldiers.");
            // Each of the two toggle presses sends its own set_auto_add_soldier request.
            Assert.Equal(2, Count(log, "request /game/garray_port/set_auto_add_soldier"));
            // The refused allocate press must send no one-key soldier request.
            Assert.DoesNotContain("request /game/garray_port/set_soldiers_one_key", log);
        }

        [Fact]
        public void AFormationTakesAHeroPalaceGroup()
        {
            const string F = "FormationWindow/FormationView/RightBtnRoot/GroupBtn";
            // The group button is pressed a second time after choosing a group, so the reopened
            // list logs the chosen group as in use.
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/formationBtn",
                F, "HeroPalaceGroupWindow?", "HeroPalaceGroupWindow/Content/scrollView/Panel/GroupItem/OpenRoot/use", "FormationWindow?", F, "HeroPalaceGroupWindow?");

            Assert.True(StartFixture.LastExit == 0, log);
            // Formation 1 (no group yet) takes the Vanguard, the first group of card_hall.
            Shows(log, "GroupItem/OpenRoot/name: Rearguard",
                "GroupItem/LockRoot/name: Reserve",
                "request /game/garray_port/choose_hall_group",
                "RightBtnRoot/GroupBtn/Text: Vanguard",
                "GroupItem/OpenRoot/state/Text: In use");
        }

        [Fact]
        public void TheLevelFormationTakesAHeroPalaceGroup()
        {
            // Reaches the level formation through the task panel and level 301's fight button.
            // There it picks the second group item (GroupItem#2).
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/TaskHintBar/TaskBtn", "TaskSystemWindow/TaskPanel/TaskShowNode/ScrollList/1",
                "TaskSystemWindow/AwardPanel/awardBtns/GoToBtn", "LevelWindow/fbdi/lastRoot/levelRoot/301/icon", "LevelDetailWindow/root/Window#/FightBtn",
                "LevelFormationView/RightRoot/GroupBtn", "HeroPalaceGroupWindow/Content/scrollView/Panel/GroupItem#2/OpenRoot/use", "LevelFormationView?");

            Assert.True(StartFixture.LastExit == 0, log);
            // The level formation uses its own choose_pve_hall_group request, and the group window
            // closes after the choice.
            Shows(log, "request /game/garray_port/choose_pve_hall_group", "window closed: HeroPalaceGroupWindow",
                "LevelFormationView/RightRoot/GroupBtn/Text: Rearguard");
        }

        [Fact]
        public void TheHeroPalaceShowsItsPalacesAGroupIsRenamedAndAThirdGroupNeedsDiamonds()
        {
            const string W = "HeroPalaceWindow/Content/";
            const string N = "HeroPalaceGroupChangeNameWindow/Content/";
            // The first Sure press comes before any name is typed and must be refused. Then
            // "Spear" is entered and confirmed. Afterwards OpenGroup is pressed, which costs
            // diamonds the "hero" profile lacks.
            string log = StartFixture.Play("hero", "Background@zhucheng_scene_Combined(Clone)/devel/10201", "BuildingFunctionCircle/BtnS/2/Btn(Clone)",
                W + "changeName", N + "Sure", N + "InputField=Spear", N + "Sure", "HeroPalaceWindow?", W + "OpenGroup", "PopWindow/root/Op/Btn_Sure");

            Assert.True(StartFixture.LastExit == 0, log);
            // The Vanguard (card_hall's first group): Zhao Yun in the attack palace of two open places, Huang Zhong in the defence palace.
            Shows(log, "Lbl_Content(Clone): Enter the group's name.",
                "request /game/card_hall_port/update_group_name",
                "Lbl_Content(Clone): The group is renamed.",
                "HeroPalaceWindow/Content/GroupName/Text: Spear",
                "ScrollRoot/0/HeroPalaceItem/Text: Attack",
                "ScrollRoot/0/HeroPalaceItem/Num: 1/2",
                "ScrollRoot/1/HeroPalaceItem/Num: 1/1",
                "pop-up: PopWindow/root/Lbl_Content: Open this group for 500 diamonds?",
                "Lbl_Content(Clone): Not enough diamonds.");
            // The unlock request is never sent when the diamonds fall short; the client refuses
            // first.
            Assert.DoesNotContain("request /game/card_hall_port/unlock_group", log);
        }

        [Fact]
        public void AThirdPalaceGroupIsOpenedForDiamondsThenEveryGroupIsOpen()
        {
            const string W = "HeroPalaceWindow/Content/";
            // The "wealthy" profile has enough diamonds for one unlock. The second OpenGroup press
            // finds every group open, and the group list is opened to see all three.
            string log = StartFixture.Play("wealthy", "Background@zhucheng_scene_Combined(Clone)/devel/10201", "BuildingFunctionCircle/BtnS/2/Btn(Clone)",
                W + "OpenGroup", "PopWindow/root/Op/Btn_Sure", "HeroPalaceWindow?", W + "OpenGroup", W + "GroupName/Image", "HeroPalaceGroupWindow?", "TS_MainPage?");

            Assert.True(StartFixture.LastExit == 0, log);
            // wealthy's 600 diamonds pay the Reserve's 500 (HeroPalaceGroupConfig 3); the window shows the new group, empty.
            Shows(log, "pop-up: PopWindow/root/Lbl_Content: Open this group for 500 diamonds?",
                "Lbl_Content(Clone): The group is open.",
                "HeroPalaceWindow/Content/GroupName/Text: Reserve",
                "ScrollRoot/0/HeroPalaceItem/Num: 0/2",
                "Lbl_Content(Clone): Every group is open.",
                "GroupItem/OpenRoot/name: Vanguard",
                "GroupItem/OpenRoot/name: Rearguard",
                "GroupItem/OpenRoot/name: Reserve",
                "Res1/text_num: <color=#ffffffff>100</color>");
            // The three groups of the table are open: the second press sends nothing.
            Assert.Equal(1, Count(log, "request /game/card_hall_port/unlock_group"));
        }

        [Fact]
        public void APalacePlaceIsOpenedForDiamondsAndThePalaceRisesUntilItsMaterialsRunShort()
        {
            const string I = "HeroPalaceInfoWindow/Content/";
            const string U = "HeroPalaceUpLevelWindow/Content/";
            // Opens the attack palace's info, buys its third place, and raises the palace once. It
            // then presses raise again without enough materials and backs out to the palace list.
            string log = StartFixture.Play("hero", "Background@zhucheng_scene_Combined(Clone)/devel/10201", "BuildingFunctionCircle/BtnS/2/Btn(Clone)",
                "HeroPalaceWindow/Content/ScrollView/ScrollRoot/0/HeroPalaceItem", I + "PosRoot/2/HeroPalaceDropItem/OpenLockCondition/OpenBtn", "PopWindow/root/Op/Btn_Sure",
                I + "Palace/PalaceUpBtn", U + "Root/Info/Btn", "HeroPalaceUpLevelWindow?", U + "Root/Info/Btn", U + "closeBtn", "HeroPalaceInfoWindow?", I + "Btn_Close", "HeroPalaceWindow?");

            Assert.True(StartFixture.LastExit == 0, log);
            // The attack palace's third place costs 100 diamonds; level 2 costs 10 manuals of 20, level 3 needs 30.
            Shows(log, "pop-up: PopWindow/root/Lbl_Content: Open this place for 100 diamonds?",
                "request /game/card_hall_port/unlock_pos",
                "request /game/card_hall_port/up_level",
                "ItemGrid/CommonItem(Clone)/bottonRightTextBG/Text: 10/30",
                "Lbl_Content(Clone): Not enough materials to raise the palace.",
                "PosRoot/0/HeroPalaceDropItem/RoleInfo/Name: <color=#ffffffff>Zhao Yun</color>",
                // Zhao Yun's score 88, +20% at level 2; 0.05% attack a point.
                "HeroPalaceInfoWindow/Content/TotalScore/Text: Total score: 106", "Info/grid/AttItem(Clone)/TempText: +5.3%",
                "Palace/PalaceUpBtn/Text: <color=#ffffffff>Attack+1</color>",
                "ScrollRoot/0/HeroPalaceItem/Num: 1/3");
            // One up_level request: the second raise, needing 30 manuals with only 10 left, is
            // refused in the client.
            Assert.Equal(1, Count(log, "request /game/card_hall_port/up_level"));
        }

        [Fact]
        public void APalacePlaceTakesADraggedHeroRefusesOneAlreadyInThePalaceAndAHeroIsDraggedOff()
        {
            const string I = "HeroPalaceInfoWindow/Content/";
            // A step "a>b" is this file's drag from a to b. Head 1 (Huang Zhong) is dragged onto
            // place 1 twice, then place 0's hero is dragged to the head list's drop area.
            string log = StartFixture.Play("hero", "Background@zhucheng_scene_Combined(Clone)/devel/10201", "BuildingFunctionCircle/BtnS/2/Btn(Clone)",
                "HeroPalaceWindow/Content/ScrollView/ScrollRoot/0/HeroPalaceItem", I + "HeadList/ScrollList/Content/1>" + I + "PosRoot/1/HeroPalaceDropItem",
                "HeroPalaceInfoWindow?", I + "HeadList/ScrollList/Content/1>" + I + "PosRoot/1/HeroPalaceDropItem",
                I + "PosRoot/0/HeroPalaceDropItem>" + I + "HeadList/dorpRect", "HeroPalaceInfoWindow?");

            Assert.True(StartFixture.LastExit == 0, log);
            // Huang Zhong (score 200) joins Zhao Yun (88) in the attack palace (+10%); Zhao Yun, already
            // there, is not taken twice; then he is dragged off.
            string[] parts = log.Split("HeroPalaceInfoWindow shows:");
            // After the first drag the total is (88 + 200) × 1.1 = 316.8, shown as 317.
            Shows(parts[1], "PosRoot/1/HeroPalaceDropItem/RoleInfo/Name: <color=#ffffffff>Huang Zhong</color>", "TotalScore/Text: Total score: 317");
            // After Zhao Yun is dragged off, Huang Zhong alone gives 200 × 1.1 = 220.
            Shows(parts[2], "TotalScore/Text: Total score: 220");
            // parts[2] runs from the second "shows:" marker to the third. Zhao Yun must be absent
            // from it, since he left the palace before that snapshot.
            Assert.DoesNotContain("Zhao Yun", parts[2]);
            // Two change_group_card requests, for the drag in and the drag off. The refused
            // duplicate drag sends none.
            Assert.Equal(2, Count(log, "request /game/card_hall_port/change_group_card"));
        }

        [Fact]
        public void AFormationWithoutADragonMayNotGarrisonTheCityTheFirstDoesAndIsCalledOff()
        {
            const string G = "CityDefenceWindow/Window#/Info/CityDefenceView_Info/Garrison/";
            // Clicks city building 10008 and waits through three UIBackLayer snapshots before
            // pressing its fourth function button. Formation 2 is tried first, then formation 1,
            // then the garrison is called off.
            string log = StartFixture.Play("hero", "Background@zhucheng_scene_Combined(Clone)/devel/10008", "UIBackLayer?", "UIBackLayer?", "UIBackLayer?",
                "UIBackLayer/BuildingFunctionCircle/BtnS/3/Btn(Clone)", "CityDefenceWindow/Window#/RightPageTagPref/1/UnSelect", G + "Team/Panel/Grid/2/btn",
                G + "Op/Self/Btn_Garrison", G + "Team/Panel/Grid/1/btn", G + "Op/Self/Btn_Garrison", "CityDefenceWindow?", G + "Op/Self/Btn_Cancel");

            Assert.True(StartFixture.LastExit == 0, log);
            // Formation 2 has no dragon; formation 1 (Zhao Yun, 200 soldiers, the Fire Dragon) garrisons.
            Shows(log, "Lbl_Content(Clone): The formation needs a dragon.", "request /game/garrison_port/up_garray",
                "Lbl_Content(Clone): The formation garrisons the city.", "Garrison/FightValue/value: 200",
                "request /game/garrison_port/down_garray", "Lbl_Content(Clone): The garrison is called off.");
            // The refused dragonless formation sends no up_garray, so only formation 1's press is
            // counted.
            Assert.Equal(1, Count(log, "request /game/garrison_port/up_garray"));
        }

        [Fact]
        public void TheDragonWindowShowsTheOwnedDragon()
        {
            // "wait:6" lets the dragon window's camera intro pass (see the later test's comment)
            // before the attribute button is pressed.
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/MagicDragonBtn", "MagicDragonView?",
                "wait:6", "MagicDragonView/Title/Attribute/Btn", "MagicDragonView?");

            Assert.True(StartFixture.LastExit == 0, log);
            // get_user's dragon: the Fire Dragon at 300 experience (level 3 of ExperienceConfig 1), star 1.
            Shows(log, "MagicDragonView/Content/Right/Root/ShowItem/name: Fire Dragon",
                "MagicDragonView/Content/Right/Root/ShowItem/Lv: Lv.3",
                "MagicDragonView/Content/Right/Root/powerPanel/fight: 450",
                "HeroWindow_Biography/RightPanel/Title/Writing: Fire Dragon",
                "HeroWindow_Biography/RightPanel/VerticalPanel/Content/Descr: Born in the heart of a volcano");
            // Attack, defence and health (GlobalConfig 78): level 3's (MagicDragonAllAttributeConfig 303
            // dragonAtt) 30, 15, 300 and star 1's (401 globalAttribute) 20, 10, 200; no badge or talent gives any.
            const string Title = "MagicDragonView/Title/Attribute/Grid/attribute(Clone)/num: ";
            // The log writes each entry on its own line, indented two spaces. This search
            // therefore needs the three attribute numbers as consecutive entries in the order
            // attack, defence, health: 30 + 20 = 50, 15 + 10 = 25, 300 + 200 = 500.
            Assert.Contains(Title + "50\n  " + Title + "25\n  " + Title + "500\n", log);
            // The attributes panel: each attribute by its sources, then the total.
            const string Item = "MagicDragonView/Content/Right/GlobalPanel/GlobalAttributeInfo/grid/AttTittleItem(Clone)/";
            // Each triple is a title, the word used in the description, and the expected total.
            // The loop checks all three attributes with the same layout.
            foreach (string[] a in new[] { new[] { "Attack", "attack", "50" }, new[] { "Defence", "defence", "25" }, new[] { "Health", "health", "500" } })
            {
                // Level and stars, badges and talents, the total.
                Assert.Contains(Item + "Tittle: " + a[0] + "\n  " + Item + "Text: The " + a[1] + " all your dragons give\n  " + Item + "Content/attItem(Clone): "
                    + a[2] + "\n  " + Item + "Content/attItem(Clone): 0\n  " + Item + "end: " + a[2] + "\n", log);
            }
            // The source row labels are checked once, since every attribute block repeats them.
            Shows(log, Item + "Content/attItem(Clone): Level and stars", Item + "Content/attItem(Clone): Badges and talents", Item + "end: Total");
        }

        [Fact]
        public void TheCityFormationShowsOrHidesTheOtherFormationsHeroes()
        {
            // Prefix of a floating tip as this run logs it; both toggle tips are matched with it
            // in full.
            const string Tip = "Start: tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): ";
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/formationBtn",
                "FormationWindow/FormationView/RightRoot/ShowHero/btn", "FormationWindow/FormationView/RightRoot/ShowHero/btn");

            Assert.True(StartFixture.LastExit == 0, log);
            Assert.Contains(Tip + "Heroes of the other formations are shown.", log);
            Assert.Contains(Tip + "Heroes of the other formations are hidden.", log);
        }

        /// <summary>
        /// Shared by the dragon tests: the main page's dragon button, pressed right after login.
        /// </summary>
        private const string DragonBtn = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/MagicDragonBtn";
        /// <summary>
        /// Prefix of the dragon level tab's right panel, where the experience labels and buttons
        /// sit.
        /// </summary>
        private const string DragonLevel = "MagicDragonDevelopWindow/Root/TabContent/Content/MagicDragonUpLevelContent/rightInfoPanel/";

        [Fact]
        public void TheDragonGainsExperienceUntilThePoolIsSpent()
        {
            // The dragon window ignores presses during its 5.7 s camera intro.
            string log = StartFixture.Play("hero", DragonBtn, "wait:6", "MagicDragonView/Content/Right/Root/cultivateBtn",
                DragonLevel + "BtnPanl/Btn_OnceRoot/Btn_Once", DragonLevel + "BtnPanl/Btn_FiveTimes", "MagicDragonDevelopWindow?",
                DragonLevel + "BtnPanl/Btn_OnceRoot/Btn_Once", "DropSourceWindow?");

            // 600 experience is spent as 100 + 500, taking 300 to 900. Level 4 runs 600 to 1000,
            // so the bar reads 900 − 600 = 300 of 1000 − 600 = 400.
            Assert.True(StartFixture.LastExit == 0, log);
            // 300 -> 400 -> 900 experience: level 4 of ExperienceConfig 1 (600..1000); the pool of 600 spent.
            Shows(log, DragonLevel + "expInfo/lvLabel: Lv.4", DragonLevel + "expInfo/ExpBar/Lbl_Exp: 300/400",
                "MagicDragonInfoItem/NamePanel/nameBg/lv: Lv.4", "DropSourceWindow/DropItem/Name: Dragon Experience");
            // Two up_exp requests for the two feeds that had experience; the empty third feed
            // sends none.
            Assert.Equal(2, Count(log, "request /game/dragon_port/up_exp"));
        }

        [Fact]
        public void TheIceDragonIsOpenedByItsScales()
        {
            // Selects the second dragon head (the Ice Dragon), reads its locked state, opens it
            // with its scales and reads it again.
            string log = StartFixture.Play("hero", DragonBtn, "wait:6", "MagicDragonView/Content/Right/HeadList/Content/2", "MagicDragonView?",
                "MagicDragonView/Content/Right/Root/OpenCondition/OpenLockBtn", "MagicDragonView?");

            Assert.True(StartFixture.LastExit == 0, log);
            // 25 Ice Dragon Scales of the 20 its openCondition asks; once opened the condition is gone.
            string[] parts = log.Split("deblocking_dragon");
            // Before opening, 25 scales are shown against the 20 needed.
            Shows(parts[0], "Root/ShowItem/name: Ice Dragon", "Root/OpenCondition/number: <color=#00ff00>25</color>/20");
            Shows(parts[2], "Root/ShowItem/name: Ice Dragon", "Root/powerPanel/fight: 250");
            // After opening, the open-condition widget no longer appears in the logged state.
            Assert.DoesNotContain("OpenCondition", parts[2]);
        }

        private const string DragonTabs = "MagicDragonDevelopWindow/Root/TabContent/";

        [Fact]
        public void TheDragonsStarRisesForItsScalesThenTheNextStarSendsThePlayerToTheirSources()
        {
            const string B = DragonTabs + "Content/MagicDragonUpStarContent/rightInfoPanel/BtnPanl/";
            // Moves to the star tab and raises the star once with 25 scales. A second raise
            // without enough scales leads to the source window.
            string log = StartFixture.Play("hero", DragonBtn, "wait:6", "MagicDragonView/Content/Right/Root/cultivateBtn", DragonTabs + "TabBtnPanel/1/UnSelect",
                "MagicDragonDevelopWindow?", B + "Btn_UpStar", "MagicDragonDevelopWindow?", B + "Btn_UpStar", "DropSourceWindow?");

            Assert.True(StartFixture.LastExit == 0, log);
            // Star 2 costs 10 of the 25 scales (the reply's 15 left, counted once); star 3 needs 20.
            Shows(log, "talentInfo/title: Star 2 talent", "costPoint/CostItem/Bar/Lbl_Exp: 25/10", "request /game/dragon_port/up_star",
                "MagicDragonInfoItem/power/Text: 550", "costPoint/CostItem/Bar/Lbl_Exp: 15/20",
                "DropSourceWindow/DropItem/Name: Fire Dragon Scale", "DropSourceWindow/DropItem/Number: Owned: 15");
            // The star's attack, defence and health, each with the next star's (MagicDragonAllAttributeConfig 401-403).
            const string A = "AttributeInfo/leftpoint/StarAttrItem(Clone)/";
            // parts[0] is the tab before the first up_star request and parts[1] after it, which
            // this split can check on either side of the star rise.
            string[] parts = log.Split("request /game/dragon_port/up_star");
            // Before the rise: star 1's attack, defence and health (20, 10, 200), each with star
            // 2's value beside it.
            Shows(parts[0], A + "value: 20\n", A + "addvalue: 40\n", A + "value: 10\n", A + "addvalue: 20\n", A + "value: 200\n", A + "addvalue: 400\n");
            // After the rise the same rows move up one star, to 40/60, 20/30 and 400/600.
            Shows(parts[1], A + "value: 40\n", A + "addvalue: 60\n", A + "value: 20\n", A + "addvalue: 30\n", A + "value: 400\n", A + "addvalue: 600\n");
            // The second press sends nothing, so one up_star request in all.
            Assert.Equal(1, Count(log, "request /game/dragon_port/up_star"));
        }

        [Fact]
        public void AnIceDragonSkillRisesALevelWhileItsSecondWaitsForTheDragonsLevel()
        {
            const string S = DragonTabs + "Content/MagicDragonSkillContent/rightInfoPanel/";
            // Opens the Ice Dragon, enters its skill tab and checks the locked second skill. It
            // then upgrades the first skill once and closes its success window.
            string log = StartFixture.Play("hero", DragonBtn, "wait:6", "MagicDragonView/Content/Right/HeadList/Content/2",
                "MagicDragonView/Content/Right/Root/OpenCondition/OpenLockBtn", "MagicDragonView/Content/Right/Root/cultivateBtn", DragonTabs + "TabBtnPanel/2/UnSelect",
                S + "SkillItemPanel/point/skillItem#2", "MagicDragonDevelopWindow?", S + "SkillItemPanel/point/skillItem#1", S + "upgradePanel/Btn_OnceRoot/Btn_Once",
                "MagicDragonSkillWindow?", "MagicDragonSkillWindow/mask", "MagicDragonDevelopWindow?");

            Assert.True(StartFixture.LastExit == 0, log);
            // Ice Wall opens at dragon level 3; Frost Breath's 150 experience is level 2 (ExperienceConfig 2).
            Shows(log, "topInfo/nameAndType/name: Ice Wall", "limit/lockTips: The skill opens at dragon level 3.",
                "request /game/dragon_port/skill_up", "MagicDragonSkillWindow/Root/content/Icon/SkillName: Frost Breath",
                "LevelPanel/old: Lv.1", "LevelPanel/new: Lv.2", "upgradePanel/ExpBar/Lbl_Exp: 50/200",
                "Btn_OnceRoot/CostRoot/SkillCostItem/Text: <color=#7fb05eff>23</color>/4");
        }

        [Fact]
        public void DragonSoulsAreExchangedForTheScalesTheNextStarNeeds()
        {
            const string B = DragonTabs + "Content/MagicDragonUpStarContent/rightInfoPanel/BtnPanl/";
            const string X = "MagicDragonExchangeWindow/Confirm/";
            // On the star tab, the first Btn_UpStar spends 10 scales and leaves 15. The exchange
            // window then opens. Sure is pressed with nothing chosen, then Max, then Sure again.
            string log = StartFixture.Play("hero", DragonBtn, "wait:6", "MagicDragonView/Content/Right/Root/cultivateBtn", DragonTabs + "TabBtnPanel/1/UnSelect",
                B + "Btn_UpStar", B + "Btn_ExchangeRoot/Btn_Exchange", "MagicDragonExchangeWindow?", X + "Btn_Sure", X + "Buy_Sld/Btn_Max",
                "MagicDragonExchangeWindow?", X + "Btn_Sure", "MagicDragonDevelopWindow?");

            Assert.True(StartFixture.LastExit == 0, log);
            // Ten souls a scale (GlobalConfig 95): the 60 souls make 6, the 15 scales left become 21.
            Shows(log, "leftPoint/BagItem/nameBG/Text: Dragon Soul", "Lbl_Tip: The next star needs 20 Fire Dragon Scale.",
                "Lbl_Content(Clone): Choose how many to exchange.", "leftPoint/num: 0", "rightPoint/num: 6",
                "request /game/dragon_port/debris_change", "Lbl_Content(Clone): Exchanged.", "costPoint/CostItem/Bar/Lbl_Exp: 21/20");
            // Only the second Sure press sends debris_change; the empty one sends nothing.
            Assert.Equal(1, Count(log, "request /game/dragon_port/debris_change"));
        }

        [Fact]
        public void TheDragonsFreeBadgeRollIsKeptThenTheNextCostsALockNeedsAHigherVipAndTheBadgesArePreviewed()
        {
            const string W = DragonTabs + "Content/MagicDragonCrestWidgets/Content/";
            // Sequence: a free badge roll, previewing the second new badge and keeping it, then
            // trying a lock and opening the recommended badge preview.
            string log = StartFixture.Play("hero", DragonBtn, "wait:6", "MagicDragonView/Content/Right/Root/cultivateBtn", DragonTabs + "TabBtnPanel/3/UnSelect",
                W + "freeBtn", W + "CrestChange/1/NewItem/wenzhangItem", "AttributePreview?", "AttributePreview/mask", W + "Btns/sureBtn",
                "MagicDragonDevelopWindow?", W + "CrestChange/0/Lock/btn", W + "recommendBtn", "MagicDragonCrestPreview?");

            Assert.True(StartFixture.LastExit == 0, log);
            // The second new badge: Badge of Scales (MagicDragonCrestConfig 202, defence 15); a roll then costs
            // 5 souls or 50 diamonds (GlobalConfig 79, 80); VIP 0 locks none.
            Shows(log, "request /game/dragon_port/reform_badge", "AttributePreview/name: <color=#43aaffff>Badge of Scales</color>",
                "AttributePreview/Background/Des: Defence+15", "request /game/dragon_port/replace",
                "cost/CostItem/ItemPref/count: Owned: <color=#00ff00>60</color>", "cost/diamond/Cost: 50",
                "Lbl_Content(Clone): Your VIP level locks no more badges.",
                "Panel/0/name: <color=#43aaffff>Badge of Scales</color>", "Panel/1/name: <color=#66e554ff>Badge of Claws</color>");
            // No exception text may appear anywhere in the run's log.
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void ABadgeRollPaidWithSoulsIsPricedInDiamondsOnceTheSoulsAreExchanged()
        {
            const string W = DragonTabs + "Content/MagicDragonCrestWidgets/Content/";
            const string B = DragonTabs + "Content/MagicDragonUpStarContent/rightInfoPanel/BtnPanl/";
            const string X = "MagicDragonExchangeWindow/Confirm/";
            // Pays one badge roll with souls, then exchanges all souls for scales on the star tab
            // and returns to the badge tab to read the price again.
            string log = StartFixture.Play("hero", DragonBtn, "wait:6", "MagicDragonView/Content/Right/Root/cultivateBtn", DragonTabs + "TabBtnPanel/3/UnSelect",
                W + "freeBtn", W + "Btns/sureBtn", W + "cost/CostItem/use/btn", "MagicDragonDevelopWindow?", DragonTabs + "TabBtnPanel/1/UnSelect",
                B + "Btn_UpStar", B + "Btn_ExchangeRoot/Btn_Exchange", X + "Buy_Sld/Btn_Max", X + "Btn_Sure", "MagicDragonDevelopWindow?",
                DragonTabs + "TabBtnPanel/3/UnSelect", "MagicDragonDevelopWindow?");

            Assert.True(StartFixture.LastExit == 0, log);
            // With the 60 souls a roll takes 5 of them; with none left it costs 50 diamonds again.
            int exchanged = log.IndexOf("request /game/dragon_port/debris_change");
            // Guards the two Substring calls: an index of −1 would throw instead of failing with
            // the log as message.
            Assert.True(exchanged > 0, log);
            // Before the exchange, the 60 souls cover the roll, so its diamond price shows 0.
            Assert.Contains("cost/diamond/Cost: 0", log.Substring(0, exchanged));
            // After the exchange no souls remain, so the roll is priced at 50 diamonds.
            Assert.Contains("cost/diamond/Cost: 50", log.Substring(exchanged));
        }

        [Fact]
        public void TheDragonNestsCrystalHatchesAndIsTakenOutTheFrostCrystalRefused()
        {
            const string W = "MagicDragonCrystalWindow/root/";
            // Tries crystal 1, which the server refuses, then crystal 0. It waits 3 seconds so the
            // 2-second hatch ends, then takes the crystal out.
            string log = StartFixture.Play("hero", "Background@zhucheng_scene_Combined(Clone)/devel/10202", "BuildingFunctionCircle/BtnS/3/Btn(Clone)",
                W + "CrystalPanel/1", "PopWindow/root/Op/Btn_Sure", W + "CrystalPanel/0", "MagicDragonCrystalWindow?", "wait:3",
                "MagicDragonCrystalWindow?", W + "CountdownPanel/crystalItem", "GetAwardWindow?", "MagicDragonCrystalWindow?");

            Assert.True(StartFixture.LastExit == 0, log);
            // The Fire Crystal (CrystalConfig 201) hatches in 2 seconds; the Frost Crystal needs a higher nest.
            Shows(log, "CountdownPanel/Text: Choose a crystal to hatch.", "error reply: crystal_nest_level",
                "Lbl_Content: The dragon nest is too low to hatch this crystal.", "timeText: 00:00:0",
                "CountdownPanel/Text: The crystal has hatched: take it out.", "request /game/dragon_port/get_crystal_award",
                "nameBG/Text: Fire Dragon Scale");
            // Two set_dragon_crystal requests: the refused Frost Crystal and the accepted Fire
            // Crystal.
            Assert.Equal(2, Count(log, "request /game/dragon_port/set_dragon_crystal"));
            // The refused reply and the hatch must both pass without any exception text in the
            // log.
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void TheDragonNestsHatchedCrystalIsShownUnlocked()
        {
            const string W = "MagicDragonCrystalWindow/root/";
            // The nest building is clicked twice. The window is closed after the hatch and
            // reopened, so the hatched state is read fresh.
            const string Nest = "Background@zhucheng_scene_Combined(Clone)/devel/10202";
            string log = StartFixture.Play("hero", Nest, "BuildingFunctionCircle/BtnS/3/Btn(Clone)", W + "CrystalPanel/0", "wait:3", W + "closeBtn",
                Nest, "BuildingFunctionCircle/BtnS/3/Btn(Clone)", "MagicDragonCrystalWindow?");

            Assert.True(StartFixture.LastExit == 0, log);
            Assert.Contains("CountdownPanel/Text: The crystal has hatched: take it out.", log);
            // Reads the live scene after the run. GameObject.Find only finds active objects, so a
            // closed window makes this throw and fail. The crystal's lock child must be inactive.
            Assert.False(UnityEngine.GameObject.Find("MagicDragonCrystalWindow").transform.Find("root/CountdownPanel/crystalItem/Lock").gameObject.activeSelf);
        }

        /// <summary>
        /// City building clicked to reach the tavern; used by the two draw tests.
        /// </summary>
        private const string Tavern = "Background@zhucheng_scene_Combined(Clone)/devel/10501";
        /// <summary>
        /// Prefix of the tavern's draw buttons: child 1 is the free draw and child 2 the diamond
        /// draw in the summon test.
        /// </summary>
        private const string Draws = "LotteryWindow/Bottom/LotteryBottomView/Info/";

        [Fact]
        public void ADrawnHerosSummonWindowComesBeforeTheCardAfterItAndAnOwnedHeroComesAsPieces()
        {
            // summoner's free draw gives Ma Chao and a Wood Crate; its diamond draw gives Zhao Yun, owned.
            string log = StartFixture.Play("summoner", Tavern, Draws + "1/Once/Button", "LotteryWindow/Jump", "HeroSummonWindow?",
                "HeroSummonWindow/Window#/HeroDesc/Close", "wait:1", "LotteryAwardWindow?", "LotteryAwardWindow/Info/Btn_Hide",
                Draws + "2/Once/Button", "LotteryWindow/Jump", "wait:1", "LotteryAwardWindow?");

            // Each run must exit cleanly before its log and bag are read.
            Assert.True(StartFixture.LastExit == 0, log);
            Shows(log, "HeroSummonWindow/Window#/HeroDesc/Name: Ma Chao",
                "HeroDesc/SkillGrid/SkillItem(Clone)/root/name/text: Charge", "HeroDesc/SkillGrid/SkillItem(Clone)/root/name/text: Fury",
                "CommonItem/nameBG/Text: <color=#ffffffff>Ma Chao</color>", "CommonItem/nameBG/Text: <color=#66e554ff>Wood Crate</color>",
                "ChangeTips: <color=#cd61ffff>Zhao Yun</color> is yours already: it comes as <color=#cd61ffff>Zhao Yun Piece</color> ×10.");
            // The award window closes only once the summon has called it back.
            Assert.True(log.IndexOf("window closed: HeroSummonWindow") < log.IndexOf("window closed: LotteryAwardWindow"));
            // After the run the bag holds a role with uid "5003".
            Assert.NotNull(GameLib.BagManager.Inst.GetRoleDataByUid("5003"));
            // The bag's count of item 221 is read after both draws.
            Assert.Equal(50, GameLib.BagManager.Inst.GetItemDataCountBySid(221));
        }

        [Fact]
        public void TheTavernsAwardPoolListsEachDrawsItems()
        {
            // Opens the diamond draw's pool preview, then switches to tab 1. Each tab's contents
            // follow a "LotteryAwardPoolPreviewView shows:" marker.
            string log = StartFixture.Play("hero", Tavern, Draws + "2/button_AwardPoolPreview", "LotteryAwardPoolPreviewView?",
                "LotteryAwardPoolPreviewView/root/RightPageTagPref/1/UnSelect", "LotteryAwardPoolPreviewView?");

            Assert.True(StartFixture.LastExit == 0, log);
            // LotteryConfig previewID: the gold draw's two items, then the diamond draw's four.
            string[] parts = log.Split("LotteryAwardPoolPreviewView shows:");
            // parts[1] is the first preview shown, with the gold draw's two items.
            Shows(parts[1], "scrollList/0/nameBG/Text: Wood Crate", "scrollList/1/nameBG/Text: Lockbox Key");
            // parts[2] is after switching tab, with the diamond draw's list, where index 3 is Ma
            // Chao's pieces.
            Shows(parts[2], "scrollList/1/nameBG/Text: Iron Lockbox", "scrollList/3/nameBG/Text: Ma Chao Piece");
        }

        [Fact]
        public void AQualityCellIsLitFromItsWindowALitOneIsRefusedAndTheStepWaitsForItsCells()
        {
            const string R = Info + "HeroWindow_RiseStage/";
            const string A = "ActiveStageCellWindow/Window#/Confirm/";
            // Lights cell 1 from its window, tries cell 0, which is already lit, and closes the
            // cell window. It then opens the rise-stage window and confirms without enough
            // materials.
            string log = Play(ZhaoYun, Info + "RightPageTagPref/3/UnSelect", R + "StageCellRoot/Grid/Child1/StageCellPrefab(Clone)", "ActiveStageCellWindow?",
                A + "Op/Btn_Sure", R + "StageCellRoot/Grid/Child0/StageCellPrefab(Clone)", "ActiveStageCellWindow?", A + "Op/Btn_Sure",
                "ActiveStageCellWindow/Window#/closeBtn", R + "buttom/RiseStageRoot/StageCellPrefab(Clone)", "RiseStageWindow?",
                "RiseStageWindow/Window#/Confirm/Op/Btn_Sure", "key:Escape");

            // The Drill (RiseStageCellConfig 252) costs 10 of the 20 manuals and 100 gold; the Sharpen is lit.
            Shows(log, A + "TitleInfo/nameBg/name: Drill", A + "Grid/Item(Clone)/num: 20/10", A + "Grid/Item(Clone)/name: Gold",
                "Lbl_Content(Clone): Defence<color=#00ff00> +5</color>",
                A + "TitleInfo/nameBg/name: Sharpen", A + "Grid/Item(Clone)/num: 10/10", A + "Op/Btn_Sure/Text: Lit",
                "Lbl_Content(Clone): This cell is lit already.",
                "RiseStageWindow/Window#/Confirm/TitleInfo/desc: Green", "RiseStageWindow/Window#/Confirm/money/Text: 500",
                "Lbl_Content(Clone): Not enough materials.");
            // Only the first cell sends active_quality_grid; the already-lit cell is refused in
            // the client.
            Assert.Equal(1, Count(log, "request /game/card_port/active_quality_grid"));
            // The stage never rises, since the confirm is refused for materials.
            Assert.DoesNotContain("request /game/card_port/up_quality", log);
        }

        [Fact]
        public void TheDragonsCommentsAreListedAndOneSentBelowStarTwoIsRefused()
        {
            const string C = "MagicDragonChatWidgets/";
            // Opens the comment list, types "Hello" and presses send, which is refused at star 1,
            // then closes the list.
            string log = StartFixture.Play("hero", DragonBtn, "wait:6", "MagicDragonView/Content/Right/Root/commentsBtn", "MagicDragonChatWidgets?",
                C + "Common/Text/InputField=Hello", C + "Common/Text/Btn_Send", C + "Background/Close");

            Assert.True(StartFixture.LastExit == 0, log);
            // The window makes up 50 comments with random likes; the Fire Dragon is at star 1.
            Shows(log, C + "Content/ScrollView/0/Name: ", C + "Content/ScrollView/7/supportBtn/Text: ",
                C + "Common/Text/InputField/Placeholder: Raise the dragon to star 2 to comment.",
                "Lbl_Content(Clone): Raise the dragon to star 2 to comment.", "window closed: MagicDragonChatWidgets");
        }

        [Fact]
        public void TheDragonsRageAndRecoveryAreShownByTheirSources()
        {
            const string P = "MagicDragonDevelopWindow/Root/MagicDragonInfoItem/magicInfoPanel/";
            // Opens the rage info from the develop window's rage button, closes it, then opens the
            // recovery info. Each view follows a "MagicDragonInfoView shows:" marker.
            string log = StartFixture.Play("hero", DragonBtn, "wait:6", "MagicDragonView/Content/Right/Root/cultivateBtn", P + "magicValue/Button",
                "MagicDragonInfoView?", "MagicDragonInfoView/mask", P + "magicRecovery/Button", "MagicDragonInfoView?");

            Assert.True(StartFixture.LastExit == 0, log);
            // Level 3 of the Fire Dragon (MagicDragonAllAttributeConfig 303) gives rage 50 and recovery 3; no badges.
            string[] parts = log.Split("MagicDragonInfoView shows:");
            // Rage: 50 from level and star, 0 from badges, and 50 in total.
            Shows(parts[1], "title/value: Rage: where it comes from", "info/item/value: 50", "info/item (2)/value: 0", "info/item (3)/value: 50");
            // Recovery: 3 from the first source and 3 in total.
            Shows(parts[2], "title/value: Rage recovery: where it comes from", "info/item/value: 3", "info/item (3)/value: 3");
        }

        [Fact]
        public void TheDragonsBiographyOpensFromItsInfo()
        {
            const string W = "MagicDragonInfoShowWindow/root/";
            // From the formation window, UIBackLayerB/16 opens the dragon info. The biography
            // button is pressed there.
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/formationBtn", "UIBackLayerB/16",
                "MagicDragonInfoShowWindow?", W + "Army/content/MagicDragonInfoItem/liezhuanBtn", "MagicDragonInfoShowWindow?");

            Assert.True(StartFixture.LastExit == 0, log);
            // The Fire Dragon's history: MagicDragonConfig 7001's language key MagicDragon_History_7001.
            Shows(log, W + "LiZhuanPanel/content/name/text: Fire Dragon",
                W + "LiZhuanPanel/content/describe/ScrollList/Viewport/Content/text: Born in the heart of a volcano, the Fire Dragon slept under the ash");
        }

        [Fact]
        public void ADragonsInfoOpensFromTheFormationsDragonListAndFromItsPlacedDragon()
        {
            const string L = "FormationWindow/FormationView/Bottom/HeroList/MoveNode/";
            // Opens the Ice Dragon first, so it belongs to no formation. It then picks it from the
            // formation's dragon list, closes the info, and opens the placed Fire Dragon's info.
            string log = StartFixture.Play("hero", DragonBtn, "wait:6", "MagicDragonView/Content/Right/HeadList/Content/2",
                "MagicDragonView/Content/Right/Root/OpenCondition/OpenLockBtn", "key:Escape",
                "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/formationBtn", L + "btn/SelectHero", L + "iconRoot/Content/0/Btn",
                "MagicDragonInfoShowWindow?", "MagicDragonInfoShowWindow/root/Army/content/closeBtn", "UIBackLayerB/16", "MagicDragonInfoShowWindow?");

            Assert.True(StartFixture.LastExit == 0, log);
            // The list holds only the dragons of no formation: the Ice Dragon, just opened; the Fire
            // Dragon stands in formation 1. A talent is its star's: both stand at star 1 (the Fire
            // Dragon at level 3 has not reached Burning Scales' star 2).
            string[] parts = log.Split("MagicDragonInfoShowWindow shows:");
            // parts[1] is the listed Ice Dragon with both its skills.
            Shows(parts[1], "content/title/Text: Ice Dragon", "talentName: Warm Scales",
                "SkillShowItem(Clone)/root/name/text: Frost Breath", "SkillShowItem(Clone)/root/name/text: Ice Wall");
            // parts[2] is the placed Fire Dragon at Lv.3 with its rage 50 and skill Fire Rain.
            Shows(parts[2], "content/title/Text: Fire Dragon", "nameBg/lv: Lv.3", "magicValue/value: <color=#66e554ff>50</color>",
                "talentName: Warm Scales", "SkillShowItem(Clone)/root/name/text: Fire Rain");
            // Neither info view may log an exception.
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void OneKeySoldiersFillTheFormationFromTheIdleSoldiersThenNoneAreLeft()
        {
            const string M = "MilitaryQuickQueueWindow/root/MilitaryQuickQueueRightPanel/BarrackPanel/Window#/";
            const string OneKey = "FormationWindow/FormationView/RightBottomRoot/BtnOneKeyAllocate";
            // Trains soldiers through the quick queue, finishing them at once for a confirmed
            // cost, and harvests them. It then presses one-key allocate twice in the formation
            // window, two seconds apart.
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/LeftView/QuikQueuePanel/3", "MilitaryQuickQueueWindow?",
                M + "Before/rightBtn/rightBtn", "MilitaryQuickQueueWindow?", M + "After/Btn_UpgradeImmediate/Btn_UpgradeImmediate", "PopWindow/root/Op/Btn_Sure",
                "MilitaryQuickQueueWindow?", M + "End/Btn_Harvest", "key:Escape",
                "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/formationBtn", OneKey, "wait:2", OneKey);

            Assert.True(StartFixture.LastExit == 0, log);
            // The barracks' 500 recruits go to Zhao Yun (200 to 700), who is still short of his most.
            Shows(log, "Lbl_Content(Clone): 500 soldiers join the drill ground.",
                "Lbl_Content(Clone): The formation's soldiers are filled.",
                "Lbl_Content(Clone): <color=#cd61ffff>Zhao Yun</color>'s soldiers <color=#90d564ff>+500</color>, now 700");
            // OneKey.Substring(16) drops "FormationWindow/", leaving
            // "FormationView/RightBottomRoot/BtnOneKeyAllocate", the form of the logged press
            // line. The last no-idle tip must come after the last press.
            Assert.True(log.LastIndexOf("There are no idle soldiers in the drill ground.") > log.LastIndexOf(OneKey.Substring(16) + " pressed"));
            // The second press finds no idle soldiers and sends nothing.
            Assert.Equal(1, Count(log, "request /game/garray_port/set_soldiers_one_key"));
        }

        /// <summary>
        /// Fails on the first text not found anywhere in log. Order and count are not checked, and
        /// an empty list passes.
        /// </summary>
        private static void Shows(string log, params string[] texts)
        {
            foreach (string text in texts)
            {
                // Assert.Contains on strings is an ordinal substring test, so a text may match
                // part of a longer line.
                Assert.Contains(text, log);
            }
        }

        private static int Count(string log, string text)
        {
            // Splitting on text yields one more piece than there are non-overlapping matches. For
            // "a x a" split on "a" the pieces are "", " x ", "", so the count is 3 − 1 = 2.
            return log.Split(text).Length - 1;
        }

        [Fact]
        public void AScoutedHerosPreviewShowsItsPowerAndSkillsAtAStarItsOwnerReached()
        {
            const string S = "CommonHeroPreView/root/Content/right/SkillRoot/SkillGrid/SkillItem(Clone)";
            // From a scouting mail's report, opens the defending Huang Zhong's preview. It then
            // opens his first skill, closes it with EquipMask, and opens the second skill (#2).
            string log = StartFixture.Play("spymaster", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/ChatView/Button", "MailView/Window#/Scroll/0",
                "BattleReportWindow/Window#/Panel/InvestigationReport/DefenceTeam/FormationGrid/1/MailRoleItem(Clone)/RoleRoot/RoleItemBase", "CommonHeroPreView?",
                S, "CommonHeroPreView?", "CommonHeroPreView/root/EquipMask", S + "#2", "CommonHeroPreView?");

            Assert.True(StartFixture.LastExit == 0, log);
            // get_card_detail's Huang Zhong: 1800 experience (Lv.6), stage 2, star 0 (RoleConfig's
            // originalStar 1), no cell lit: RiseStarConfig 4210; skills 203 and 204 at level 1.
            string[] parts = log.Split("CommonHeroPreView shows:");
            Shows(parts[1], "Txt_Title: <color=#ffffffff>Huang Zhong+1</color>", "Info/lv: Lv.6", "power/Lbl_Value: 865",
                "SkillItem(Clone)/root/lvBG/lv: Lv.1");
            Shows(parts[2], "SkillDes/Name: Piercing Arrow", "SkillDes/Lv: Lv.1");
            Shows(parts[3], "SkillDes/Name: Eagle Eye", "SkillDes/Lv: Lv.1");
            // The log must not name that table at all for this preview.
            Assert.DoesNotContain("RiseStarConfig", log);
            // The run must log no exception.
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void TheQualityTabsInfoListsTheStagesAttributesAndTheNextStages()
        {
            const string W = "HeroWindow/UpStageAttributeWidgets/back/";
            // Opens Huang Zhong's quality tab and its info button, which lists the current stage
            // and the next stage.
            string log = Play("HeroView/ListPanelForHero/ScrollList/Panel/0/Btn", Info + "RightPageTagPref/3/UnSelect", Info + "HeroWindow_RiseStage/buttom/InfoBtn",
                "HeroWindow?", "key:Escape");

            // Huang Zhong's stage 2 (RiseStageConfig 422: attack 40, health 400) and stage 3 (423: 60, 600).
            Shows(log, W + "Content/Head1/RoleItem/name: Huang Zhong", W + "Grid/Item(Clone)/Text: 40.00", W + "Grid/Item(Clone)/Text: 400.00",
                W + "Grid1/Text1(Clone): 60.00", W + "Grid1/Text1(Clone): 600.00");
        }

        [Fact]
        public void ASummonedHeroLightsItsFirstStarCellAndTheQualityCellsItAskedFor()
        {
            const string MaChao = "HeroView/ListPanelForHero/ScrollList/Panel/2/Btn";
            // Summons Ma Chao, then opens him and lights a star cell with his pieces. It then uses
            // one-key on the quality tab and opens cell 1's window to read it.
            string log = Play(MaChao, MaChao, Info + "RightPageTagPref/2/UnSelect", Info + "HeroWindow_RiseStar/OpenCondition/ActionBtn", "HeroWindow?",
                Info + "RightPageTagPref/3/UnSelect", Info + "HeroWindow_RiseStage/buttom/OneKeyRiseStageCellBtn",
                Info + "HeroWindow_RiseStage/StageCellRoot/Grid/Child1/StageCellPrefab(Clone)", "ActiveStageCellWindow?", "ActiveStageCellWindow/Window#/closeBtn", "key:Escape");

            // Ma Chao's 5 pieces light his first cell (RiseStarConfig 3111: attack +5), not the second.
            Shows(log, "Lbl_AttrNum: <color=#00ff00>+5</color>", "Stars_1/0/0/Text: Attack<color=#00ff00> +5</color>", "Stars_1/1/0/Text: Defence +3",
                "OpenCondition/number: <color=#ff0000ff>0</color>/5");
            // The 20 manuals light his cells 263 (Sharpen) and 264 (Drill): the Drill is lit.
            Shows(log, "TitleInfo/nameBg/name: Drill", "Op/Btn_Sure/Text: Lit");
        }

        [Fact]
        public void AStarRaisedKeepsWhatTheStarsBelowGaveSoTheHerosPowerRises()
        {
            // Lights every star-1 cell in one key and reads the main tab, then raises the star and
            // reads it again.
            string log = Play(ZhaoYun, Info + "RightPageTagPref/2/UnSelect", Info + "HeroWindow_RiseStar/OpenCondition/OneKeyActionBtn",
                Info + "RightPageTagPref/0/UnSelect", "HeroWindow?", Info + "RightPageTagPref/2/UnSelect", Info + "HeroWindow_RiseStar/UpStar/UpStarBtn",
                "HeroUpStarSuccessWindow/", Info + "RightPageTagPref/0/UnSelect", "HeroWindow?", "key:Escape");

            // Star 1 with its ten cells lit (RiseStarConfig 21110: attack 20, defence 9, health 150), then star 2 with
            // none (2120: what star 1 gave); star 2's growth adds 2 attack and 20 health at level 3.
            string[] parts = log.Split("request /game/card_port/up_star");
            // Before: power 700 and attack 240.
            Shows(parts[0], "Fight/FightText: 700", "Grid_Attr/AttItem(Clone)/Value: 240\n");
            // After: power 704 and attack 242, the 2 attack from star 2's growth at level 3.
            Shows(parts[1], "Fight/FightText: 704", "Grid_Attr/AttItem(Clone)/Value: 242\n");
        }

        [Fact]
        public void TheDragonsLevelAndStarReachTheHeroesTheMainPageAndTheDragonWindow()
        {
            const string B = DragonTabs + "Content/MagicDragonUp";
            // Feeds the dragon five times and reads the main page. It then raises its star and
            // reads the main page again, and finally opens Zhao Yun.
            string log = StartFixture.Play("hero", DragonBtn, "wait:6", "MagicDragonView/Content/Right/Root/cultivateBtn",
                B + "LevelContent/rightInfoPanel/BtnPanl/Btn_FiveTimes", "wait:2", "TS_MainPage?", DragonTabs + "TabBtnPanel/1/UnSelect",
                B + "StarContent/rightInfoPanel/BtnPanl/Btn_UpStar", "key:Escape", "MagicDragonView?", "key:Escape", "wait:2", "TS_MainPage?", HeroBtn, ZhaoYun, "HeroWindow?", "key:Escape");

            Assert.True(StartFixture.LastExit == 0, log);
            // The main page's power (2239 at login) with level 4 (MagicDragonAllAttributeConfig 304), then star 2 (402).
            string[] parts = log.Split("TS_MainPage shows:");
            // 2239 at login rises to 2380 with the dragon's level 4.
            Shows(parts[1], "RoleView/Text: 2380\n");
            // The star rise lifts it further to 2562.
            Shows(parts[2], "RoleView/Text: 2562\n");
            // Back in the dragon window: level 4's attack 40, defence 20, health 400 and star 2's 40, 20, 400; Zhao Yun 672 at login.
            const string T = "MagicDragonView/Title/Attribute/Grid/attribute(Clone)/num: ";
            // Split index 1 is the dragon window after returning. Attributes double: 40 + 40 = 80,
            // 20 + 20 = 40, 400 + 400 = 800. Zhao Yun's power rises from 672 at login to 733.
            Shows(log.Split("MagicDragonView shows:")[1], "ShowItem/Lv: Lv.4", "powerPanel/fight: 650", T + "80\n", T + "40\n", T + "800\n",
                "Fight/FightText: 733");
        }

        [Fact]
        public void AHeroSummonedInPlayCountsItsStageStarAndTheDragons()
        {
            const string Ma = "HeroView/ListPanelForHero/ScrollList/Panel/2/Btn";
            // Summons Ma Chao from tile 2, opens the same tile and reads his hero window.
            string log = Play(Ma, "GetAwardWindow?", Ma, "HeroWindow?", "key:Escape");

            // Ma Chao at level 1: RoleConfig 203's attack 130, health 2800, defence 18, stage 1's 20 and 200 (RiseStageConfig
            // 311), star 1 with no cell lit (3110) nothing, the Fire Dragon's 50, 500, 25; not the table's base (319).
            Shows(log.Split("HeroWindow shows:")[1], "name: <color=#ffffffff>Ma Chao</color>", "Lbl_Level: Lv.1",
                "AttItem(Clone)/Value: 200\n", "AttItem(Clone)/Value: 3.50k\n", "AttItem(Clone)/Value: 43\n", "Fight/FightText: 612");
        }

        [Fact]
        public void AScoutedHerosPreviewShowsItsLearnedSkillsUnlocked()
        {
            // Stops at the scouted Huang Zhong's preview, so the scene still holds it for the
            // checks below.
            string log = StartFixture.Play("spymaster", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/ChatView/Button", "MailView/Window#/Scroll/0",
                "BattleReportWindow/Window#/Panel/InvestigationReport/DefenceTeam/FormationGrid/1/MailRoleItem(Clone)/RoleRoot/RoleItemBase", "CommonHeroPreView?");

            Assert.True(StartFixture.LastExit == 0, log);
            // Huang Zhong's skills 203 and 204 are at level 1: learned, so neither shows its lock.
            UnityEngine.Transform grid = UnityEngine.GameObject.Find("CommonHeroPreView").transform.Find("root/Content/right/SkillRoot/SkillGrid");
            // One grid child for each of the two skills, 203 and 204.
            Assert.Equal(2, grid.childCount);
            for (int i = 0; i < grid.childCount; i++)
            {
                // Each skill's lock child must be inactive.
                Assert.False(grid.GetChild(i).Find("root/Lock").gameObject.activeSelf);
            }
        }

        [Fact]
        public void ADragonReadFromTheServerCountsItsBadgesPower()
        {
            // Logs in and waits for the main page, so the game's tables are loaded for the
            // constructor below.
            string log = StartFixture.Play("hero", "TS_MainPage?");
            Assert.True(StartFixture.LastExit == 0, log);

            // get_user's Fire Dragon (power 450) wearing the Badge of Claws (MagicDragonCrestConfig 201, fight 20).
            ErlType[] none = new ErlType[0];
            // The badge value as the test builds it: an Erl array holding 201 and a list holding
            // 201.
            var badge = new ErlArray(new ErlType[] { new ErlInt(201), new ErlList(new ErlType[] { new ErlInt(201) }) });
            // The same dragon as get_user's: 7001, 300 experience, star 1, then a one-element
            // array, the badge array and two empty arrays, ending in 1.
            var dragon = new GameLib.MagicDragonData(new ErlArray(new ErlType[] { new ErlInt(7001), new ErlInt(300), new ErlInt(1),
                new ErlArray(new ErlType[] { new ErlInt(0) }), new ErlArray(new ErlType[] { badge }), new ErlArray(none), new ErlArray(none), new ErlInt(1) }));
            // 450 from level and star plus the badge's 20 gives 470.
            Assert.Equal(470, dragon.Fight);
        }
    }
}
