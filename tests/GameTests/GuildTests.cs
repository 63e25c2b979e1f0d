/*
 * Drives the guild screens end to end through StartFixture.Play, which takes a role name followed
 * by steps and returns one text log; each test then checks that log, StartFixture.LastExit and, in
 * several tests, the state left in singletons such as SociatySystemModel.Inst or
 * MapTownModel.Instance. Steps are UI paths to press, "path=text" entries that fill an input,
 * names ending in "?" placed where the test later reads that window's "shows:" section, "wait:N"
 * steps and "Background/@x,y" taps. Assertions look for tip lines built from the Tip prefix,
 * "request /game/..." and "push ..." lines and rendered widget text. Many checks cut the log at a
 * marker with IndexOf or LastIndexOf so that they see only what came after a given request or the
 * last shown state. The singleton reads and the Console.Error swap in the last test rely on xUnit
 * running the "Start" collection's tests one at a time, so each model check sees what the
 * preceding Play left.
 */
using System.Linq;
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
        /// <summary>
        /// Path of the guild button on the main page, pressed first by most tests; for a role in no
        /// guild it opens JoinSociatyWindow, and for a member it opens SociatySystemView, which is
        /// how the leave test sees the quit take effect.
        /// </summary>
        private const string GuildBtn = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/guildBtn";
        /// <summary>
        /// Prefix of the log line a floating tip writes for its content label, so Tip plus a
        /// message matches only that message shown as a tip; DoesNotContain(Tip) in the keep test
        /// checks that no tip appeared at all.
        /// </summary>
        private const string Tip = "tip: FloatTipWindow/Content/Item(Clone)/Item/Grid/Lbl_Content(Clone): ";

        /// <summary>
        /// The role "loner" is refused when applying to row 1 (below level 10), gets a tip for
        /// searching with an empty box, then finds Silver Hawks by the partial name "Hawks". On the
        /// invitations panel it declines row 1 and accepts row 0, which puts it into Iron Wolves,
        /// so the last step reads the member view with its name and 4/30 members.
        /// </summary>
        [Fact]
        public void WithoutAGuildThePlayerSearchesAnswersInvitationsAndJoins()
        {
            string log = StartFixture.Play("loner", GuildBtn, "JoinSociatyWindow/Panel0/ScrollList/1/BtnApply",
                "JoinSociatyWindow/Panel0/search/Btn", "JoinSociatyWindow/Panel0/search/InputField=Hawks", "JoinSociatyWindow/Panel0/search/Btn", "JoinSociatyWindow?",
                "JoinSociatyWindow/Panel0/Grid/CheckInvatationBtn", "JoinSociatyWindow/Panel1/ScrollList/1/BtnRefuse", "JoinSociatyWindow/Panel1/ScrollList/0/BtnAgree", "SociatySystemView?");

            // LastExit is checked before any text so that a failed run reports as a bad exit
            // rather than as a missing line.
            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(Tip + "Only lords of level 10 or higher may join.", log);
            Assert.Contains(Tip + "Please enter a name.", log);
            // The search result's row 0 shows the guild as "[tag]name"; the partial word "Hawks"
            // is enough to match "Silver Hawks".
            Assert.Contains("JoinSociatyWindow/Panel0/ScrollList/0/name: [SHK]Silver Hawks", log);
            Assert.Contains(Tip + "Invitation declined.", log);
            Assert.Contains("SociatySystemView/root/Panel0/infoRoot/SociatyNameBg/SociatyName: [IWF]Iron Wolves", log);
            Assert.Contains("SociatySystemView/root/Panel0/infoRoot/SociatyMemberCount/Text: 4/30", log);
        }

        /// <summary>
        /// Three tries at founding: the tag "IW" has two letters and is refused by a tip; "IWX"
        /// passes that check but the server answers name_used for "IronWolves"; "SteelBears" with
        /// "SBR" succeeds. The founder then leads the new guild, which the member view shows.
        /// </summary>
        [Fact]
        public void AGuildIsFoundedOnlyWithAThreeLetterTagAndAFreeName()
        {
            string log = StartFixture.Play("founder", GuildBtn, "JoinSociatyWindow/Panel0/Grid/CreateBtn",
                "JoinSociatyWindow/Panel2/inputName/InputField=IronWolves", "JoinSociatyWindow/Panel2/inputSXName/InputField=IW", "JoinSociatyWindow/Panel2/built/Btn",
                "JoinSociatyWindow/Panel2/inputSXName/InputField=IWX", "JoinSociatyWindow/Panel2/built/Btn",
                "JoinSociatyWindow/Panel2/inputName/InputField=SteelBears", "JoinSociatyWindow/Panel2/inputSXName/InputField=SBR", "JoinSociatyWindow/Panel2/built/Btn", "SociatySystemView?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(Tip + "The tag needs 3 letters.", log);
            // This line comes from the server's error reply, not from a tip, so it proves the
            // request with "IWX" was sent and turned down.
            Assert.Contains("error reply: name_used", log);
            Assert.Contains(Tip + "Your guild is founded!", log);
            Assert.Contains("SociatySystemView/root/Panel0/infoRoot/SociatyNameBg/SociatyName: [SBR]SteelBears", log);
            // For the founder of the new guild the exit button is labelled Disband rather than a
            // plain leave.
            Assert.Contains("SociatySystemView/root/Panel0/BtnRoot/BtnExit/Text: Disband", log);
        }

        /// <summary>
        /// As leader of Iron Wolves, "hero" opens the guild page, its help and its log, then the
        /// ranking, where a search for "Crows" matches no guild and the list keeps its rows.
        /// </summary>
        [Fact]
        public void TheGuildPageShowsItsInfoHelpLogAndTheGuildRanking()
        {
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView?", "SociatySystemView/root/Panel0/infoRoot/infoBtn", "SociatyInfoHelpWindow?",
                "SociatySystemView/root/Panel0/Btns/BtnLog", "SociatyLogWindow?", "SociatySystemView/root/Panel0/Btns/BtnRank",
                "SociatyRankWindow/root/Panel/search/InputField=Crows", "SociatyRankWindow/root/Panel/search/Btn", "SociatyRankWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // The info panel shows level 3, 50 of 300 experience and the stage name Fort, all from
            // the guild data "hero" logs in with.
            Assert.Contains("infoRoot/SociatyLevel/Text: Lv.3", log);
            Assert.Contains("infoRoot/Sld_Exp/Exp: 50/300", log);
            Assert.Contains("infoRoot/SociatyLevel/SociatyAdvanceText: Fort", log);
            Assert.Contains("SociatyInfoHelpWindow/Window#/Panel/TextPrefab: Members donate resources", log);
            // Row 2 of the guild log holds the post change; rows are checked by index, so a change
            // in log order moves this text to another row.
            Assert.Contains("SociatyLogWindow/Window#/Panel/ScrollList/2/name: Brenna is now Marshal.", log);
            // The failed ranking search gives a tip; the following assertions show that rows 0 and
            // 2 of the ranking list are still there.
            Assert.Contains(Tip + "No guild has that name.", log);
            Assert.Contains("SociatyRankWindow/root/Panel/ScrollList/0/name: Grey Owls", log);
            // The Power cell carries a colour tag, and the assertion includes its exact hex value
            // as well as the number 52000.
            Assert.Contains("SociatyRankWindow/root/Panel/ScrollList/2/Power: <color=#73fb3eff>52000</color>", log);
        }

        /// <summary>
        /// GameUtils.RankTypeSConvertToServerType maps the guild ranking's sort keys to server rank
        /// types: LV to 4, Power to 5, and TotalFightCapacity to a value RankModel accepts as a
        /// guild type.
        /// </summary>
        [Fact]
        public void TheGuildRankingsAreAskedForByTheServersGuildRankTypes()
        {
            Assert.Equal(4, GameUtils.RankTypeSConvertToServerType(RankType.ArmyGroup, RankArmyGroupReferType.LV));
            Assert.Equal(5, GameUtils.RankTypeSConvertToServerType(RankType.ArmyGroup, RankArmyGroupReferType.Power));
            // The third key is checked only through IsSociatyType, so any number that RankModel
            // counts as a guild type passes.
            Assert.True(RankModel.Inst.IsSociatyType(GameUtils.RankTypeSConvertToServerType(RankType.ArmyGroup, RankArmyGroupReferType.TotalFightCapacity)));
        }
        /// <summary>
        /// In the members tab the leader gives a post (BtnRoot/1) and confirms, tries to leave and
        /// is refused, kicks the member (BtnRoot/2), hands over the lead (BtnRoot/0), and then
        /// quits with the guild button opening the join window.
        /// </summary>
        [Fact]
        public void TheLeaderSetsAPostKicksAMemberHandsOverTheLeadAndLeaves()
        {
            // One item path without an index, used for each action on the member row; byLevel is
            // pressed before every use.
            string member = "SociatySystemView/root/Panel1(Clone)/ScrollList/Panel/SociatyMemberItem(Clone)";
            string byLevel = "SociatySystemView/root/Panel1/root/level";
            // Each of the three member actions starts with byLevel, BtnSetPosition and a BtnRoot
            // choice; kick and hand-over are confirmed in PopWindow, the post change in the
            // SociatyPosition list.
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/RightPageTagPref/1/UnSelect", "SociatySystemView?",
                byLevel, member + "/BtnSetPosition", member + "/BtnRoot/1", "SociatySystemView/SociatyPosition/Window/scrollView/Panel/Item(Clone)/sure",
                "SociatySystemView/root/Panel1/BtnRoot/BtnExit",
                byLevel, member + "/BtnSetPosition", member + "/BtnRoot/2", "PopWindow/root/Op/Btn_Sure",
                byLevel, member + "/BtnSetPosition", member + "/BtnRoot/0", "PopWindow/root/Op/Btn_Sure", "SociatySystemView?",
                "SociatySystemView/root/Panel1/BtnRoot/BtnExit", "PopWindow/root/Op/Btn_Sure", GuildBtn, "JoinSociatyWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(member + "/name: Tamsin", log);
            Assert.Contains("request /game/corps/set_position", log);
            // The first exit press happens while the guild still has members, so it gives this tip
            // and sends no quit request.
            Assert.Contains(Tip + "The leader cannot leave while the guild has other members.", log);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Remove this member from the guild?", log);
            Assert.Contains("request /game/corps/kickout", log);
            Assert.Contains("request /game/corps/trans_position", log);
            // Log from the hand-over request onward, which comes after the kick; the kicked
            // member's name must not be in any list shown there, while the earlier assertion finds
            // it before.
            string afterKick = log.Substring(log.IndexOf("request /game/corps/trans_position"));
            Assert.DoesNotContain("name: Tamsin", afterKick);
            Assert.Contains("request /game/corps/quit", log);
            // After the quit the guild button opens the join window, whose first recommended row
            // is Iron Wolves.
            Assert.Contains("JoinSociatyWindow/Panel0/ScrollList/0/name: [IWF]Iron Wolves", log);
        }

        /// <summary>
        /// The leader opens the requests list and accepts Wulfric (row 0), raises the joining level
        /// with two presses on root1_0's right button and closes the window, which sends
        /// set_condition. In the invitations list, row 1 (Oswin) is already in a guild and row 0
        /// (Godric) gets the invite.
        /// </summary>
        [Fact]
        public void TheLeaderAcceptsARequestToJoinSetsTheJoiningLevelAndInvitesNoMember()
        {
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/RightPageTagPref/1/UnSelect", "SociatySystemView/root/Panel1/BtnRoot/apply", "SociatySystemView?",
                "SociatySystemView/root/Panel1/PanelRoot/apply/root/ScrollList/0/BtnAgree", "SociatySystemView/root/Panel1/BtnRoot/RecruitingSet",
                "SociatyRecruitWindow/Window#/Panel/DownRoot/root1_0/rightBtn", "SociatyRecruitWindow/Window#/Panel/DownRoot/root1_0/rightBtn", "SociatyRecruitWindow?",
                "SociatyRecruitWindow/Window#/Background/closeBtn",
                "SociatySystemView/root/Panel1/BtnRoot/invitation", "SociatySystemView/root/Panel1/PanelRoot/invitation/root/ScrollList/1/BtnInvite", "SociatySystemView?",
                "SociatySystemView/root/Panel1/PanelRoot/invitation/root/ScrollList/0/BtnInvite");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("apply/root/ScrollList/0/name: Wulfric", log);
            Assert.Contains("apply/root/ScrollList/1/name: Elswyth", log);
            Assert.Contains("request /game/corps/check_request", log);
            // After two presses of rightBtn the value shown on root1_0 is 7.
            Assert.Contains("SociatyRecruitWindow/Window#/Panel/DownRoot/root1_0/TextBg: 7", log);
            Assert.Contains("request /game/corps/set_condition", log);
            // Closing the recruit window is what sends set_condition; the log shows both the
            // request and the window closing.
            Assert.Contains("window closed: SociatyRecruitWindow", log);
            Assert.Contains(Tip + "Oswin is in the guild already.", log);
            Assert.Contains("invitation/root/ScrollList/0/name: Godric", log);
            // Only the last member-view section is searched: after the refused invite it lists no
            // Oswin at row 1, and the invite request sent for Godric is found in that same
            // section.
            Assert.DoesNotContain("invitation/root/ScrollList/1/name: Oswin", log.Substring(log.LastIndexOf("SociatySystemView shows:")));
            // Godric, in no guild, is invited.
            Assert.Contains("request /game/corps/invite", log.Substring(log.LastIndexOf("SociatySystemView shows:")));
        }
        /// <summary>
        /// In the edit window the leader enters the current tag "IWF" and is refused by a tip, then
        /// renames the guild to WolfPack, picks country row 2 and flag logo row 3, closes the
        /// window and posts a notice on the info panel.
        /// </summary>
        [Fact]
        public void TheLeaderRenamesTheGuildChangesItsCountryAndBannerAndPostsANotice()
        {
            string edit = "SociatyEditWindow/root/";
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/Panel0/infoRoot/Btn_Edit",
                edit + "EditPanel/editNameSX/Btn", edit + "ChangeName/InputField=IWF", edit + "ChangeName/changeBtn/Btn",
                edit + "EditPanel/editName/Btn", edit + "ChangeName/InputField=WolfPack", edit + "ChangeName/changeBtn/Btn",
                edit + "EditPanel/editCountry/Btn", "SociatyEditCountryWindow/EditCountryPanel/ListPanel/ScrollList/2/icon", "SociatyEditCountryWindow/EditCountryPanel/SureBtn",
                edit + "EditPanel/editIcon/Btn", "SociatyEditFlagWindow/Window#/EditIconPanel/EditPanel/EditLogo/ScrollList/3/bg", "SociatyEditFlagWindow/Window#/EditIconPanel/BtnOk",
                "SociatyEditWindow?", edit + "Background/closeBtn/close",
                "SociatySystemView/root/Panel0/BtnWriteNotice", "SociatySystemView/root/Panel0/InputBG/InputField=March at dawn.", "SociatySystemView/root/Panel0/BtnSendNotice", "SociatySystemView?");

            Assert.Equal(0, StartFixture.LastExit);
            // Entering the tag the guild already has gives this tip; the only change_name request
            // asserted is for the name.
            Assert.Contains(Tip + "That is the name the guild has.", log);
            Assert.Contains("request /game/corps/change_name", log);
            // After the rename the name field's placeholder shows the new name, so the edit
            // window's shown state follows the server's answer.
            Assert.Contains("SociatyEditWindow/root/EditPanel/editName/InputField/Placeholder: WolfPack", log);
            Assert.Contains("request /game/corps/change_country", log);
            Assert.Contains("request /game/corps/change_banner", log);
            // The header combines the unchanged tag with the new name as "[IWF]WolfPack".
            Assert.Contains("infoRoot/SociatyNameBg/SociatyName: [IWF]WolfPack", log);
            Assert.Contains(Tip + "The notice is posted.", log);
            // The notice input keeps the posted text, so the shown state after sending still holds
            // "March at dawn.".
            Assert.Contains("SociatySystemView/root/Panel0/InputBG/InputField: March at dawn.", log);
        }
        /// <summary>
        /// Pressing Sure in the country window with no row picked still sends change_country, and
        /// the model's country stays at the value the guild had.
        /// </summary>
        [Fact]
        public void TheCountryConfirmedWithoutAChoiceStaysTheGuildsCountry()
        {
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/Panel0/infoRoot/Btn_Edit",
                "SociatyEditWindow/root/EditPanel/editCountry/Btn", "SociatyEditCountryWindow/EditCountryPanel/SureBtn", "SociatyEditWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("request /game/corps/change_country", log);
            // get_base gives the guild country 1; no row was picked, so it is kept.
            Assert.Equal(1, SociatySystemModel.Inst.MySociatyData.Country);
        }
        /// <summary>
        /// From the map, the mini map's colour button opens the colour window; OK before any choice
        /// gives a tip, and OK after choosing row 1 sends the change and closes the window.
        /// </summary>
        [Fact]
        public void TheLeaderChangesTheGuildsMapColourOnlyWithAColourChosen()
        {
            string colours = "ModifSociatyColorWindow/root/Bottom/";
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/mapViewBtn", "MapViewPage/MainView_HideNode/UpMoveNode/RightTopView/miniMapBtn",
                "DetailMiniMapWindow/modifColor/Btn", colours + "okBtn", colours + "Scroll/1/btn", colours + "okBtn");

            Assert.Equal(0, StartFixture.LastExit);
            // The first okBtn press has no colour chosen, so it gives this tip and the window
            // stays open for the choice.
            Assert.Contains(Tip + "Choose a colour first.", log);
            Assert.Contains("request /game/corps/change_map_color", log);
            Assert.Contains("window closed: ModifSociatyColorWindow", log);
            // The guild's colour 3 of the login; the second of the three free colours is 4.
            Assert.Equal(4, SociatySystemModel.Inst.MySociatyData.m_InfluenceColorId);
        }
        /// <summary>
        /// The leader helps row 0 of the help list, then everyone, closes both windows and presses
        /// the main page's help button, which finds no request left.
        /// </summary>
        [Fact]
        public void AMemberHelpsOneRequestThenAllAndTheMainPageHelpButtonFindsNoneLeft()
        {
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/Panel0/Btns/BtnSociatySupport", "SociatySupportWindow?",
                "SociatySupportWindow/root/AskInfoPanel2/ScrollRect/0/SpeedBtn", "SociatySupportWindow/root/AllSpeedBtn", "SociatySupportWindow/root/Background/closeBtn/close",
                "SociatySystemView/root/Background/closeBtn/close", "TS_MainPage/MainView_HideNode/TS_MainButtomView/SociatyHelp/SociatySupportHintBtn");

            Assert.Equal(0, StartFixture.LastExit);
            // Row 0's text joins the member's name, the building and its level with no separators,
            // as the label renders it.
            Assert.Contains("AskInfoPanel2/ScrollRect/0/Text: BrennaLord's MansionLv.8", log);
            Assert.Contains("AskInfoPanel2/ScrollRect/1/Sld_Progress/SpeedProgress: 1/10", log);
            Assert.Contains("AskInfoPanel1/ScrollRect/0/Sld_Progress/SpeedProgress: 2/10", log);
            Assert.Contains(Tip + "You helped.", log);
            Assert.Contains(Tip + "You helped every member who asked.", log);
            // Splitting on the request text gives one more piece than there are matches, so Length
            // - 1 counts requests; 2 means one for the single help and one for helping all.
            Assert.Equal(2, log.Split("request /game/corps/help_other").Length - 1);
            // The log is cut just before the last float-tip close and trimmed, so the last thing
            // in it must be the tip from the main page's help button.
            Assert.EndsWith(Tip + "No member needs help now.", log.Substring(0, log.LastIndexOf("Start: window closed: FloatTipWindow")).Trim());
        }
        /// <summary>
        /// From the quick queue, the upgrade of the building in row 3 asks the guild for help; the
        /// button then turns to items, and the guild's help list shows the new request at progress
        /// 1/10.
        /// </summary>
        [Fact]
        public void AnUpgradeAsksTheGuildForHelpOnceAndTheRequestIsListed()
        {
            string buttons = "CityQuickQueueWindow/CityQuickQueueBtnS/btns_grid/";
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/LeftView/QuikQueuePanel/1",
                "CityQuickQueueWindow?", "CityQuickQueueWindow?", "CityQuickQueueWindow?", "CityQuickQueueWindow?", "CityQuickQueueWindow?",
                "CityQuickQueueWindow/CityQuickQueueLeftPanel/3", buttons + "UpgradeBtn/UpgradeBtn", "CityQuickQueueWindow?", buttons + "SociatyHelpOrItemSpeedBtn", "CityQuickQueueWindow?",
                "CityQuickQueueWindow/closeBtn/close", GuildBtn, "SociatySystemView/root/Panel0/Btns/BtnSociatySupport", "SociatySupportWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // Before asking, the help-or-items button reads "Ask for help".
            Assert.Contains(buttons + "SociatyHelpOrItemSpeedBtn/Writing: Ask for help", log);
            Assert.Contains("request /game/corps/request_help", log);
            Assert.Contains(Tip + "The guild is asked for help.", log);
            // Asked once, the button offers the speed-up items instead.
            Assert.Contains(buttons + "SociatyHelpOrItemSpeedBtn/Writing: Use items", log);
            // The new request appears as row 1 of AskInfoPanel1 with the building and level in
            // brackets.
            Assert.Contains("SociatySupportWindow/root/AskInfoPanel1/ScrollRect/1/Desc: Academy(Lv.3)", log);
            Assert.Contains("SociatySupportWindow/root/AskInfoPanel1/ScrollRect/1/Sld_Progress/SpeedProgress: 1/10", log);
        }
        /// <summary>
        /// The member donates from two panels, closes, takes the rank award, and in the science tab
        /// raises row 0 and then row 1, the second being refused for lack of science points.
        /// </summary>
        [Fact]
        public void AMemberDonatesUntilNoneAreLeftTakesTheRankAwardAndTheLeaderRaisesAScience()
        {
            string donate = "SociatyContributeWindow/Window#/Panel/";
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/Panel0/Btns/BtnContribution",
                donate + "InfoPanel1/BtnOnce", donate + "InfoPanel2/BtnOnce", donate + "InfoPanel2/BtnOnce", "SociatyContributeWindow?", "SociatyContributeWindow/Window#/Background/closeBtn/close",
                "SociatySystemView/root/Panel0/Btns/BtnGetAward", "SociatyContributeAwardWindow?", "SociatyContributeAwardWindow/Window/BtnGetAward", "SociatyContributeAwardWindow/Window/closeBtn",
                "SociatySystemView/root/RightPageTagPref/3/UnSelect", "SociatySystemView/root/Panel3/ScrollList/0/btn", "SociatySystemView/root/Panel3/ScrollList/1/btn", "SociatySystemView?");

            Assert.Equal(0, StartFixture.LastExit);
            // Split gives count plus one, so exactly one donate request was sent for the three
            // BtnOnce presses; the other presses end in tips.
            Assert.Equal(1, log.Split("request /game/corps/donate").Length - 1);
            Assert.Contains(Tip + "Thank you for your donation!", log);
            Assert.Contains(Tip + "Wood donations: none left today.", log);
            // The remaining count 0 is red, showing no donations of that kind are left out of 5.
            Assert.Contains(donate + "numText: <color=#ff3c3cff>0</color>/5", log);
            Assert.Contains("UpRoot/Title/contributionLv: Champion", log);
            // The contribution bar reads 200 of 1000 with the rank title Champion.
            Assert.Contains("UpRoot/Sld_Exp/LimitText: 200/1000", log);
            Assert.Contains("request /game/corps/position_award", log);
            Assert.Contains("request /game/corps/up_grade_corps_science", log);
            // In the C# string "\\n" is a backslash followed by n, so the log must hold those two
            // characters between name and level, not a line break.
            Assert.Contains("Panel3/ScrollList/0/name: Stout Walls\\nLv.3", log);
            Assert.Contains("Panel3/root/icon/techNumber: 50", log);
            // The second science raise gives this tip; the tech number shown is 50.
            Assert.Contains(Tip + "The guild lacks science points.", log);
        }
        /// <summary>
        /// The leader buys row 0 (Wood Crate) and confirms, which shows the award; buying row 1
        /// (Iron Lockbox) is refused; the second tab lists the town goods.
        /// </summary>
        [Fact]
        public void TheGuildShopSellsACrateOnceADayForGuildCoinsAndListsTheTownGoods()
        {
            string shop = "SociatyShopWindow/Window/";
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/Panel0/Btns/BtnShop", shop + "scrollView/0/Btn", "PopIconWindow/Confirm/Op/Btn_Sure", "GetAwardWindow?",
                shop + "scrollView/1/Btn", "PopIconWindow/Confirm/Op/Btn_Sure", "SociatyShopWindow?", shop + "PageTagPref/1/UnSelect", "SociatyShopWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("GetAwardWindow/Content/CommonItem/nameBG/Text: Wood Crate", log);
            // 100 of the 300 guild coins paid: the Iron Lockbox's 500 are too many.
            Assert.Contains(Tip + "Guild coin is not enough.", log);
            // The crate's daily limit is used up after one buy, so its row reads 0 of 1 left.
            Assert.Contains(shop + "scrollView/0/State: Left today: 0/1", log);
            // Worked number: the 300 guild coins minus the crate's 100 leave 200, the figure shown
            // after the buy.
            Assert.Contains("SociatyShopWindow/ShowResItem/text_num: 200", log);
            Assert.Contains(shop + "Background/Txt_Title: Town goods", log);
            // The town goods tab names where each good comes from in its infoText.
            Assert.Contains(shop + "scrollView/0/infoText: From Stonebridge", log);
        }
        /// <summary>
        /// In the groups tab the leader tries to create "Rearguard" without a leader and is stopped
        /// by a pop-up, then picks the member in row 1 and creates the group, renames group 0 to
        /// Spearhead, and dismisses group 1 from its member widget.
        /// </summary>
        [Fact]
        public void TheLeaderFormsAGroupOnlyWithALeaderRenamesItAndDismissesAnother()
        {
            string groups = "SociatySystemView/root/Panel4/ScrollList/";
            string create = "SociatyTeamCreatWindow/Window/";
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/RightPageTagPref/4/UnSelect", "SociatySystemView?",
                groups + "1/CreatBtn", create + "teamName/InputArea=Rearguard", create + "Creat", "PopWindow/root/Op/Btn_Sure",
                create + "teamerName/SetBtn", "SociatyTeamCreatWindow/SociatySetTeamerWidget/Window/ScrollList/1/SetBtn", create + "Creat", "SociatySystemView?",
                groups + "0/Info/name/BtnWriteName", create + "teamName/InputArea=Spearhead", create + "sure",
                groups + "1/Info/memberCount/SetBtn", "SociatySystemView/SociatyTeamMemberInfoWidget/Window/Grid/sure", "PopWindow/root/Op/Btn_Sure", "SociatySystemView?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(groups + "0/Info/name/Name: Vanguard", log);
            // Group count goes from 1 of 2 before creation to 2 of 2 after it.
            Assert.Contains("SociatySystemView/root/Panel4/teamNumber/value: 1/2", log);
            // Creating with no leader chosen shows this pop-up; the create request is sent only on
            // the second Creat press.
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Choose a leader for the group.", log);
            Assert.Contains("request /game/corps/create_group", log);
            Assert.Contains(groups + "0/Info/TeamerName: Tamsin", log);
            Assert.Contains("SociatySystemView/root/Panel4/teamNumber/value: 2/2", log);
            Assert.Contains("request /game/corps/change_group_name", log);
            Assert.Contains("request /game/corps/dismiss_group", log);
            // Log from the last member-view section, after the dismiss: group 0 carries the new
            // name and the old name Vanguard is nowhere in it.
            string end = log.Substring(log.LastIndexOf("SociatySystemView shows:"));
            Assert.Contains(groups + "0/Info/name/Name: Spearhead", end);
            Assert.DoesNotContain("Vanguard", end);
        }
        /// <summary>
        /// From the management button the leader searches "Hawks", asks for an alliance with row 0
        /// (row 1 already asked), accepts Grey Owls from the requests tab, and later ends that
        /// alliance.
        /// </summary>
        [Fact]
        public void TheLeaderAsksAGuildForAnAllianceAcceptsAnotherAndEndsIt()
        {
            string ally = "SociatyAlly/window/";
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/Panel0/BtnManagement", "SociatyAlly?",
                ally + "TopPageTagPref/2/UnSelect", ally + "Panel/Panel2/search/InputField=Hawks", ally + "Panel/Panel2/search/Btn", "SociatyAlly?",
                ally + "Panel/Panel2/ScrollList/1/BtnAgree", ally + "Panel/Panel2/ScrollList/0/BtnAgree",
                ally + "TopPageTagPref/1/UnSelect", "SociatyAlly?", ally + "Panel/panel1/panel/ScrollList/0/BtnAgree", "PopWindow/root/Op/Btn_Sure", ally + "closeBtn",
                "SociatySystemView?", "SociatySystemView/root/Panel0/BtnManagement", "SociatyAlly?", ally + "Panel/panel0/infoRoot/RelieveAlly", "PopWindow/root/Op/Btn_Sure", "SociatyAlly?");

            Assert.Equal(0, StartFixture.LastExit);
            // Before any change the alliance panel says the guild has none.
            Assert.Contains("panel0/BtnRoot/allytip: The guild has no ally.", log);
            Assert.Contains(ally + "Panel/Panel2/ScrollList/1/name: Hawkmoor", log);
            // Row 1 is a guild already asked, so its Agree gives this tip; row 0's Agree sends the
            // request.
            Assert.Contains(Tip + "An alliance with that guild is already asked for.", log);
            Assert.Contains(Tip + "Your request for an alliance is sent.", log);
            Assert.Contains(ally + "Panel/panel1/panel/ScrollList/0/name: Grey Owls", log);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Ally with Grey Owls?", log);
            // Accepting produces the ally_reply push, after which the member view shows Grey Owls
            // as ally.
            Assert.Contains("push ally_reply", log);
            Assert.Contains("SociatySystemView/root/Panel0/AllySociatyName: Grey Owls", log);
            Assert.Contains(ally + "Panel/panel0/infoRoot/PowerValue/Text: 98000", log);
            Assert.Contains("request /game/corps/ally_delete", log);
            // After ally_delete the panel's tip says a new alliance must wait.
            Assert.Contains("panel0/BtnRoot/allytip: A new alliance must wait.", log);
        }
        /// <summary>
        /// The activity list shows the Dark Army and its help text; opening it asks for the damage
        /// ranking, and Goto gives one of two day tips.
        /// </summary>
        [Fact]
        public void TheGuildActivitiesListTheDarkArmyItsDamageRankingAndItsDay()
        {
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/Panel0/Btns/BtnSociatyActivity", "SociatyActivityWindow?",
                "SociatyActivityWindow/root/scrollList/0/Btn_helpInfo", "SociatyActivityDescriptionWindow?",
                "SociatyActivityWindow/root/scrollList/0", "DarkSoulAttackWindow?", "DarkSoulAttackWindow/root/btn_Goto");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("SociatyActivityWindow/root/scrollList/0/name: Dark Army", log);
            Assert.Contains("SociatyActivityWindow/root/scrollList/0/text_bossDes: Dark Army Lv.", log);
            Assert.Contains("SociatyActivityDescriptionWindow/root/text_desc: A leader of the guild calls the dark army", log);
            // Opening the activity row sends get_dark_army_rank; the ranking rows and "my place"
            // come from that reply.
            Assert.Contains("request /game/corps/get_dark_army_rank", log);
            Assert.Contains("DarkSoulAttackWindow/root/scrollList/0/text2: Brenna", log);
            Assert.Contains("DarkSoulAttackWindow/root/scrollList/0/text3: 2400", log);
            Assert.Contains("DarkSoulAttackWindow/root/myRank/text_myRanking: My place: 2", log);
            Assert.Contains("DarkSoulAttackWindow/root/myRank/text_myScore: Damage: 1800", log);
            // Not the army's day (Saturday) it has not come yet; on its day it is over already.
            Assert.True(log.Contains(Tip + "The dark army comes on its day of the week.") || log.Contains(Tip + "This week's dark army is over."));
        }
        /// <summary>
        /// In the towns tab the leader gives Stonebridge a governor (member row 1), stars
        /// Riverford, removes Riverford's governor, then opens the stage window, where Keep's needs
        /// are not met and Begin sends nothing.
        /// </summary>
        [Fact]
        public void TheLeaderStarsATownGivesAnotherAGovernorAndTheNextStageWaitsForItsNeeds()
        {
            string towns = "SociatySystemView/root/Panel2/ScrollList/";
            string stage = "SociatyUpStageWindow/Window/panel/item2/SociatyUpStageItem/";
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/RightPageTagPref/2/UnSelect", "SociatySystemView?",
                towns + "0/CityerInfo", "SociatySystemView/SociatyCityerSetting/ScrollList/1/BtnSetPosition", towns + "1/tag",
                towns + "1/CityerInfo", "SociatySystemView/SociatyCityerSetting/ScrollList/1/BtnCanclePosition", "SociatySystemView?",
                "SociatySystemView/root/Panel2/Btns/BtnStage", "SociatyUpStageWindow?", stage + "BeginUpStage");

            Assert.Equal(0, StartFixture.LastExit);
            // The guild's towns of the map data: Stonebridge starred (orange) first, Riverford governed by Brenna.
            Assert.Contains("SociatySystemView/root/Panel2/root/cityNumber: Towns 2/4", log);
            Assert.Contains(towns + "0/cityer: No governor", log);
            // Before the star Riverford's name is blue (#5caae6ff); the section after the changes
            // shows it orange (#ffa348ff).
            Assert.Contains(towns + "1/Name: <color=#5caae6ff>Riverford</color>", log);
            Assert.Contains("request /game/corps/set_town_star", log);
            Assert.Contains("request /game/corps/set_town_owner", log);
            // The last member-view section holds the towns list after all three changes.
            string after = log.Substring(log.LastIndexOf("SociatySystemView shows:"));
            Assert.Contains(towns + "1/Name: <color=#ffa348ff>Riverford</color>", after);
            Assert.Contains(towns + "0/cityer: Oswin", after);
            // Brenna, Riverford's governor, removed.
            Assert.Contains("request /game/corps/backout_town_owner", log);
            Assert.Contains(towns + "1/cityer: No governor", after);
            Assert.Contains("panel/item1/SociatyUpStageItem/Background/Txt_Title: Fort", log);
            Assert.Contains(stage + "Background/Txt_Title: Keep", log);
            // The current level FortLv.4 is red, marking this need as unmet for the Keep stage;
            // the keeper test shows the same line green.
            Assert.Contains(stage + "Par/CurCityItem/Text: <color=#ff3c3cff>FortLv.4</color>", log);
            // The town need is green at 2 of 2, so only the level need is short.
            Assert.Contains(stage + "Par/NeedCityItem/Text: Towns <color=#00ff00>2</color>/2", log);
            Assert.Contains(Tip + "The guild does not meet this stage's needs yet.", log);
            // With a need unmet, BeginUpStage stops at the tip and sends no start_up_grade.
            Assert.DoesNotContain("request /game/corps/start_up_grade", log);
        }
        /// <summary>
        /// The role "keeper" meets both needs of the Keep stage, so Begin sends start_up_grade with
        /// no tip and the card then shows the monster the server set.
        /// </summary>
        [Fact]
        public void AGuildOfLevelFourWithTwoTownsStartsTheKeepAndIsSetAMonsterToBeat()
        {
            string stage = "SociatyUpStageWindow/Window/panel/item2/SociatyUpStageItem/";
            string log = StartFixture.Play("keeper", GuildBtn, "SociatySystemView/root/RightPageTagPref/2/UnSelect",
                "SociatySystemView/root/Panel2/Btns/BtnStage", "SociatyUpStageWindow?", stage + "BeginUpStage", "SociatyUpStageWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // Here the current-level text is green (#00ff00), unlike the red one for "hero".
            Assert.Contains(stage + "Par/CurCityItem/Text: <color=#00ff00>FortLv.4</color>", log);
            Assert.Contains("request /game/corps/start_up_grade", log);
            // No tip at all is shown during the run.
            Assert.DoesNotContain(Tip, log);
            // The card shows the target the server set: the Wolf Pack at (110,96).
            string after = log.Substring(log.LastIndexOf("SociatyUpStageWindow shows:"));
            Assert.Contains(stage + "Target/TargetText/Target: Beat the Wolf Pack", after);
            Assert.Contains(stage + "Target/TargetText/PosBtn/Text: 110,96", after);
        }
        /// <summary>
        /// The leader removes the second member from group 0, adds members from the no-group list
        /// (row 2 once, row 0 twice, so row 0 ends unpicked), then makes row 1 of the leader list
        /// the group leader.
        /// </summary>
        [Fact]
        public void TheLeaderTakesAMemberFromAGroupPutsAnotherInAndMakesHerItsLeader()
        {
            string members = "SociatySystemView/SociatyTeamMemberInfoWidget/Window/", add = "SociatySystemView/SociatyAddMemberWidget/Window/ScrollList/";
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/RightPageTagPref/4/UnSelect", "SociatySystemView/root/Panel4/ScrollList/0/Info/memberCount/SetBtn",
                members + "ScrollList/Panel/SociatyTeamMemberInfoItem#2/SetBtn", members + "Grid/Add", add + "2/SetBtn", add + "0/SetBtn", add + "0/SetBtn",
                "SociatySystemView/SociatyAddMemberWidget/Window/sure", members + "closeBtn", "SociatySystemView/root/Panel4/ScrollList/0/Info/name/BtnWriteName",
                "SociatyTeamCreatWindow/Window/teamerName/SetBtn", "SociatyTeamCreatWindow?", "SociatyTeamCreatWindow/SociatySetTeamerWidget/Window/ScrollList/1/SetBtn",
                "SociatyTeamCreatWindow/Window/sure", "SociatySystemView?");

            Assert.Equal(0, StartFixture.LastExit);
            // Oswin taken from Vanguard; of the members in no group, Tamsin chosen (the Commander chosen and dropped).
            Assert.Contains("request /game/corps/kick_group_member", log);
            // Group 1 of the model holds uids 1002 and 1004 in that order after the removal and
            // the add.
            Assert.Equal(new[] { "1002", "1004" }, SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic[1].MemberDatas);
            Assert.Contains("SociatySetTeamerWidget/Window/ScrollList/1/name: Tamsin", log);
            Assert.Contains("request /game/corps/appoint_commander", log);
            // The regex needs the new leader's line followed only by whitespace and the member
            // count 2/4, so the two lines must be adjacent in the last shown section.
            Assert.Matches("Panel4/ScrollList/0/Info/TeamerName: Tamsin\\s+SociatySystemView/root/Panel4/ScrollList/0/Info/memberCount: 2/4", log.Substring(log.LastIndexOf("SociatySystemView shows:")));
        }
        /// <summary>
        /// The leader opens the totem widget for group 0, opens its dropdown, picks the item after
        /// the first and closes, which sends on_group_statue.
        /// </summary>
        [Fact]
        public void TheLeaderGivesAGroupTheGuildsTotem()
        {
            // The totem's list is shown on the second press (the first hides the placeholder's open list).
            string drop = "SociatySystemView/SociatyTeamTotemWidget/Window/ScrollList/0/Dropdown";
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/RightPageTagPref/4/UnSelect", "SociatySystemView/root/Panel4/ScrollList/0/Info/totem",
                drop, drop, "SociatySystemView?", drop + "/Template/Viewport/Content/Item(Clone)#1", "SociatySystemView/SociatyTeamTotemWidget/Window/closeBtn", "SociatySystemView?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("SociatyTeamTotemWidget/Window/ScrollList/0/Root/ItemPref/nameBG/Text: Wolf Totem", log);
            // The dropdown's item labels are group names, the first being Vanguard.
            Assert.Contains(drop + "/Template/Viewport/Content/Item(Clone)/ItemLabel: Vanguard", log);
            Assert.Contains("request /game/corps/on_group_statue", log);
            // The group's totem text in the last shown section gives the 5% bonus in a colour tag.
            Assert.Contains("Panel4/ScrollList/0/Info/totemDes: The group strikes <color=#73fb3eff>5%</color> harder.", log.Substring(log.LastIndexOf("SociatySystemView shows:")));
            // Group 1 in the model holds totem id 3 after the choice.
            Assert.Equal(3, SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic[1].mTotemID);
        }
        /// <summary>
        /// The town award window lists each town's yield and a total; the first Award press takes
        /// it, the second asks nothing.
        /// </summary>
        [Fact]
        public void TheGuildTakesItsTownsAwardsOnceADay()
        {
            string award = "SociatyCityAwardWindow/root/";
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/RightPageTagPref/2/UnSelect", "SociatySystemView/root/Panel2/Btns/BtnAward",
                "SociatyCityAwardWindow?", award + "BtnAward", award + "BtnAward", "SociatyCityAwardWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // Stonebridge (starred, Lv.3): 300 gold, 200 stone; Riverford (Lv.2): 200 gold, 100 wood; together 500 gold.
            Assert.Contains(award + "content/ScrollList/0/root/cityIcon/name: Stonebridge", log);
            // Row 1 of Stonebridge's yield is the stone, 200.
            Assert.Contains(award + "content/ScrollList/0/root/ScrollList/1/value: 200", log);
            Assert.Contains(award + "content/ScrollList/1/root/cityIcon/name: Riverford", log);
            Assert.Contains(award + "allPanel/ScrollList/0/value: 500", log);
            Assert.Contains("window open: GetAwardWindow", log);
            // Taken, the second press asks for nothing.
            Assert.Equal(2, log.Split("request /game/corps/get_town_award").Length);
            // After the award is taken the model reports that no town award can be taken.
            Assert.False(SociatySystemModel.Inst.IsCanSociatyAward);
        }
        /// <summary>
        /// Row 3's post name "Ab" is refused; then rows 2 and 3 are renamed Veterans and Recruits
        /// and both are saved together.
        /// </summary>
        [Fact]
        public void TheLeaderNamesTwoPostsOnlyWithThreeLettersOrMore()
        {
            string names = "SociatyEditorWindow/Window/Panel/SociatyPosNameEditorWidget/Content/";
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/RightPageTagPref/1/UnSelect", "SociatySystemView/root/Panel1/root/infoBtn",
                names + "Item3/Input/InputField(Clone)=Ab", names + "sure", names + "Item2/Input/InputField(Clone)=Veterans", names + "Item3/Input/InputField(Clone)=Recruits", names + "sure",
                "SociatySystemView/root/Panel1/root/infoBtn", "SociatyEditorWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // The tip text begins with the refused input itself, "Ab", followed by the message.
            Assert.Contains(Tip + "AbEnter at least 3 letters.", log);
            // Length 2 means a single set_position_name request, sent on the second Sure for both
            // new names.
            Assert.Equal(2, log.Split("request /game/corps/set_position_name").Length);
            Assert.Contains(names + "Item2/Input/InputField(Clone)/Placeholder: Veterans", log);
            Assert.Contains(names + "Item3/Input/InputField(Clone)/Placeholder: Recruits", log);
            // Row 1's name, Leader, is not edited and stays as it was.
            Assert.Contains(names + "Item1/Input/InputField(Clone)/Placeholder: Leader", log);
        }
        /// <summary>
        /// Sure with no target gives a tip; a search for "Hawks" and Select fill the target; Sure
        /// with no text gives a second tip; with a text the declaration is sent and the count
        /// rises.
        /// </summary>
        [Fact]
        public void TheLeaderDeclaresWarOnAGuildFoundByNameOnlyWithATargetAndAText()
        {
            string fight = "SociatySendFight/Window/SociatyTarget/";
            string find = "SociatySendFight/SociatyFindView/Panel0/search/";
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/RightPageTagPref/2/UnSelect", "SociatySystemView/root/Panel2/Btns/BtnFight",
                fight + "sure", fight + "SelectTarget", find + "Btn", find + "InputField=Hawks", find + "Btn", "SociatySendFight/SociatyFindView/Panel0/ScrollList/0/BtnSelect",
                fight + "sure", "SociatySendFight?", fight + "InputArea=Yield the pass.", fight + "sure", "SociatySystemView/root/Panel2/Btns/BtnFight", "SociatySendFight?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(Tip + "Choose the guild first.", log);
            // The chosen target shows as "[tag] stage Lv.n", here the Silver Hawks at Keep level
            // 4.
            Assert.Contains(fight + "dropDown/sociatyName: [SHK] Keep Lv.4", log);
            Assert.Contains(Tip + "Write the declaration first.", log);
            Assert.Contains("request /game/corps/corps_declare_war", log);
            Assert.Contains(Tip + "Sent.", log);
            // After one declaration the window's counter shows 2 of 5, read when the window is
            // opened again.
            Assert.Contains("SociatySendFight/Window/Text: 2/5", log);
        }
        /// <summary>
        /// On the map the leader locates Stonebridge, gives it up with a confirm, and then cancels
        /// the giving up with a second confirm.
        /// </summary>
        [Fact]
        public void TheLeaderGivesUpATownOnTheMapAndKeepsItAfterAll()
        {
            // Located, Stonebridge's tile is selected only: the first tap drops that, the second opens its menu.
            string pos = "MapViewPage/MainView_NoHide/top/Pos/", giveUp = "FunctionCircle/CityInfoPanel/GiveUp", tap = "Background/@640,360";
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/mapViewBtn", pos + "InputX=88", pos + "InputY=92",
                pos + "locateBtn", "FunctionCircle?", tap, tap, "FunctionCircle?", giveUp, "PopWindow/root/Op/Btn_Sure", "FunctionCircle?", giveUp, "PopWindow/root/Op/Btn_Sure");

            Assert.Contains("request /game/town_port/get_town_info", log);
            Assert.Contains("FunctionCircle/CityInfoPanel/Info1/Attribution/num: [IWF]Iron Wolves", log);
            Assert.Contains("FunctionCircle/BtnS/1/1/Writing: Garrison", log);
            // The confirm text states that the town is lost an hour after giving it up.
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Give up this town? The guild loses it in an hour.", log);
            Assert.Contains("request /game/corps/abandon_town", log);
            // Log from the abandoning push onward: the GiveUp button has turned to Cancel, and its
            // confirm sends cancel_abandon_town.
            string after = log.Substring(log.IndexOf("push corps_abandoning_town"));
            Assert.Contains(giveUp + "/Text: Cancel", after);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Keep the town after all?", after);
            Assert.Contains("request /game/corps/cancel_abandon_town", after);
            Assert.Contains(Tip + "The town is kept.", after);
        }
        /// <summary>
        /// The role "yielder" waits 5 seconds, past the 4 seconds left of the hour, so the town is
        /// lost and the towns tab shows one town less.
        /// </summary>
        [Fact]
        public void ATownGivenUpIsLostWhenItsHourRunsOut()
        {
            // Stonebridge was given up 3596 s ago: its hour is over 4 s after the login.
            string log = StartFixture.Play("yielder", "wait:5", GuildBtn, "SociatySystemView/root/RightPageTagPref/2/UnSelect", "SociatySystemView?");

            Assert.Equal(0, StartFixture.LastExit);
            // Log from abandon_town_assist on, which is followed by the abandon push and the
            // shorter towns list.
            string lost = log.Substring(log.IndexOf("request /game/corps/abandon_town_assist"));
            Assert.Contains("push corps_abandon_town", lost);
            // Town 402 in MapTownModel then holds guild uid "0".
            Assert.Equal("0", MapTownModel.Instance.TownDataS[402].SociatyUid);
            // Towns 1/4 here against 2/4 for "hero", one town fewer after the loss.
            Assert.Contains("SociatySystemView/root/Panel2/root/cityNumber: Towns 1/4", lost);
            Assert.DoesNotContain("Stonebridge", lost);
        }
        /// <summary>
        /// On the map the Avalon tile is located and tapped twice; About opens its explanation,
        /// closed again, and View opens its guard window.
        /// </summary>
        [Fact]
        public void TheAvalonOnTheMapOffersItsHelpAndItsGuard()
        {
            string pos = "MapViewPage/MainView_NoHide/top/Pos/", tap = "Background/@640,360";
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/mapViewBtn", pos + "InputX=122", pos + "InputY=88",
                pos + "locateBtn", "FunctionCircle?", tap, tap, "FunctionCircle/BtnS/2/0", "AvalongExplanWindow/root/btn_close", tap, "FunctionCircle?", "FunctionCircle/BtnS/3/1", "AvalongLookWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // Each of the four texts must occur somewhere in the log; order is not checked.
            foreach (string shown in new[] { "Attribution/num: The crown's seat", "BtnS/2/0/Writing: About", "window closed: AvalongExplanWindow", "BtnS/3/1/Writing: View" })
            {
                Assert.Contains(shown, log);
            }
            // Its guard asked for first: 4 of its 6 town armies, each of the level's 600.
            string look = log.Substring(log.LastIndexOf("request /game/point_port/get_town_info"));
            // (?s) lets .* cross lines; the \r?\n after 4/6 makes the garrison count end its line
            // on either line ending, and the three texts must come in this order.
            Assert.Matches("(?s)TownInfo/sociaty/Text: Held by the strongest guild.*TownInfo/garrison/Text: 4/6\\r?\\n.*TownInfo/Npc/Text: 600", look);
        }
        /// <summary>
        /// In the editor's rights tab the leader unticks the first right of the post in row 0
        /// (Marshal), which is Recruiting.
        /// </summary>
        [Fact]
        public void TheLeaderTakesARightFromAPost()
        {
            string rights = "SociatyEditorWindow/Window/Panel/SociatyPermissionsWidget/";
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/RightPageTagPref/1/UnSelect", "SociatySystemView/root/Panel1/root/infoBtn",
                "SociatyEditorWindow/Window/RightPageTagPref/1/UnSelect", "SociatyEditorWindow?", rights + "ScrollList/0/Grid/SlectItem(Clone)");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(rights + "PermissionsGrid/Text(Clone): Recruiting", log);
            Assert.Contains(rights + "ScrollList/0/TittleItem/Text: Marshal", log);
            Assert.Contains("request /game/corps/set_power", log);
            // Vice_President1 loses Set_Recruiting but keeps SociatyTec, so only the one right
            // changed.
            Assert.False(SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatyPositionType.Vice_President1, SociatyPermissionsType.Set_Recruiting));
            Assert.True(SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatyPositionType.Vice_President1, SociatyPermissionsType.SociatyTec));
        }

        /// <summary>
        /// The role "loner" is refused on row 1, finds Red Foxes by "Foxes", and then cancels,
        /// applies again and cancels again.
        /// </summary>
        [Fact]
        public void ARoleWithoutAGuildAppliesToAGuildFoundByNameAndCancels()
        {
            string join = "JoinSociatyWindow/Panel0/";
            string log = StartFixture.Play("loner", GuildBtn, "JoinSociatyWindow?", join + "ScrollList/1/BtnApply", join + "search/Btn", join + "search/InputField=Foxes", join + "search/Btn",
                "JoinSociatyWindow?", join + "ScrollList/0/BtnCancleApply", join + "ScrollList/0/BtnApply", join + "ScrollList/0/BtnCancleApply");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(join + "ScrollList/2/name: [RFX]Red Foxes", log);
            Assert.Contains(Tip + "Only lords of level 10 or higher may join.", log);
            // Found by name, the guild already asked shows its cancel button; each answer swaps the buttons.
            string found = log.Substring(log.IndexOf("request /game/corps/search_by_name"));
            Assert.Contains(join + "ScrollList/0/name: [RFX]Red Foxes", found);
            // After the search the list has only row 0, so nothing under row 1 appears.
            Assert.DoesNotContain(join + "ScrollList/1/", found);
            // The press lines and requests must appear in this order; "request\r?\n" matches the
            // path /game/corps/request exactly and not a longer path starting with it.
            Assert.Matches("(?s)ScrollList/0/BtnCancleApply pressed.*request /game/corps/cancel_request.*ScrollList/0/BtnApply pressed.*request /game/corps/request\\r?\\n"
                + ".*ScrollList/0/BtnCancleApply pressed.*request /game/corps/cancel_request", found);
        }

        /// <summary>
        /// Ranking rows 2, 1 and 0 are pressed; two of them open another guild's info, and the
        /// remaining press asks nothing.
        /// </summary>
        [Fact]
        public void AnotherGuildsInfoOpensFromTheRankingButNotTheOwnGuilds()
        {
            string rank = "SociatyRankWindow/root/Panel/ScrollList/", info = "ArmyGroupInfoWindow/root/InfoRoot/";
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/Panel0/Btns/BtnRank", rank + "2", rank + "1", "ArmyGroupInfoWindow?",
                "ArmyGroupInfoWindow/root/CloseBtn", rank + "0", "ArmyGroupInfoWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // Two get_other requests for three presses.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(log, "request /game/corps/get_other").Count);
            // Each regex ties the fields of one info window in order, so name, leader, rank and
            // members must belong to one showing.
            Assert.Matches("(?s)" + info + "SociatyName/Text: Silver Hawks.*PresidentName/Text: Ariadne.*SociatyRank/Text: 2.*SociatyMemberCount/Text: 18/35", log);
            Assert.Contains("window closed: ArmyGroupInfoWindow", log);
            // The second window shows the full guild with its notice text.
            Assert.Matches("(?s)" + info + "SociatyName/Text: Grey Owls.*PresidentName/Text: Hild.*SociatyMemberCount/Text: 40/40.*NoticePanel/Content: Full for now.", log);
        }

        /// <summary>
        /// The role "caller" opens the Dark Army on its day, moves to the map and calls the army;
        /// "recruit", running the same first steps, is stopped by a tip and never reaches the move
        /// window.
        /// </summary>
        [Fact]
        public void TheDarkArmyIsCalledOnItsDayByAnOfficerNotByAMember()
        {
            // The steps both roles share, from the guild button to the Goto button.
            string[] toTheArmy = { GuildBtn, "SociatySystemView/root/Panel0/Btns/BtnSociatyActivity", "SociatyActivityWindow/root/scrollList/0", "DarkSoulAttackWindow?", "DarkSoulAttackWindow/root/btn_Goto" };
            // The role name goes first, then the shared steps and the caller's own steps, joined
            // into one array for Play.
            string log = StartFixture.Play(new[] { "caller" }.Concat(toTheArmy).Concat(new[] { "MapCityMoveWin?", "MapCityMoveWin/moveNode/SureButton",
                "Background/@640,360", "FunctionCircle?", "FunctionCircle/BtnS/2/0", "SociatyActivityDescriptionWindow?" }).ToArray());

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("DarkSoulAttackWindow/root/text_leftTime: Call it today; ends in ", log);
            Assert.Contains("MapCityMoveWin/moveNode/SureButton/Text: Call the army", log);
            // The call request, the move window closing and the map push must occur in that order.
            Assert.Matches("(?s)request /game/corps/start_dark_army.*window closed: MapCityMoveWin.*push mapinfo_change", log);
            // The army the server put at the called point: viewed, it counts down the hour of the reply.
            Assert.Contains("FunctionCircle/BtnS/2/0/Writing: View", log);
            Assert.Contains("FunctionCircle: BtnS/2/0 pressed", log);
            Assert.Contains("SociatyActivityDescriptionWindow/root/leftTimeText: On the march; leaves in ", log);

            // The second run overwrites log, so the checks below see only the recruit's run.
            log = StartFixture.Play(new[] { "recruit" }.Concat(toTheArmy).ToArray());
            Assert.Contains(Tip + "Only the guild's officers may call the army.", log);
            Assert.DoesNotContain("MapCityMoveWin", log);
        }

        /// <summary>
        /// The army "runaway"'s guild called has ten seconds left; after a 12 second wait the army
        /// is over and leaves, and Goto gives the week's over tip.
        /// </summary>
        [Fact]
        public void TheCalledDarkArmyRunsAwayWhenItsHourIsOver()
        {
            // "runaway" logs in on the army's day; the army its guild called has ten seconds left.
            string log = StartFixture.Play("runaway", GuildBtn, "SociatySystemView/root/Panel0/Btns/BtnSociatyActivity", "SociatyActivityWindow?",
                "SociatyActivityWindow/root/scrollList/0", "DarkSoulAttackWindow?", "wait:12", "DarkSoulAttackWindow?", "DarkSoulAttackWindow/root/btn_Goto");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("SociatyActivityWindow/root/scrollList/0/leftTime: On the march; leaves in ", log);
            // One request: the army's data the guild's base replaced no longer hears the queue.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "request /game/corps/over_dark_army"));
            // Log from that request on, where the left-time text reads Gone and the ranking still
            // lists its rows.
            string gone = log.Substring(log.IndexOf("request /game/corps/over_dark_army"));
            Assert.Contains("DarkSoulAttackWindow/root/text_leftTime: Gone; back in ", gone);
            Assert.Contains("DarkSoulAttackWindow/root/scrollList/0/text2: Brenna", gone);
            Assert.Contains(Tip + "This week's dark army is over.", gone);
        }

        /// <summary>
        /// The role "demoted" lacks the towns for its stage; its countdown runs out during the 12
        /// second wait, the guild drops a stage, and Begin on the next stage is refused.
        /// </summary>
        [Fact]
        public void AGuildWithoutItsTownsDropsAStageWhenItsCountdownEnds()
        {
            const string Stage = "SociatyUpStageWindow/Window/";
            string log = StartFixture.Play("demoted", GuildBtn, "SociatySystemView/root/RightPageTagPref/2/UnSelect", "SociatySystemView/root/Panel2/Btns/BtnStage",
                "SociatyUpStageWindow?", "wait:12", "SociatyUpStageWindow?", Stage + "panel/item2/SociatyUpStageItem/BeginUpStage");

            Assert.Equal(0, StartFixture.LastExit);
            // The drop countdown shows less than a minute ("00:00:") before the wait.
            Assert.Contains(Stage + "panel1/item0/SociatyUpStageItem/DownStageCD: The guild drops to this stage in 00:00:", log);
            Assert.Contains(Stage + "panel1/item1/SociatyUpStageItem/Background/Txt_Title: Fort", log);
            // Log from set_grade on: the push, the lower stage Camp and a town need of 0/1 in red.
            string dropped = log.Substring(log.IndexOf("request /game/corps/set_grade"));
            Assert.Contains("push send_corps_set_grade", dropped);
            Assert.Contains(Stage + "panel/item1/SociatyUpStageItem/Background/Txt_Title: Camp", dropped);
            Assert.Contains(Stage + "panel/item2/SociatyUpStageItem/Par/NeedCityItem/Text: Towns <color=#ff3c3cff>0</color>/1", dropped);
            Assert.Contains(Tip + "The guild does not meet this stage's needs yet.", dropped);
        }

        /// <summary>
        /// The army "slayer"'s guild called is cleared from the map while its window is open; the
        /// window then shows it beaten for 6 days more, and Goto gives the week's over tip.
        /// </summary>
        [Fact]
        public void TheCalledDarkArmyBeatenWhileItsHourRunsShowsBeaten()
        {
            // "slayer" logs in on the army's day, the army its guild called an hour on the map; the
            // server clears the army's tile while its window is open.
            string log = StartFixture.Play("slayer", GuildBtn, "SociatySystemView/root/Panel0/Btns/BtnSociatyActivity", "SociatyActivityWindow?",
                "SociatyActivityWindow/root/scrollList/0", "DarkSoulAttackWindow?", "DarkSoulAttackWindow/root/btn_Goto");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("SociatyActivityWindow/root/scrollList/0/leftTime: On the march; leaves in ", log);
            // Log from the army window's opening, cut again at the map push so that only the state
            // after it is checked.
            string beaten = log.Substring(log.IndexOf("window open: DarkSoulAttackWindow"));
            Assert.Contains("push mapinfo_change", beaten);
            beaten = beaten.Substring(beaten.IndexOf("push mapinfo_change"));
            // ActivityModel_23 counts to the army's next day; the Goto button (greyed) gives the week's tip.
            Assert.Contains("DarkSoulAttackWindow/root/text_leftTime: Beaten; back in 6d ", beaten);
            Assert.Contains("DarkSoulAttackWindow/root/btn_Goto/text_desc: Call the army", beaten);
            Assert.Contains("DarkSoulAttackWindow/root/scrollList/0/text2: Brenna", beaten);
            // Beaten, the army sends no over_dark_army request at any point.
            Assert.DoesNotContain("over_dark_army", log);
            Assert.Contains(Tip + "This week's dark army is over.", beaten);
        }

        /// <summary>
        /// After a search, the invitations panel and then closing back leave the join panel with
        /// the recommended list again, not the search result.
        /// </summary>
        [Fact]
        public void BackFromTheInvitationsAfterASearchTheJoinPanelListsTheRecommendedGuilds()
        {
            string log = StartFixture.Play("loner", GuildBtn, "JoinSociatyWindow/Panel0/search/Btn", "JoinSociatyWindow/Panel0/search/InputField=Hawks",
                "JoinSociatyWindow/Panel0/search/Btn", "JoinSociatyWindow?", "JoinSociatyWindow/Panel0/Grid/CheckInvatationBtn", "JoinSociatyWindow?",
                "JoinSociatyWindow/Background/closeBtn/close", "JoinSociatyWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // Log from the invitation list's Grey Owls row on, which covers the return to the join
            // panel.
            string back = log.Substring(log.IndexOf("JoinSociatyWindow/Panel1/ScrollList/1/name: Grey Owls"));
            // Coming back asks get_recommends again, and row 2 of the list is Red Foxes.
            Assert.Contains("request /game/corps/get_recommends", back);
            Assert.Contains("JoinSociatyWindow/Panel0/ScrollList/2/name: [RFX]Red Foxes", back);
        }

        /// <summary>
        /// After a member in group Vanguard is kicked, the leader list and member widget for that
        /// group show only the member left, with no exception in the log.
        /// </summary>
        [Fact]
        public void AGroupWhoseMemberWasKickedOutListsOnlyTheMembersLeft()
        {
            // Oswin, the third member, is in Brenna's group Vanguard; kicked out, the group keeps his uid.
            string oswin = "SociatySystemView/root/Panel1(Clone)/ScrollList/Panel/SociatyMemberItem(Clone)#3/";
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/RightPageTagPref/1/UnSelect", oswin + "BtnSetPosition", oswin + "BtnRoot/2",
                "PopWindow/root/Op/Btn_Sure", "SociatySystemView/root/RightPageTagPref/4/UnSelect", "SociatySystemView/root/Panel4/ScrollList/0/Info/name/BtnWriteName",
                "SociatyTeamCreatWindow/Window/teamerName/SetBtn", "SociatyTeamCreatWindow?", "SociatyTeamCreatWindow/Window/closeBtn",
                "SociatySystemView/root/Panel4/ScrollList/0/Info/memberCount/SetBtn", "SociatySystemView?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("request /game/corps/kickout", log);
            Assert.Contains("SociatySetTeamerWidget/Window/ScrollList/0/name: Brenna", log);
            // The group counts 1 member of 4 after the kick.
            Assert.Contains("SociatyTeamMemberInfoWidget/Window/RoleNumber: 1/4", log);
            Assert.Contains("SociatyTeamMemberInfoWidget/Window/ScrollList/Panel/SociatyTeamMemberInfoItem/name: Brenna", log);
            Assert.DoesNotContain("Exception", log);
        }
        /// <summary>
        /// A "Hawks" search lists Silver Hawks; a "Crows" search finds none, gives a tip and leaves
        /// the list empty.
        /// </summary>
        [Fact]
        public void ASearchThatFindsNoGuildLeavesNoWarTargetListed()
        {
            string find = "SociatySendFight/SociatyFindView/Panel0/";
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/RightPageTagPref/2/UnSelect", "SociatySystemView/root/Panel2/Btns/BtnFight",
                "SociatySendFight/Window/SociatyTarget/SelectTarget", find + "search/Btn", find + "search/InputField=Hawks", find + "search/Btn", "SociatySendFight?",
                find + "search/InputField=Crows", find + "search/Btn", "SociatySendFight?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(find + "ScrollList/0/name: [SHK]Silver Hawks", log);
            Assert.Contains(Tip + "No guild has that name.", log);
            // The last shown section of the war window has no row 0 left from the earlier search.
            Assert.DoesNotContain(find + "ScrollList/0/", log.Substring(log.LastIndexOf("SociatySendFight shows:")));
        }
        /// <summary>
        /// Opening the towns tab, another tab and the towns tab again sends one format_town_award,
        /// and the award window opens once.
        /// </summary>
        [Fact]
        public void TheTownsTabOpenedTwiceAsksForItsAwardsOnce()
        {
            string log = StartFixture.Play("hero", GuildBtn, "SociatySystemView/root/RightPageTagPref/2/UnSelect", "SociatySystemView/root/RightPageTagPref/0/UnSelect",
                "SociatySystemView/root/RightPageTagPref/2/UnSelect", "SociatySystemView/root/Panel2/Btns/BtnAward", "SociatyCityAwardWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            // Split count minus one: a single request for the two openings of the tab.
            Assert.Equal(1, log.Split("request /game/corps/format_town_award").Length - 1);
            Assert.Equal(1, log.Split("window open: SociatyCityAwardWindow").Length - 1);
        }
        /// <summary>
        /// The role "stubborn" is refused a kick in a rally team and in a cave team; both teams
        /// keep their members and no exception reaches the standard error.
        /// </summary>
        [Fact]
        public void AKickTheServerRefusesKeepsTheMember()
        {
            // "stubborn" is refused its kicks, of a rally team and of a cave team (an error code,
            // not a list); script errors go to the standard error.
            const string R = "TeamRoomWindow/root/";
            // The real error writer is kept so that the finally block can put it back.
            System.IO.TextWriter console = System.Console.Error;
            System.IO.StringWriter errors = new System.IO.StringWriter();
            // From here until the finally block, anything written to the standard error goes into
            // errors, read by the last assertion.
            System.Console.SetError(errors);
            // Declared before try so that both logs can be read after the finally block.
            string log, cave;
            try
            {
                // Rally team: from the map's near list, Goto and a team creation, then the invite
                // list, and row 0's Remove confirmed.
                log = StartFixture.Play("stubborn", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/mapViewBtn", "MapViewPage/MainView_HideNode/UpMoveNode/nearBtn",
                    "NearMapWindow/SrollLsit/1/Info/Btn_Goto", "FunctionCircle/BtnS/3/2", "TeamCreatWindow/root/content/leftInfo/CreatBtn", "SelectFormationWindow/Window#/Btn_Go",
                    "PopWindow/root/Op/Btn_Sure", R + "content/leftInfo/InvitationBtn", "TeamRoomWindow?", R + "content/rightInfo/ScrollList/0/RemoveBtn", "PopWindow/root/Op/Btn_Sure", "TeamRoomWindow?");
                Assert.Equal(0, StartFixture.LastExit);
                // Cave team: the same role again, from the city building 10202 to its challenge,
                // creating a team and confirming row 1's Remove.
                cave = StartFixture.Play("stubborn", "Background@zhucheng_scene_Combined(Clone)/devel/10202", "BuildingFunctionCircle/BtnS/2/Btn(Clone)",
                    "ChallengeMagicDragonHoleView/root/mChallengeRoot/left/Background", "PopWindow/root/Op/Btn_Sure", "ChallengeMagicDragonHoleView/root/mChallengeRoot/right/CreateBtn",
                    "FormationWindow/SelectFormationWindow/Window#/Btn_Go", "PopWindow/root/Op/Btn_Sure", "TeamRoomWindow?", R + "content/rightInfo/ScrollList/1/RemoveBtn", "PopWindow/root/Op/Btn_Sure", "TeamRoomWindow?");
                Assert.Equal(0, StartFixture.LastExit);
            }
            finally
            {
                // Restored even when an assertion inside try fails, so later tests write to the
                // real standard error.
                System.Console.SetError(console);
            }

            // Log from the rally kick's reply: the title still counts 3 of 5 and Oswin is still in
            // row 0.
            string refused = log.Substring(log.IndexOf("reply to /game/concentrate/kick"));
            Assert.Contains(R + "title/Txt_Title: Team (3/5)", refused);
            Assert.Contains(R + "content/rightInfo/ScrollList/0/Panel/nameAndLv/name: Oswin", refused);
            // Log from the cave kick's reply: 2 of 3 members, and row 1 still holds Brenna.
            refused = cave.Substring(cave.IndexOf("reply to /game/cave_port/kick"));
            Assert.Contains(R + "title/Txt_Title: Team (2/3)", refused);
            Assert.Contains(R + "content/rightInfo/ScrollList/1/Panel/nameAndLv/name: Brenna", refused);
            // The captured standard error must hold no exception from either run.
            Assert.DoesNotContain("Exception", errors.ToString());
        }
    }
}
