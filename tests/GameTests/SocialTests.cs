/*
 * Plays mail, chat, player-info, settings, sharing and ranking flows through StartFixture.Play,
 * which takes a profile name and a list of UI steps and returns a text log that the asserts
 * search. Steps are element paths. A path=text step carries text for an input field. A step ending
 * in '?' names a view, and is placed where the asserts expect that view's texts in the log.
 * Requests, pushes, window openings, pop-ups and error replies show up as their own log lines, so
 * many asserts check that a request path was or was not sent. Some tests also read model
 * singletons afterwards, such as PlayerModel, ChatModel, RankModel and PlayerPrefsManager.
 */
using GameLib;
using HonorCore.Net.Erl;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Mail, chat and the player: each job played from the main page as a player goes, against
    /// the replies of the game-server stand-in (its "Mail, chat and the player" block).
    /// </summary>
    [Collection("Start")]
    public class SocialTests
    {
        /// <summary>
        /// Although this sits under the chat view, every test that presses it goes on with MailView
        /// steps, so it is the way into the mail list.
        /// </summary>
        private const string MailButton = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/ChatView/Button";
        /// <summary>
        /// Right-hand tab 1 of MailView, pressed through its unselected state. The system mail with
        /// attachments is listed here, while tab 2 holds the other kind of mail.
        /// </summary>
        private const string SystemTab = "MailView/Window#/Tab/RightPageTagPref/1/UnSelect";
        /// <summary>
        /// The main page portrait button that opens PlayerInfoWindow, the start of the name,
        /// country, settings and rank tests.
        /// </summary>
        private const string Portrait = "TS_MainPage/MainView_HideNode/RoleView/head/btn";
        /// <summary>
        /// Only reachable once PlayerInfoWindow is open, so it always follows Portrait in the step
        /// lists.
        /// </summary>
        private const string Settings = "PlayerInfoWindow/Window#/Lord/BtnPanel/Btn_Setting";
        /// <summary>
        /// Opens ChatWindow from the main page's chat list.
        /// </summary>
        private const string ChatBar = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/ChatView/chatList/Btn";
        /// <summary>
        /// Prefix ending in '/', joined with "msgN/content" to read the main page's chat preview
        /// rows.
        /// </summary>
        private const string ChatPreview = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/ChatView/chatList/Panel#/1/Viewport/Content/";

        /// <summary>Each run starts with the mail the server gives (the fixture's Shutdown keeps this model).</summary>
        public SocialTests()
        {
            // xUnit builds a new instance for each test, so this runs before every Fact. Without
            // it, deletions and reads from an earlier test would shift counts like "1/1" and
            // "0/2".
            MailModel.Instance.Dispose();
        }

        /// <summary>
        /// Opens the system tab, reads the first mail and takes its attachment, then switches to
        /// tab 2, opens its first mail and deletes it, and returns to the list and the main page.
        /// </summary>
        [Fact]
        public void MailIsListedByKindReadTakenAndDeleted()
        {
            string log = StartFixture.Play("hero", MailButton, SystemTab, "MailView?", "MailView/Window#/Scroll/0", "ReadMailWindow?",
                "ReadMailWindow/Window#/content/Scroll View/Viewport/Content/Panel/btnPanel/BtnGet",
                "MailView/Window#/Tab/RightPageTagPref/2/UnSelect", "MailView/Window#/Scroll/1", "ReadMailWindow/Window#/UpTitle/BtnDelet", "MailView?", "TS_MainPage?");

            // A non-zero LastExit fails the run before any log text is checked.
            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("MailView/Window#/Scroll/0/Root/Content/Text: Supplies", log);
            Assert.Contains("MailView/Window#/Scroll/1/Root/Content/Text: A new season starts ...", log);
            Assert.Contains("Grid/CommonItem/nameBG/Text: Gold", log);
            Assert.Contains("ReadMailWindow/Window#/content/Scroll View/Viewport/Content/Content: Supplies for your city, commander.", log);
            Assert.Contains("Start: request /game/mail/take", log);
            // The resource bar is read after the take, so this value includes the attached gold.
            Assert.Contains("ResTitleView/Res2/text_num: <color=#ffffffff>5500</color>", log);
            Assert.Contains("Start: request /game/mail/del_mails", log);
            // Read at the "MailView?" step that follows the delete, after the list was rebuilt.
            Assert.Contains("MailView/Window#/CountBack/Count: 1/1", log);
        }

        /// <summary>
        /// The same list position opens a different reader depending on the mail's kind:
        /// ReadMailWindow for the system mail, ReadMail_DarkSoulAtkWindow for this tab-2 mail.
        /// </summary>
        [Fact]
        public void TheDarkArmysEndShowsTheRanksAndChests()
        {
            string log = StartFixture.Play("hero", MailButton, "MailView/Window#/Tab/RightPageTagPref/2/UnSelect", "MailView/Window#/Scroll/0", "ReadMail_DarkSoulAtkWindow?");

            Assert.Contains("ReadMail_DarkSoulAtkWindow/Window#/Panel/Content/text_MailTitle: The dark army is beaten.", log);
            Assert.Contains("MyAttackRank/ScrollList/1/Num: 1800", log);
            Assert.Contains("MyAwardItems/Panel/BagItem(Clone)/nameBG/Text: Bronze Chest", log);
            Assert.Contains("DarkSoulRankItem(Clone)/Name: Brenna", log);
        }

        /// <summary>
        /// Sends once with an empty body, which must be refused, then types a body and sends again.
        /// The recipient field comes filled from the guild entry point.
        /// </summary>
        [Fact]
        public void AGuildMailIsWrittenAndSent()
        {
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/guildBtn", "SociatySystemView/root/Panel0/BtnRoot/BtnWriteMail",
                "WriteMailWindow?", "WriteMailWindow/Window#/BtnSend", "WriteMailWindow/Window#/Content/InputField=Muster at the pass at dusk.", "WriteMailWindow/Window#/BtnSend");

            Assert.Contains("WriteMailWindow/Window#/Recipient/InputField: All guild members", log);
            // The empty send is refused with this toast. Only the second press is expected to
            // reach send_mail.
            Assert.Contains("Lbl_Content(Clone): Write something first.", log);
            Assert.Contains("Start: request /game/mail/send_mail", log);
            Assert.Contains("Lbl_Content(Clone): Sent.", log);
        }

        /// <summary>
        /// Select-all then mark-read with no mail opened. The first count must drop to 0 straight
        /// after, without the list being reopened.
        /// </summary>
        [Fact]
        public void MailMarkedReadCountsAsReadAtOnce()
        {
            string log = StartFixture.Play("hero", MailButton, SystemTab, "MailView/Window#/Panel/BtnSelectAll", "MailView/Window#/Panel/BtnReaded", "MailView?");

            Assert.Contains("MailView/Window#/CountBack/Count: 0/2", log);
        }

        /// <summary>
        /// Delete is pressed twice: first with nothing selected, then after select-all, when one
        /// selected mail still holds attachments. Both presses stop before any request.
        /// </summary>
        [Fact]
        public void MailWithAttachmentsOrNoneSelectedIsNotDeleted()
        {
            string log = StartFixture.Play("hero", MailButton, SystemTab, "MailView/Window#/Panel/BtnDelet", "MailView/Window#/Panel/BtnSelectAll", "MailView/Window#/Panel/BtnDelet", "MailView?");

            Assert.Contains("Lbl_Content(Clone): No mail is selected.", log);
            Assert.Contains("Lbl_Content(Clone): Take the attachments first: 1 selected mail still hold some.", log);
            // Neither refused delete may reach the server, so the del_mails path must not appear
            // anywhere in the log.
            Assert.DoesNotContain("/game/mail/del_mails", log);
            // The count is unchanged at 1/2, so neither refused press removed any mail.
            Assert.Contains("MailView/Window#/CountBack/Count: 1/2", log);
        }

        /// <summary>
        /// Sends a line from ChatWindow. The send reply and the later chat push both carry the same
        /// line, and it must show up once.
        /// </summary>
        [Fact]
        public void AChatLineIsSentAndArrivesOnceInTheWindowAndTheMainPage()
        {
            string log = StartFixture.Play("hero", "TS_MainPage?", ChatBar, "ChatWindow/root/inputPanel/InputField=Hello all", "ChatWindow/root/inputPanel/SendBtn",
                "ChatWindow?", "ChatWindow/root/closeBtn", "TS_MainPage?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(ChatPreview + "msg1/content: Anyone for the capital?", log);
            Assert.Contains("Start: request /game/chat/get_chat_info", log);
            // A broadcast push also arrives during this play and opens the marquee view.
            Assert.Contains("Start: push broadcast", log);
            Assert.Contains("Start: window open: MarqueeView", log);
            Assert.Contains("ChatWindow/root/content/ScrollList/0/otherPanel/infoPanel/userInfoPoint/name: <color=#5caae6ff>Ariadne</color><color=#7fb05eff>[SH]</color>", log);
            Assert.Contains("Start: push chat", log);
            // The player's own line lands at row 2 under myPanel, after the two lines the server
            // had already given.
            Assert.Contains("ChatWindow/root/content/ScrollList/2/myPanel/infoPanel/content/originalPanel/value: Hello all", log);
            // No row 3 proves that the pushed copy of the line was not appended a second time.
            Assert.DoesNotContain("ChatWindow/root/content/ScrollList/3/", log);
            // Once the window is closed, the preview rows have moved on: msg1 now holds the later
            // server line and msg2 the sent line.
            Assert.Contains(ChatPreview + "msg1/content: Wood for iron, anyone?", log);
            Assert.Contains(ChatPreview + "msg2/content: Hello all", log);
        }

        /// <summary>
        /// Takes the system mail's attachment, opens the bag, uses the item in row 1 to open
        /// HornWindow, presses send on an empty field, then types a line and sends it.
        /// </summary>
        [Fact]
        public void AHornFromAMailRollsItsLineAcrossTheMainPage()
        {
            string log = StartFixture.Play("hero", MailButton, SystemTab, "MailView/Window#/Scroll/0", "ReadMailWindow/Window#/content/Scroll View/Viewport/Content/Panel/btnPanel/BtnGet",
                "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/node/bagBtn", "BagWindow/ListPanel/ScrollList/Panel/1", "BagWindow/BagItemInfoPanel/BtnGrid/Btn",
                "HornWindow/Window#/BtnSend", "HornWindow/Window#/Content/InputField=The capital falls at dawn!", "HornWindow?", "HornWindow/Window#/BtnSend", "TS_MainPage?");

            // Read at the "HornWindow?" step, after the line was typed and before the send.
            Assert.Contains("HornWindow/Window#/Txt_Num: Horn:1/2", log);
            Assert.Contains("HornWindow/Window#/Content/remainCount: 17 words left", log);
            // The empty line is not sent: one request, for the typed line.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "request /game/horn_port/send_horn"));
            Assert.Contains("Lbl_Content(Clone): Sent.", log);
            // The rolled line is prefixed with the server tag and the sender's nickname.
            Assert.Contains("TS_MainPage/MainGameHornInfo/Info/Mask/Text: <color=#fa4e4e>(Server 2)</color><color=#7fb05e>Commander</color>:The capital falls at dawn!", log);
            // The bag info panel for the used item is logged with its owned count.
            Assert.Contains("BagItemInfoPanel/itemPos/Count/Text: Owned: <color=#7fb05eff>1</color>", log);
        }

        /// <summary>
        /// Opens the share window from a near-map row's collect button. It tries the masked legion
        /// tab, then private sharing with no partner, and only then the world tab with text.
        /// </summary>
        [Fact]
        public void APlaceNearTheCastleIsSharedToTheWorldNotPrivatelyToNoOne()
        {
            const string Share = "BattleReportShareWindow/root/";
            // Btn_Mask_3 is the masked tab. Pressing it only gives the legion toast and leaves the
            // active channel unchanged.
            string log = StartFixture.Play("hero", "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/Mask/mapViewBtn", "MapViewPage/MainView_HideNode/UpMoveNode/nearBtn",
                "NearMapWindow/SrollLsit/1/Info/CollectBtn", Share + "Tab/Btn_Mask_3", Share + "Tab/Toggle_4", Share + "Btn_Share",
                Share + "Tab/Toggle_1", Share + "InputField=Wolves here", Share + "Btn_Share", "MapViewPage?");

            Assert.Contains("Start: window open: BattleReportShareWindow", log);
            Assert.Contains("Lbl_Content(Clone): Join a legion to chat with it.", log);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Choose a player to share with first.", log);
            // The (?m) and \r?$ anchor the match to a line that ends right after /game/chat. That
            // way get_chat_info and other /game/chat/... paths are not counted, and exactly one
            // world share is.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "(?m)request /game/chat\\r?$"));
            Assert.Contains("Lbl_Content(Clone): The place is shared.", log);
            // The shared content is the typed text followed by the place's coordinates.
            Assert.Contains("/content: Wolves here 95,99", log);
        }

        [Fact]
        public void APrivateLineNeedsAPartner()
        {
            // Switching to the private channel with no partner still shows a server line. Sending
            // is then refused before any request.
            string log = StartFixture.Play("hero", ChatBar, "ChatWindow/root/channels/Private", "ChatWindow?", "ChatWindow/root/inputPanel/InputField=Hi", "ChatWindow/root/inputPanel/SendBtn");

            Assert.Contains("ChatWindow/root/content/ScrollList/0/otherPanel/infoPanel/content/originalPanel/value: Hello, commander.", log);
            Assert.Contains("Lbl_Content(Clone): Choose a player to chat with first.", log);
            // The same line-end anchor as the share tests. Any bare /game/chat request in this log
            // would fail the test.
            Assert.DoesNotMatch("(?m)request /game/chat\\r?$", log);
        }

        [Fact]
        public void ThePlayerInfoShowsTheLordAndANewName()
        {
            // Renames through ChangeNickNameWindow, then opens the experience help, and reads
            // PlayerInfoWindow after both.
            string log = StartFixture.Play("hero", Portrait, "PlayerInfoWindow/Window#/Lord/Info/Txt_Name/Btn_ChangeName",
                "ChangeNickNameWindow/Confirm/InputField=Perseus", "ChangeNickNameWindow/Confirm/EnsureBtn/Btn", "PlayerInfoWindow/Window#/Lord/Info/Sld_Exp/Btn_ExpHelp", "PlayerInfoWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("PlayerInfoWindow/Window#/Lord/Info/Sld_Exp/Lbl_Lv: Lv.5", log);
            Assert.Contains("PlayerInfoWindow/Window#/Lord/Honour/Text: Knight", log);
            Assert.Contains("PlayerInfoWindow/Window#/Lord/BtnPanel/Btn_Vip/Txt_Vip: VIP 0", log);
            Assert.Contains("PlayerInfoWindow/Window#/Lord/Info/Txt_Tili: 80/120", log);
            Assert.Contains("PlayerInfoWindow/ExpDesc/Bg/Text: Experience comes from battles and quests.", log);
            Assert.Contains("Lbl_Content(Clone): Your name is changed.", log);
            // The name label is read again after the rename, so it must show the new name without
            // the window being reopened.
            Assert.Contains("PlayerInfoWindow/Window#/Lord/Info/Txt_Name: Perseus", log);
        }

        [Fact]
        public void AForbiddenOrTakenNameIsRefused()
        {
            // Tries a forbidden name, then a taken one. The taken name gets a server error, and
            // its pop-up is closed with Btn_Sure.
            string log = StartFixture.Play("hero", Portrait, "PlayerInfoWindow/Window#/Lord/Info/Txt_Name/Btn_ChangeName",
                "ChangeNickNameWindow/Confirm/InputField=admin", "ChangeNickNameWindow/Confirm/EnsureBtn/Btn",
                "ChangeNickNameWindow/Confirm/InputField=Ariadne", "ChangeNickNameWindow/Confirm/EnsureBtn/Btn", "PopWindow/root/Op/Btn_Sure");

            // The forbidden name is answered with this toast. Only the taken name is asserted to
            // draw a server error reply.
            Assert.Contains("Lbl_Content(Clone): Not allowed: admin", log);
            Assert.Contains("Start: error reply: name_exist", log);
            Assert.Contains("Start: pop-up: PopWindow/root/Lbl_Content: That name is taken.", log);
            // After both refusals the model keeps the starting nickname, so neither refused name
            // was written to PlayerModel.
            Assert.Equal("Commander", PlayerModel.Inst.Nickname);
        }

        [Fact]
        public void TheCountryAndAnOpenPortraitAreChanged()
        {
            // Picks a country and saves it, then in the portrait list presses a locked entry
            // before an open one and saves.
            string log = StartFixture.Play("hero", Portrait, "PlayerInfoWindow/Window#/Lord/Info/countryIcon", "ChangePlayerCountryWindow/Window#/ListPanel/ScrollList/2/icon",
                "ChangePlayerCountryWindow/Window#/SureBtn", "PlayerInfoWindow/Window#/Lord/Head", "ChangePlayerInfoWindow/Window#/ListPanel/ScrollList/2/icon",
                "ChangePlayerInfoWindow/Window#/ListPanel/ScrollList/1/icon", "ChangePlayerInfoWindow/Window#/SureBtn");

            Assert.Contains("Start: request /game/role/update_country", log);
            // The asserts tie list positions to stored values: position 2 of the country list
            // leaves Country at 0, and position 1 of the portraits gives IconId 2.
            Assert.Equal(0, PlayerModel.Inst.Country);
            Assert.Contains("Lbl_Content(Clone): This portrait is not unlocked yet.", log);
            Assert.Contains("Start: request /game/role/update_style", log);
            Assert.Equal(2, PlayerModel.Inst.IconId);
        }

        /// <summary>
        /// From the private channel, the recent-player item opens SearchUserWindow. The search is
        /// tried empty, then with an unknown name (its pop-up closed with Btn_Sure), then with a
        /// known name.
        /// </summary>
        [Fact]
        public void APlayerFoundByNameBecomesThePrivatePartner()
        {
            string log = StartFixture.Play("hero", ChatBar, "ChatWindow/root/channels/Private", "ChatWindow/root/inputPanel/RecentlyPlayer/Item",
                "SearchUserWindow/root/Btn_Find", "SearchUserWindow/root/InputField=Nobody", "SearchUserWindow/root/Btn_Find", "PopWindow/root/Op/Btn_Sure",
                "SearchUserWindow/root/InputField=Ariadne", "SearchUserWindow/root/Btn_Find", "ChatWindow?");

            Assert.Contains("Lbl_Content(Clone): Enter a player's name.", log);
            Assert.Contains("Start: pop-up: PopWindow/root/Lbl_Content: No player has that name.", log);
            // The found player becomes the private partner shown in the chat input panel. The
            // partner's earlier line is then listed.
            Assert.Contains("ChatWindow/root/inputPanel/RecentlyPlayer/Item/Name: Ariadne", log);
            Assert.Contains("ChatWindow/root/content/ScrollList/0/otherPanel/infoPanel/content/originalPanel/value: Hello, commander.", log);
        }

        [Fact]
        public void AnotherPlayerIsLookedAtBlockedAndTheirGuildShown()
        {
            // Pressing the role item of chat row 0 fetches that player by id. Blocking and the
            // guild flag are then used from OtherUserInfoView.
            string log = StartFixture.Play("hero", ChatBar, "ChatWindow/root/content/ScrollList/0/otherPanel/itemPanel/RoleItemBase", "OtherUserInfoView?",
                "OtherUserInfoView/Info/Op/Btn_Shield", "OtherUserInfoView/Info/root/unionPanel/Flagroot", "ArmyGroupInfoWindow?");

            Assert.Contains("Start: request /game/role/get_role_by_id", log);
            Assert.Contains("OtherUserInfoView/Info/root/Panel/Txt_Lv: Lv.12", log);
            Assert.Contains("OtherUserInfoView/Info/root/FightValuePanel/Panel/Txt_FightValue: 15000", log);
            Assert.Contains("OtherUserInfoView/Info/root/officePanel/Panel/Txt_Office: Knight", log);
            Assert.Contains("Start: request /game/chat/add_chat_blanck", log);
            Assert.Contains("Lbl_Content(Clone): The player is blocked.", log);
            Assert.Contains("ArmyGroupInfoWindow/root/InfoRoot/SociatyName/Text: Silver Hawks", log);
            Assert.Contains("ArmyGroupInfoWindow/root/InfoRoot/PresidentName/Text: Ariadne", log);
        }

        [Fact]
        public void ABlockedPlayerIsUnblockedFromTheChatSettings()
        {
            // The settings blacklist for this profile holds one entry. Removing it must empty
            // ChatModel.BlackList, not just the shown row.
            string log = StartFixture.Play("hero", ChatBar, "ChatWindow/root/settingBtn", "ChatSettingWindow?",
                "ChatSettingWindow/root/BlackContent/Panel/Grid/ChatView_BlackListItem(Clone)/root/root/Btn_Remove", "ChatSettingWindow?");

            Assert.Contains("ChatView_BlackListItem(Clone)/root/root/Txt_Name: Boreas", log);
            Assert.Contains("ChatView_BlackListItem(Clone)/root/root/Txt_Union: Guild: None", log);
            Assert.Contains("Lbl_Content(Clone): The player is unblocked.", log);
            Assert.Empty(ChatModel.Instance.BlackList);
        }

        [Fact]
        public void TheSettingsShowTheTimeTakeAGiftCodeAndShowTheAccount()
        {
            // Walks the settings window: reset time, the help button, a gift code first empty and
            // then filled, account management, and the switch-account platform list.
            string log = StartFixture.Play("hero", Portrait, Settings, "MainViewSettingWindow?", "MainViewSettingWindow/root/ButtonRoot/button_GameHelp", "MainViewSettingWindow/root/ButtonRoot/button_GiftExchange",
                "GiftExchangeWindow/root/button_exchange", "GiftExchangeWindow/root/InputField=SPRING", "GiftExchangeWindow/root/button_exchange",
                "MainViewSettingWindow/root/ButtonRoot/button_AccountManage", "AccountManagementWindow?", "AccountManagementWindow/root/BtnPanel/SwitchBtn", "PlatfromInfoWindow?", "TS_MainPage?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("MainViewSettingWindow/root/text_resetTimeDayPer: Daily reset at <color=#73fb3eff>00:00</color>", log);
            // The help is not open in this build: its button says so (no help window opens).
            Assert.Contains("Lbl_Content(Clone): Not open yet.", log);
            // The expected text is looked up through Lang.get. Editing the language table changes
            // what this assert expects.
            Assert.Contains("Lbl_Content(Clone): " + Lang.get("GiftCodeActivityWindow_1"), log);
            // Resource 4 is read after the code was taken, so it includes the gift.
            Assert.Contains("ResTitleView/Res4/text_num: <color=#ffffffff>3500</color>", log);
            Assert.Contains("AccountManagementWindow/root/InfoPanel/bindingTips: Bind your account for 200 gems.", log);
            Assert.Contains("PlatfromInfoWindow/root/content/ScrollList/1/root/name: E-mail", log);
        }

        [Fact]
        public void TheChosenLanguageGivesTheTexts()
        {
            // Picks the first language item, then closes settings and PlayerInfoWindow and opens
            // the portrait again. The asserts read the labels from this reopened window, in the
            // chosen language.
            string log = StartFixture.Play("hero", Portrait, Settings, "MainViewSettingWindow/root/ButtonRoot/button_SelectLang", "SelectLangWindow?",
                "SelectLangWindow/Window#/ScrollList/Grid/Item(Clone)", "MainViewSettingWindow/root/Background/closeBtn/close", "PlayerInfoWindow/Window#/closeBtn", Portrait, "PlayerInfoWindow?");

            Assert.Contains("SelectLangWindow/Window#/ScrollList/Grid/Item(Clone): 中文", log);
            Assert.Contains("Start: window open: TS_SwitchLangPage", log);
            Assert.Contains("PlayerInfoWindow/Window#/Lord/Info/Sld_Exp/Lbl_Lv: 等级5", log);
            Assert.Contains("PlayerInfoWindow/Window#/Lord/BtnPanel/Btn_Vip/Txt_Vip: 贵族 0", log);
        }

        [Fact]
        public void TheMusicIsSwitchedOff()
        {
            // The finally block puts music back on even when the assert fails, so the setting does
            // not carry into other runs.
            try
            {
                // The log is not needed. The outcome is read from PlayerPrefsManager after the
                // toggle is pressed once.
                StartFixture.Play("hero", Portrait, Settings, "MainViewSettingWindow/root/ButtonRoot/button_SystemOption", "SystemOptionWindow/Window#/Music/Toggle");

                Assert.Equal(0, PlayerPrefsManager.Instance.GetMusic());
            }
            finally
            {
                PlayerPrefsManager.Instance.SetMusic(1);
            }
        }

        [Fact]
        public void APatrolReportIsSharedToTheWorldNotPrivatelyToNoOne()
        {
            const string Share = "BattleReportShareWindow/root/";
            // The scout profile's mail list holds patrol reports. Report row 1 is shared: private
            // first, which is refused and its pop-up closed, then to the world with text.
            string log = StartFixture.Play("scout", MailButton, "MailView?", "MailView/Window#/Scroll/1", "BattleReportWindow?",
                "BattleReportWindow/Window#/Panel/LookForReport/upPanel/BtnGrid/BtnShare", Share + "Tab/Toggle_4", Share + "Btn_Share", "PopWindow/root/Op/Btn_Sure",
                Share + "Tab/Toggle_1", Share + "InputField=Stonebridge is quiet", Share + "Btn_Share", "TS_MainPage?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("MailView/Window#/Scroll/0/Root/Content/Text: Patrol: Lv.2 Town", log);
            Assert.Contains("MailView/Window#/Scroll/1/Root/Content/Text: Patrol: Lv.1 Town", log);
            // The report's head line carries the town's level, its name in color and a coordinate
            // link.
            Assert.Contains("LookForReport/ThemeRoot/Coord: The patrol of Lv.1 Town <color=#ffa348ff>Stonebridge</color> <a href=(88,92)>", log);
            Assert.Contains("ResourcePrefab(Clone)/Value: 300", log);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: Choose a player to share with first.", log);
            // Exactly one bare /game/chat request: the refused private share sent none.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "(?m)request /game/chat\\r?$"));
            Assert.Contains("Lbl_Content(Clone): The report is shared.", log);
            // The report's head is taken off the line the server sends back.
            Assert.Contains(ChatPreview + "msg2/content: Stonebridge is quiet", log);
        }

        /// <summary>
        /// With the raider profile, the first mail's list title names the attacked building.
        /// </summary>
        [Fact]
        public void AReportOfAnAttackOnAPlayersBuildingIsTitledWithTheBuilding()
        {
            string log = StartFixture.Play("raider", MailButton, "MailView?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("MailView/Window#/Scroll/0/Root/Content/Text: Attack on Storehouse", log);
        }

        /// <summary>
        /// Opens the guild tab of the rank list and reads it under the first top tab, then under
        /// the second, and then opens row 1. A second play with the loner profile checks the self
        /// line for a player with no guild.
        /// </summary>
        [Fact]
        public void TheRankListsGuildsTabRanksTheGuildsByLevelAndPowerAndOpensOne()
        {
            const string Rank = "RankListWindow/Window#/";
            string log = StartFixture.Play("hero", Portrait, "PlayerInfoWindow/Window#/Lord/BtnPanel/Btn_RankList", Rank + "RightPageTagPref/1/UnSelect", "RankListWindow?",
                Rank + "TopPageTagPref/1/UnSelect", "RankListWindow?", Rank + "GridViewNode/RankView/1/BG", "ArmyGroupInfoWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(Rank + "TopPageTagPref/0/Select/Text: Level", log);
            Assert.Contains("SelfRankInfo: Guilds rank: <color=#73fb3eff>3</color>", log);
            // (?s) lets .* cross lines. The \r?\n after each value keeps "5" from also matching a
            // longer number, and the row order is held to Grey Owls before Silver Hawks.
            Assert.Matches("(?s)RankView/0/SecondWriting: Grey Owls.*RankView/0/FifthWriting: 5\\r?\\n.*RankView/1/SecondWriting: Silver Hawks.*RankView/1/FifthWriting: 4\\r?\\n", log);
            // Row 1's fifth column is logged with the power value once the second top tab is
            // shown.
            Assert.Contains(Rank + "GridViewNode/RankView/1/FifthWriting: 61000", log);
            // Pressing row 1 opens that guild's info window.
            Assert.Contains("ArmyGroupInfoWindow/root/InfoRoot/SociatyName/Text: Silver Hawks", log);

            // Reassigning log means the asserts that follow read only the loner play.
            log = StartFixture.Play("loner", Portrait, "PlayerInfoWindow/Window#/Lord/BtnPanel/Btn_RankList", Rank + "RightPageTagPref/1/UnSelect", "RankListWindow?");
            Assert.Contains("SelfRankInfo: Guilds rank: Not in a guild", log);
        }

        [Fact]
        public void AReportsStatisticsReRunItsBattle()
        {
            // Opens the scout's third mail, a monster fight report, then its statistics. The
            // statistics request the recorded playback from the server.
            const string Report = "ReadMailForTeamReportWindow/root/content/WinOrFailView/Viewport/content/";
            const string Heroes = "BattleReportStatisticsWindow/Window#/HeroPanel/ScrollList_my/";
            string log = StartFixture.Play("scout", MailButton, "MailView?", "MailView/Window#/Scroll/2", "ReadMailForTeamReportWindow?",
                Report + "winOrFail/timeAndDescribe/btnPanel/statisticalBtn", "BattleReportStatisticsWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("MailView/Window#/Scroll/2/Root/Content/Text: Monster fight, Lv.1", log);
            // The assert stops after "at ", so the rest of the description is not pinned.
            Assert.Contains(Report + "winOrFail/timeAndDescribe/describe: You beat the Lv.1 <color=#ffa348ff>Bandits</color> at ", log);
            // The troop bar reads 0 out of the full strength.
            Assert.Contains(Report + "reportContent/ItemContent/ReportItem(Clone)/Panel/upcontent/rightpanel/bingli/Bar/num: 0/2700", log);
            Assert.Contains("request /game/report/get_playback_detail", log);
            // Each hero's figures come from the recorded battle run again, both sides.
            Assert.Contains(Heroes + "0/left/text/shanghai/text: 2811", log);
            Assert.Contains(Heroes + "1/left/text/shanghai/text: 1764", log);
            Assert.Contains(Heroes + "0/right/text/chenshoushanghai/text: 3777", log);
            Assert.Contains("BattleReportStatisticsWindow/Window#/Background/bg_name2/Name: Bandits", log);
        }

        [Fact]
        public void AReportSharedInChatOpensFromItsLineButNotOnceItsOwnerDeletedIt()
        {
            const string Line = "ChatWindow/root/content/ScrollList/{0}/otherPanel/infoPanel/content/originalPanel/value";
            const string Report = "BattleReportWindow/Window#/Panel/LookForReport/";
            string log = StartFixture.Play("reader", ChatBar, "ChatWindow?", string.Format(Line, 1), "PopWindow/root/Op/Btn_Sure", string.Format(Line, 0), "BattleReportWindow?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains(string.Format(Line, 0) + ": Riverford is quiet", log);
            Assert.Contains(string.Format(Line, 1) + ": Stonebridge too", log);
            Assert.Contains("error reply: report_not_exist", log);
            Assert.Contains("pop-up: PopWindow/root/Lbl_Content: The report is no longer kept.", log);
            // The report's kind and title come with it: the patrol panel shows its town and awards.
            string report = log.Substring(log.LastIndexOf("request /game/report/get_report_detail"));
            Assert.Contains(Report + "ThemeRoot/Coord: The patrol of Lv.2 Town <color=#ffa348ff>Riverford</color>", report);
            Assert.Contains(Report + "AwardScroll/ResourcePanel/ResourceGrid/ResourcePrefab(Clone)/Value: 500", report);
            Assert.Contains(Report + "AwardScroll/ResourcePanel/ResourceGrid/ResourcePrefab(Clone)/Value: 300", report);
        }

        [Fact]
        public void ACityAwardMailsRankingStartsAtRankOneWhenThePlayerIsNotInIt()
        {
            // Only boots to login. The ranking is fed straight into RankModel, not played through
            // the UI.
            StartFixture.BootToLogin();
            // The server type is the key under which the parsed data is stored, and the same value
            // is used to read it back.
            int type = GameUtils.RankTypeSConvertToServerType(RankType.AtkCityAwardMail, RankPersonalReferType.AtkCityHurtValue);
            // Each entry is an ErlArray of three strings. Two entries are given, and none of them
            // is the player.
            RankModel.Inst.ParseAtkCityAwardMailRankData(type, new ErlArray(new ErlType[] {
                new ErlArray(new ErlType[] { new ErlString("900001"), new ErlString("Brenna"), new ErlString("60") }),
                new ErlArray(new ErlType[] { new ErlString("900002"), new ErlString("Aldo"), new ErlString("40") }) }));

            // The result still holds both entries, with the first parsed one at index 0, even
            // though the player is not among them.
            var ranks = RankModel.Inst.GetAtkCityAwardRankData(type, 1, 100);
            Assert.Equal(2, ranks.Count);
            Assert.Equal("Brenna", ((AtkCityAwardRankData)ranks[0]).PlayerName);
        }
    }
}
