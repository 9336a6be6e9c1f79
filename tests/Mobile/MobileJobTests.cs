using System;
using System.Linq;
using Xunit;
using static Tests.Mobile.MobilePlayer;

namespace Tests.Mobile
{
    /// <summary>The mobile build's jobs, a few to a Player process of their own, each started from the login as a user does.</summary>
    public class MobileJobTests
    {
        /// <summary>The banners turn by themselves: three in a row tapped (a link's page closed), so a page banner (the shop's or the tourneys') is among them.</summary>
        const string Banners = "click LobbyBanner/WebViewButton\nclick UIPopupWebViewBanner/CloseButton\nclick LobbyBanner/NextButton\nwait 1\n"
                               + "click LobbyBanner/WebViewButton\nclick UIPopupWebViewBanner/CloseButton\nclick LobbyBanner/NextButton\nwait 1\n"
                               + "click LobbyBanner/WebViewButton\nclick UIPopupWebViewBanner/CloseButton\nwait 1\n";

        /// <summary>From the open tourney info: its register button, then the register popup with chips (a ticket comes picked first).</summary>
        const string RegisterWithChips = "click UIPopupTourneyInfo/TourneyRegistrationView/RegistrationButton\nwait 2\ntoggle CashToggle\nclick UIPopupTourneyRegister/RegisterButton\n";

        /// <summary>The lobby shows the hero and the balance, and its five tabs bring up the shop, tourney, buddy and private table pages.</summary>
        [Fact]
        public void LobbyShowsTheHeroAndEachTabItsPage()
        {
            var output = Run(LogIn + "show\nclick Tab1\nwait 1\nshow\nclick Tab2\nwait 1\nshow\nclick Tab3\nwait 1\nshow\nclick Tab4\nwait 1\nshow\n");
            Assert.Contains("UserInfo/NameText: Alice", Screen(output, 0));
            Assert.Contains("Balances/ChipText: 100K", Screen(output, 0));
            Assert.Contains("ItemNameText: 10,000 Chips", Screen(output, 1));
            Assert.Contains("BrandNameText: Daily Freeroll", Screen(output, 2));
            Assert.Contains("NickNameText: Bob", Screen(output, 3));
            Assert.Contains("TableNameText: Alice Home Game", Screen(output, 4));
            Assert.DoesNotContain("BrandNameText", Screen(output, 4));
        }

        /// <summary>A new account signs up, logs in and is asked its nickname and avatar (two along the list); once set, the lobby gets its data (the tourney list) and shows the avatar.</summary>
        [Fact]
        public void ANewAccountSetsItsNicknameAndAvatarAndGetsTheLobby()
        {
            var mail = "m" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            var output = Run("wait 8\nclick NewAccountButton\nwait 1\ntype EmailField " + mail + "\ntype PasswordField abc12345\ntype ConfirmPasswordField abc12345\nwait 1\nclick OkButton\nwait 3\n"
                             + "click OkButton\nwait 1\ntype InputFieldPassword abc12345\nclick LoginButton\nwait 5\nshow\nclick AvatarScrollView/NextButton\nwait 1\nclick AvatarScrollView/NextButton\nwait 1\n"
                             + "type NickNameField Neoman\nclick ApplyButton\nwait 3\nclick Tab2\nwait 1\nshow\nclick Tab0\nwait 1\nshow\n");
            Assert.Contains("popup UIPopupPersonalSetting", Screen(output, 0));
            Assert.Contains("NickNameField/Error: The nickname must be 4 to 12 characters long.", Screen(output, 0));
            Assert.DoesNotContain("popup UIPopupPersonalSetting", Screen(output, 1));
            Assert.Contains("BrandNameText: Daily Freeroll", Screen(output, 1));
            Assert.Contains("UserInfo/AvatarImage: Avatar1", Screen(output, 0));
            Assert.Contains("UserInfo/AvatarImage: Avatar3", Screen(output, 2));
        }

