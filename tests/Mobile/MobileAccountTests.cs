using Xunit;

namespace Tests.Mobile
{
    /// <summary>The mobile build's account jobs (gifts, shop, options, profile, notices) and buddy requests, each run a Player process of its own.</summary>
    public class MobileAccountTests
    {
        /// <summary>The hero takes a gift; in the shop a store purchase is answered unpaid and credits nothing, chips bought with rubies are credited; it changes its password, writes its message and is asked before it quits.</summary>
        [Fact]
        public void GiftStoreAndRubyPurchasePasswordMessageAndLogout()
        {
            var output = MobilePlayer.Run(MobilePlayer.LogIn + "click GiftButton\nwait 2\nclick TakeoutButton\nwait 2\nclick View/ButtonClose\nshow\n" +
                "click Tab1\nwait 1\nclick CurrencySimbolText\nwait 1\nclick View/ButtonOk\nwait 2\nshow\nclick SystemAlert(Clone)/OkButton\n" +
                "click ItemNameText\nwait 1\nclick View/ButtonOk\nwait 2\nshow\nclick _buttonOk\nclick Tab0\nwait 1\n" +
                "click OptionButton\nwait 1\nclick ChangePasswordButton\nwait 1\ntype CurrentPasswordField alice123\ntype NewPasswordField secret99\n" +
                "type ConfirmPasswordField secret99\nclick View/OkButton\nwait 2\nshow\nclick SystemAlert(Clone)/OkButton\nclick View/ButtonClose\n" +
                "click UserInfo/Button\nwait 1\nclick ButtonEdit\nwait 1\ntype SelfIntroductionField Hello there\nclick ApplyButton\nwait 1\n" +
                "click View/ButtonClose\nclick UserInfo/Button\nwait 2\nshow\nclick View/ButtonClose\nclick OptionButton\nwait 1\nclick LogoutButton\nshow\n", "--brand calmevik_glb");
            Assert.Contains("Balances/ChipText: 105K", MobilePlayer.Screen(output, 0));
            // A brand with store billing on Android (calmevik_glb): the store's tile goes to the billing stand-in.
            Assert.Contains("MessageText: BILLING_RESPONSE_RESULT_USER_CANCELED", MobilePlayer.Screen(output, 1));
            Assert.Contains("Balances/ChipText: 105K", MobilePlayer.Screen(output, 1));
            Assert.Contains("_textDesc: Exchange complete.", MobilePlayer.Screen(output, 2));
            Assert.Contains("Balances/ChipText: 155K", MobilePlayer.Screen(output, 2));
            Assert.Contains("MessageText: PasswordChangeComplete", MobilePlayer.Screen(output, 3));
            Assert.Contains("View/SelfIntroduction: Hello there", MobilePlayer.Screen(output, 4));
            Assert.Contains("MessageText: Quit the game?", MobilePlayer.Screen(output, 5));
        }

        /// <summary>A buddy request declined, one sent to a player found by name; at a table, the time alarm set in its menu, and its shop's notice.</summary>
        [Fact]
        public void BuddyRequestDeclinedAndSentThenTimeAlarmAndNotice()
        {
            var output = MobilePlayer.Run(MobilePlayer.LogIn + "click Tab3\nwait 1\nclick WaitingForAcceptButton\nwait 1\nclick TargetObject_1/DeclineButton\nwait 1\nshow\n" +
                "click View/BackButton\nclick AddBuddyButton\nwait 1\ntype SearchInput caro\nclick View/SearchButton\nwait 1\nclick Player0\nwait 1\n" +
                "click View/AddBuddyButton\nwait 1\nshow\nclick UIPopupOnlinePlayers/View/BackButton\n" +
                "click Tab0\nwait 1\nclick HoldemButton\nwait 2\nclick TargetObject_2/JoinButton\nwait 3\nclick UIPopupBuyIn/OkButton\nwait 2\n" +
                "click GameTableMenu/AlrimiButton\nwait 1\ntoggle View/Alrimi30Min\nclick UIPopupTimeAlrimi/View/OkButton\nwait 1\n" +
                "click GameTableMenu/AlrimiButton\nwait 1\nshow\nclick UIPopupTimeAlrimi/View/CloseButton\nclick GameTableMenu/GoShopButton\nwait 2\nshow\n");
            Assert.Contains("MessageText: Buddy Declined", MobilePlayer.Screen(output, 0));
            Assert.Contains("BuddyListView/WaitingCountText: 1", MobilePlayer.Screen(output, 0));
            Assert.Contains("MessageText: Request Buddy", MobilePlayer.Screen(output, 1));
            // The time alarm is set in the table's menu on the mobile build, and its shop opens with the shop's notice.
            Assert.Contains("View/Alrimi30Min: on", MobilePlayer.Screen(output, 2));
            Assert.Contains("UIPopupWebView/TitleText: Chips on sale", MobilePlayer.Screen(output, 3));
        }
    }
}
