using GameLib;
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
        private const string MailButton = "TS_MainPage/MainView_HideNode/TS_MainButtomView/DownMoveNode/ChatView/Button";
        private const string SystemTab = "MailView/Window#/Tab/RightPageTagPref/1/UnSelect";

        /// <summary>Each run starts with the mail the server gives (the fixture's Shutdown keeps this model).</summary>
        public SocialTests()
        {
            MailModel.Instance.Dispose();
        }

        [Fact]
        public void MailIsListedByKindReadTakenAndDeleted()
        {
            string log = StartFixture.Play("hero", MailButton, SystemTab, "MailView?", "MailView/Window#/Scroll/0", "ReadMailWindow?",
                "ReadMailWindow/Window#/content/Scroll View/Viewport/Content/Panel/btnPanel/BtnGet",
                "MailView/Window#/Tab/RightPageTagPref/2/UnSelect", "MailView/Window#/Scroll/0", "ReadMailWindow/Window#/UpTitle/BtnDelet", "MailView?", "TS_MainPage?");

            Assert.Equal(0, StartFixture.LastExit);
            Assert.Contains("MailView/Window#/Scroll/0/Root/Content/Text: Supplies", log);
            Assert.Contains("MailView/Window#/Scroll/1/Root/Content/Text: A new season starts ...", log);
            Assert.Contains("Grid/CommonItem/nameBG/Text: Gold", log);
            Assert.Contains("ReadMailWindow/Window#/content/Scroll View/Viewport/Content/Content: Supplies for your city, commander.", log);
            Assert.Contains("Start: request /game/mail/take", log);
            Assert.Contains("ResTitleView/Res2/text_num: <color=#ffffffff>5500</color>", log);
            Assert.Contains("Start: request /game/mail/del_mails", log);
            Assert.Contains("MailView/Window#/CountBack/Count: 0/0", log);
        }

        [Fact]
        public void MailMarkedReadCountsAsReadAtOnce()
        {
            string log = StartFixture.Play("hero", MailButton, SystemTab, "MailView/Window#/Panel/BtnSelectAll", "MailView/Window#/Panel/BtnReaded", "MailView?");

            Assert.Contains("MailView/Window#/CountBack/Count: 0/2", log);
        }

        [Fact]
        public void MailWithAttachmentsOrNoneSelectedIsNotDeleted()
        {
            string log = StartFixture.Play("hero", MailButton, SystemTab, "MailView/Window#/Panel/BtnDelet", "MailView/Window#/Panel/BtnSelectAll", "MailView/Window#/Panel/BtnDelet", "MailView?");

            Assert.Contains("Lbl_Content(Clone): No mail is selected.", log);
            Assert.Contains("Lbl_Content(Clone): Take the attachments first: 1 selected mail still hold some.", log);
            Assert.DoesNotContain("/game/mail/del_mails", log);
            Assert.Contains("MailView/Window#/CountBack/Count: 1/2", log);
        }
    }
}