        /// <summary>
        /// The cash list, a 9-seat table joined with its buy-in and a hand played (folded); the table menu's last hand and hand
        /// rows, then a second table added from the menu: both tables open.
        /// </summary>
        [Fact]
        public void CashTableBuyInHandLastHandAndASecondTable()
        {
            var output = Run(LogIn + "click HoldemButton\nwait 2\nshow\nclick HoldemTableMediator/MacauTableScrollView/TargetObject_1/JoinButton\nwait 3\nclick OkButton\nwait 12\nshow\n"
                             + "click Fold\nwait 6\nclick GameTableMenu/LsstHandButton\nwait 2\nshow\nclick UIPopupHandHistory/_closeButton\nclick GameTableMenu/AddTableButton\nwait 2\n"
                             + "click HoldemTableMediator/MacauTableScrollView/TargetObject_2/JoinButton\nwait 3\nclick OkButton\nwait 3\nshow\n");
            Assert.Contains("TargetObject_1/TableName: NL Hold'em 5/10 1", Screen(output, 0));
            Assert.Contains("MainHud_Hero_9/NickName: Alice", Screen(output, 1));
            Assert.Contains("ActionButtonView/Fold", Screen(output, 1));
            Assert.Contains("popup UIPopupHandHistory", Screen(output, 2));
            Assert.Contains("UIPopupHandHistory/_tableName: NL Hold'em 5/10 1", Screen(output, 2));
            Assert.Contains("TargetObject_0/WinnerNickName", Screen(output, 2));
            Assert.Contains("Tab0/OpenedTableButton(Clone)/TableName: NL Hold'em 5/10 1", Screen(output, 3));
            Assert.Contains("Tab1/OpenedTableButton(Clone)/TableName: NL Hold'em 1/2 1", Screen(output, 3));
        }

        /// <summary>The mobile table's menu: user info, loss limits, time alarm, shop and options open their popups; leave table asks, then leaves (the regulation on, which shows the loss-limit and time-alarm buttons).</summary>
        [Fact]
        public void TableMenuOpensItsPopupsAndLeavesTheTable()
        {
            var output = Run(LogIn + "click HoldemButton\nwait 2\nclick HoldemTableMediator/MacauTableScrollView/TargetObject_1/JoinButton\nwait 3\nclick OkButton\nwait 3\n"
                             + "click GameTableMenu/UserInfoButton\nclick RegulationButtons/LossLimitsButton\nclick RegulationButtons/AlrimiButton\nclick GameTableMenu/GoShopButton\nclick GameTableMenu/OptionButton\nwait 1\nshow\n"
                             + "click GameTableMenu/LeaveTableButton\nwait 1\nclick SystemAlert(Clone)/OkButton\nwait 3\nshow\n", "", "POKER_ENABLE_REGULATION=true");
            foreach (var popup in new[] { "UIPopupProfile", "UIPopupLossLimits", "UIPopupTimeAlrimi", "UIPopupShop", "UIPopupOption" })
                Assert.Contains("popup " + popup, Screen(output, 0));
            Assert.Contains("_lossLimitsView/OneDayLimitValueChargeNum: 100K", Screen(output, 0));
            Assert.Single(Screen(output, 0).Split('\n'), l => l.EndsWith("ItemNameText: 10,000 Chips"));
            Assert.Contains("popup UIPopupGameTableMain", Screen(output, 0));
            Assert.DoesNotContain("popup UIPopupGameTableMain", Screen(output, 1));
        }

        /// <summary>
        /// The tourney page: a tourney's info, registered with chips (its player count goes up), then unregistered; then a
        /// heads-up tourney played to its end, raising the pot at each turn (the raise bar's pot button), else calling or checking.
        /// </summary>
        [Fact]
        public void TourneyInfoRegisterUnregisterAndOnePlayedToItsEnd()
        {
            const int turns = 45;
            var play = string.Concat(Enumerable.Repeat("click ActionButtonView/Raise\nclick PotBy100PerButton\nclick ActionButtonView/Raise\nclick ActionButtonView/Call\nclick ActionButtonView/Check\nwait 2\nshow\n", turns));
            var output = Run(LogIn + "click Tab2\nwait 1\nclick TargetObject_4/DetailButton\nwait 2\nshow\n" + RegisterWithChips + "wait 2\nshow\nclick UIPopupTourneyInfo/TourneyRegistrationView/UnregistrationButton\nwait 2\nshow\n"
                             + "click UIPopupTourneyInfo/CloseButton\nclick TargetObject_2/DetailButton\nwait 2\n" + RegisterWithChips + "wait 1\nclick UIPopupTourneyInfo/CloseButton\nwait 8\n" + play + "wait 20\nshow\n");
            Assert.Contains("TourneyInfoView/NameText: Hourly Turbo", Screen(output, 0));
            Assert.Contains("TargetObject_4/PlayersText: 1", Screen(output, 1));
            Assert.Contains("Button UIPopupTourneyInfo/TourneyRegistrationView/UnregistrationButton", Screen(output, 1));
            Assert.Contains("TargetObject_4/PlayersText: 0", Screen(output, 2));
            Assert.Contains("UIPopupTourneyInfo/TourneyRegistrationView/RegistrationButton", Screen(output, 2));
            Assert.Contains("OpenedTableButton(Clone)/TableName: Heads-Up Sprint", Screen(output, 3));
            Assert.Matches("MessageText: (You won the tournament|You finished 2nd)", output);
            Assert.Contains("popup UIPopupLobby", Screen(output, 3 + turns));
            Assert.DoesNotContain("popup UIPopupGameTableMain", Screen(output, 3 + turns));
        }

        /// <summary>
        /// Private tables: one created at the default seven seats with a camera picture, cropped, as its cover, a search (typed with
        /// Return, then the button: the first reply comes before the page has switched to search and is dropped), the new table's
        /// detail from its row, entered (seven seats), and its host settings beside the table; then the practice table with its buy-in.
        /// </summary>
        [Fact]
        public void PrivateTablesCreateSearchDetailHostSettingsAndPractice()
        {
            var output = Run(LogIn + "click Tab4\nwait 2\nclick PrivateListView/CreateButton\nwait 2\nclick PrivateTableSetting(Clone)/CameraButton\nwait 2\n"
                             + "click ImageReuseComponent/TargetObject_0\nwait 1\nclick UIPopupTakePicture/View/CameraButton\nwait 1\nshow\nclick _imageCroppingView/ApplyButton\nwait 1\ntype PrivateTableSetting(Clone)/TitleInput Friday Club\n"
                             + "click PrivateTableSetting(Clone)/CloseAndCreateButton\nwait 3\nshow\ntype PrivateListView/SearchInput Invite\nwait 1\nclick PrivateListView/SearchButton\nwait 2\nshow\n"
                             + "click PrivateListView/SearchCancelButton\nwait 2\nclick NormalListView/TargetObject_1\nwait 2\nshow\nclick View/BlueButton\nwait 4\n"
                             + "click GameTableScrollButtonView/LeftMenuButton\nwait 2\nshow\nclick GameTableMenu/GoHomeButton\nwait 2\nclick Tab0\nwait 1\nclick Home/DumpTableButton\nwait 6\nshow\n");
            Assert.Contains("popup UIPopupImageCropping", Screen(output, 0));
            Assert.Contains("TableNameText: Friday Club", Screen(output, 1));
            Assert.Contains("TargetObject_0/TableNameText: Bob Invite Table", Screen(output, 2));
            Assert.DoesNotContain("TableNameText: Friday Club", Screen(output, 2));
            Assert.Contains("popup UIPopupPrivateTableDetail", Screen(output, 3));
            Assert.Contains("View/TitleText: Friday Club", Screen(output, 3));
            Assert.Contains("Table/_titleText: Friday Club", Screen(output, 4));
            Assert.Contains("Seat6/HasNotPlayer", Screen(output, 4));
            Assert.Contains("PrivateTableSetting(Clone)/TitleInput: Friday Club", Screen(output, 4));
            Assert.Contains("Table/_titleText: Practice table", Screen(output, 5));
            Assert.Contains("popup UIPopupBuyIn", Screen(output, 5));
        }

        /// <summary>
        /// Buddies: a request accepted, a player found among the online players and opened, a buddy's chat from its row, and
        /// chips donated from the buddy's profile (its avatar).
        /// </summary>
        [Fact]
        public void BuddiesAcceptSearchChatAndDonate()
        {
            var output = Run(LogIn + "click Tab3\nwait 2\nclick BuddyListView/WaitingForAcceptButton\nwait 2\nclick TargetObject_0/AcceptButton\nwait 2\n"
                             + "click UIPopupWaitingForAcceptBuddy/View/BackButton\nwait 1\nshow\nclick BuddyListView/AddBuddyButton\nwait 2\ntype View/SearchInput Car\nwait 2\nclick Player0\nwait 2\nshow\n"
                             + "click UIPopupOtherProfile/View/CloseButton\nclick UIPopupOnlinePlayers/View/BackButton\nwait 1\nclick NormalListView/TargetObject_0\nwait 2\nshow\n"
                             + "click _buddyChattingView/BackButton\nwait 1\nclick NormalListView/TargetObject_0/AvatarImage\nwait 2\nclick View/DonateChipsButton\nwait 2\n"
                             + "type View/DonateInputField 500\nclick UIPopupDonateChips/View/OkButton\nwait 1\nshow\nclick SystemAlert(Clone)/OkButton\nwait 2\nshow\n");
            Assert.Contains("BuddyListView/BuddyCountText: 2/100", Screen(output, 0));
            Assert.Contains("TargetObject_1/NickNameText: Dave", Screen(output, 0));
            Assert.Contains("Player0/NickNameText: Carol", Screen(output, 1));
            Assert.Contains("View/UserNameText: Carol", Screen(output, 1));
            Assert.Contains("popup UIPopupBuddyChatting", Screen(output, 2));
            Assert.Contains("_messageText: Good game, you *****!", Screen(output, 2));
            Assert.Contains("MessageText: Give 500 to Bob?", Screen(output, 3));
            Assert.DoesNotContain("popup UIPopupDonateChips", Screen(output, 4));
        }

        /// <summary>
        /// From the home page: a gift taken, a page banner opening its page (shop or tourney, the shop beside either), a ruby exchange bought there, the
        /// profile's message set in the personal settings, the password changed in the options, and logout (the quit prompt,
        /// confirmed: the app ends).
        /// </summary>
        [Fact]
        public void HomeGiftBannerShopProfileMessageOptionsAndLogout()
        {
            var output = Run(LogIn + "click Home/GiftButton\nwait 2\nclick TargetObject_0/TakeoutButton\nwait 2\nshow\nclick UIPopupGift/View/ButtonClose\n"
                             + Banners + "show\nclick Tab1\nwait 1\nclick ShopItem\nwait 1\nclick View/ButtonOk\nwait 2\nshow\n"
                             + "click UIPopupPurchaseMsg/_buttonOk\nclick Tab0\nwait 1\nclick UserInfo/Button\nwait 2\nclick View/ButtonEdit\nwait 2\ntype View/SelfIntroductionField Hello tables\n"
                             + "click View/ApplyButton\nwait 2\nclick UIPopupProfile/View/ButtonClose\nclick UserInfo/Button\nwait 2\nshow\nclick UIPopupProfile/View/ButtonClose\n"
                             + "click Home/OptionButton\nwait 1\nclick View/ChangePasswordButton\nwait 1\ntype View/CurrentPasswordField alice123\ntype View/NewPasswordField alice456\n"
                             + "type View/ConfirmPasswordField alice456\nwait 1\nclick UIPopupChangePassword/View/OkButton\nwait 2\nshow\nclick SystemAlert(Clone)/OkButton\nwait 1\n"
                             + "click View/LogoutButton\nwait 1\nshow\nclick SystemAlert(Clone)/OkButton\nwait 2\nshow\n");
            Assert.Contains("Balances/ChipText: 105K", Screen(output, 0));
            Assert.Matches("ItemNameText: 10,000 Chips|BrandNameText: Daily Freeroll", Screen(output, 1));
            Assert.DoesNotContain("Home/GiftButton", Screen(output, 1));
            Assert.Contains("UIPopupPurchaseMsg/_textDesc: Exchange complete.", Screen(output, 2));
            Assert.Contains("Balances/ChipText: 155K", Screen(output, 2));
            Assert.Contains("View/SelfIntroduction: Hello tables", Screen(output, 3));
            Assert.Contains("SystemAlert(Clone)/MessageText: Your password has been changed.", Screen(output, 4));
            Assert.Contains("SystemAlert(Clone)/MessageText: Quit the game?", Screen(output, 5));
            Assert.Equal(7, ("\n" + output).Split("\nscene ").Length);
        }

        /// <summary>An account under 100 chips takes its free chips from the home page, and the button goes.</summary>
        [Fact]
        public void FreeChipsFromTheHomePage()
        {
            var output = Run("wait 8\ntype InputFieldId frank\ntype InputFieldPassword frank123\nclick LoginButton\nwait 5\nshow\nclick Home/FreeChipButton\nwait 3\nshow\n");
            Assert.Contains("Home/FreeChipButton", Screen(output, 0));
            Assert.Contains("Balances/ChipText: 1.05K", Screen(output, 1));
            Assert.DoesNotContain("FreeChipButton", Screen(output, 1));
        }

        /// <summary>A newer version is offered, not required: its Download (OK) goes to the download, its No (Cancel) on to the login.</summary>
        [Theory]
        [InlineData("OkButton", "SceneSplash", "_patchDownloader/ButtonInstall")]
        [InlineData("CancelButton", "SceneLogin", "LoginScene/LoginButton")]
        public void TheOfferedUpgradesDownloadGoesToTheDownloadAndNoToTheLogin(string button, string scene, string shown)
        {
            var output = Run("wait 8\nshow\nclick SystemAlert(Clone)/" + button + "\nwait 5\nshow\n", "", "POKER_LATEST_APP_VERSION=1.1");
            Assert.Contains("MessageText: A new version is available.", Screen(output, 0));
            Assert.StartsWith(scene, Screen(output, 1));
            Assert.Contains(shown, Screen(output, 1));
        }

        /// <summary>The offered upgrade's Download opens the store page; the install button then shown opens it again.</summary>
        [Fact]
        public void TheInstallButtonOpensTheStorePageAgain()
        {
            var output = Run("wait 8\nclick SystemAlert(Clone)/OkButton\nwait 5\nclick _patchDownloader/ButtonInstall\nwait 1\n", "", "POKER_LATEST_APP_VERSION=1.1");
            var opened = output.Split('\n').Where(l => l.StartsWith("open ")).ToList();
            Assert.Equal(2, opened.Count);
            Assert.EndsWith("/download", opened[1]);
        }

        /// <summary>Four tables open (watched), then a tourney that starts at once: the max-table popup asks which to close, and the tourney takes its place.</summary>
        [Fact]
        public void ATourneyAtTheTableLimitAsksWhichTableToClose()
        {
            var join = "click CancelButton\nwait 1\nclick GameTableMenu/AddTableButton\nwait 2\n";
            var output = Run(LogIn + "click HoldemButton\nwait 2\nclick HoldemTableMediator/MacauTableScrollView/TargetObject_0/JoinButton\nwait 2\n" + join
                             + "click HoldemTableMediator/MacauTableScrollView/TargetObject_1/JoinButton\nwait 2\n" + join + "click HoldemTableMediator/MacauTableScrollView/TargetObject_2/JoinButton\nwait 2\n" + join
                             + "click OmahaToggle\nwait 1\nclick OmahaTableMediator/MacauTableScrollView/TargetObject_0/JoinButton\nwait 2\nclick CancelButton\nwait 1\nclick GameTableMenu/GoHomeButton\nwait 2\n"
                             + "click UIPopupMacauLobby/CloseButton\nclick Tab2\nwait 1\nclick TargetObject_2/DetailButton\nwait 2\n" + RegisterWithChips + "wait 1\nclick UIPopupTourneyInfo/CloseButton\nwait 8\nshow\nclick View/Table0\nwait 5\nshow\n");
            Assert.Contains("popup UIPopupMaxTable", Screen(output, 0));
            Assert.Contains("Table0/Label: 25/50 Hold'em", Screen(output, 0));
            Assert.Contains("Table3/Label: 10/20 Omaha", Screen(output, 0));
            Assert.Contains("OpenedTableButton(Clone)/TableName: Heads-Up Sprint", Screen(output, 1));
            Assert.DoesNotContain("TableName: NL Hold'em 25/50 1", Screen(output, 1));
        }

        /// <summary>After a hand, the table menu's full hand list opens a replay; closing the menu closes the full list.</summary>
        [Fact]
        public void TheFullHandListClosesWithTheTableMenu()
        {
            var output = Run(LogIn + "click HoldemButton\nwait 2\nclick HoldemTableMediator/MacauTableScrollView/TargetObject_1/JoinButton\nwait 3\nclick OkButton\nwait 12\nclick Fold\nwait 6\n"
                             + "click GameTableMenu/HandHistoryShowAll\nwait 1\nclick HandHistoryFullList/TargetObject_0/InfoButton\nwait 2\nshow\nclick UIPopupHandHistory/_closeButton\n"
                             + "click GameTableMenu/OpenTableMenuButton\nwait 1\nclick HandHistoryFullList/TargetObject_0/InfoButton\nwait 2\nshow\n");
            Assert.Contains("popup UIPopupHandHistory", Screen(output, 0));
            Assert.DoesNotContain("popup UIPopupHandHistory", Screen(output, 1));
            Assert.Contains("no active click target named HandHistoryFullList/TargetObject_0/InfoButton", output);
        }

        /// <summary>A cash table's chat page shows the chat, not a private or tourney table's info or settings.</summary>
        [Fact]
        public void ACashTablesChatPageHasNoPrivateOrTourneyInfo()
        {
            var output = Run(LogIn + "click HoldemButton\nwait 2\nclick HoldemTableMediator/MacauTableScrollView/TargetObject_1/JoinButton\nwait 3\nclick OkButton\nwait 3\n"
                             + "click GameTableScrollButtonView/ChattingButton\nwait 2\nshow\n");
            Assert.Contains("ChattingView/SendButton", Screen(output, 0));
            Assert.DoesNotContain("GameTablePrivateInfo", Screen(output, 0));
            Assert.DoesNotContain("GameTableTourneyInfo", Screen(output, 0));
            Assert.DoesNotContain("TitleInput", Screen(output, 0));
        }

        /// <summary>An invitation accepted from the table's detail, then the table entered as a member: the side menu lists the members.</summary>
        [Fact]
        public void AMemberEntersAPrivateTable()
        {
            var output = Run(LogIn + "click Tab4\nwait 2\nclick NormalListView/TargetObject_2\nwait 2\nclick View/BlueButton\nwait 2\nclick NormalListView/TargetObject_2\nwait 2\n"
                             + "click View/BlueButton\nwait 4\nclick GameTableScrollButtonView/LeftMenuButton\nwait 2\nshow\n");
            Assert.Contains("Table/_titleText: Bob Friday Game", Screen(output, 0));
            Assert.Contains("GameTablePrivateInfo/TitleText: Bob Friday Game(2 players)", Screen(output, 0));
            Assert.Contains("Profile0/NickNameText: Bob", Screen(output, 0));
            Assert.Contains("Profile1/NickNameText: Alice", Screen(output, 0));
        }

        /// <summary>Register with chips pays the fee (Hourly Turbo, 100 + 10), unregistering gives it back, and with the ticket (picked first) no chips go.</summary>
        [Fact]
        public void RegisterWithChipsPaysTheFeeAndWithTheTicketNone()
        {
            var output = Run(LogIn + "click Tab2\nwait 1\nclick TargetObject_4/DetailButton\nwait 2\n" + RegisterWithChips + "wait 2\nshow\nclick UIPopupTourneyInfo/TourneyRegistrationView/UnregistrationButton\nwait 2\n"
                             + "click UIPopupTourneyInfo/TourneyRegistrationView/RegistrationButton\nwait 2\nshow\nclick UIPopupTourneyRegister/RegisterButton\nwait 2\nshow\n");
            Assert.Contains("Balances/ChipText: 99.89K", Screen(output, 0));
            Assert.Contains("UIPopupTourneyRegister/TicketToggle: on", Screen(output, 1));
            Assert.Contains("UIPopupTourneyRegister/CashToggle: off", Screen(output, 1));
            Assert.Contains("Balances/ChipText: 100K", Screen(output, 2));
            Assert.Contains("Button UIPopupTourneyInfo/TourneyRegistrationView/UnregistrationButton", Screen(output, 2));
        }

        /// <summary>The tourney info's tabs, one at a time: the payouts, the players (the bot in Heads-Up Sprint) and the levels.</summary>
        [Fact]
        public void TourneyInfoTabsListPayoutsPlayersAndLevels()
        {
            var output = Run(LogIn + "click Tab2\nwait 1\nclick TargetObject_2/DetailButton\nwait 2\ntoggle TogglePayouts\nwait 1\nshow\ntoggle TogglePlayers\nwait 1\nshow\ntoggle ToggleStructure\nwait 1\nshow\n");
            Assert.Contains("UIPopupTourneyInfo/ToggleDescription: off", Screen(output, 0));
            Assert.Contains("TargetObject_0/Rank: 1", Screen(output, 0));
            Assert.Contains("TargetObject_0/Player: Robo", Screen(output, 1));
            Assert.Contains("UIPopupTourneyInfo/TogglePayouts: off", Screen(output, 1));
            Assert.Contains("TargetObject_0/Blinds: 10/20", Screen(output, 2));
        }

        /// <summary>Registered, then a new login (a second run on the same stand-in): the tourney shows Unregister, which gives the fee back.</summary>
        [Fact]
        public void ARegistrationOutlivesANewLoginAndIsUnregistered()
        {
            string server, platform;
            using (Player.Host.StartStandIn(out server, out platform))
            {
                var options = "--server " + server + " --platform " + platform;
                var open = LogIn + "click Tab2\nwait 1\nclick TargetObject_4/DetailButton\nwait 2\n";
                Run(open + RegisterWithChips + "wait 2\n", options);
                var output = Run(open + "show\nclick UIPopupTourneyInfo/TourneyRegistrationView/UnregistrationButton\nwait 2\nshow\n", options);
                Assert.Contains("Button UIPopupTourneyInfo/TourneyRegistrationView/UnregistrationButton", Screen(output, 0));
                Assert.Contains("Balances/ChipText: 99.89K", Screen(output, 0));
                Assert.Contains("Balances/ChipText: 100K", Screen(output, 1));
            }
        }

        /// <summary>The session drops (a second login of the account) and the client logs in again by itself: the completed tourney is still listed.</summary>
        [Fact]
        public void ACompletedTourneyIsListedAfterTheSessionLogsInAgain()
        {
            string server, platform;
            using (Player.Host.StartStandIn(out server, out platform))
            {
                var options = "--server " + server + " --platform " + platform;
                var first = System.Threading.Tasks.Task.Run(() => Run(LogIn + "click Tab2\nwait 40\nshow\n", options));
                System.Threading.Thread.Sleep(20000);
                Run(LogIn, options);
                Assert.Contains("BrandNameText: Saturday Deepstack", Screen(first.Result, 0));
            }
        }

        /// <summary>The host leaves her own private table and enters it again: the host settings beside it show her table again, and nothing fails.</summary>
        [Fact]
        public void TheHostLeavesHerPrivateTableAndEntersItAgain()
        {
            const string enter = "click Tab4\nwait 2\nclick NormalListView/TargetObject_3\nwait 2\nclick View/BlueButton\nwait 4\nclick GameTableScrollButtonView/LeftMenuButton\nwait 2\n";
            var output = Run(LogIn + enter + "click GameTableMenu/LeaveTableButton\nwait 3\n" + enter + "show\n");
            Assert.Contains("PrivateTableSetting(Clone)/TitleInput: Alice Home Game", Screen(output, 0));
            Assert.DoesNotContain("Exception", output);
        }
    }
}
