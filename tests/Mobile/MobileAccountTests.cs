using Xunit;

namespace Tests.Mobile
{
    /// <summary>The mobile build's buddy requests, store purchase, time alarm and notices, in a Player process of their own (the rest of those jobs: MobileJobTests).</summary>
    public class MobileAccountTests
    {
        /// <summary>
        /// A buddy request declined, one sent to a player found by name; a store purchase (a brand with store billing on Android) answered
        /// unpaid by the billing stand-in, nothing credited; at a table, the time alarm set in its menu (the regulation on), and its shop's notice.
        /// </summary>
        [Fact]
        public void BuddyRequestsStorePurchaseTimeAlarmAndNotice()
        {
            var output = MobilePlayer.Run(MobilePlayer.LogIn + "click Tab3\nwait 1\nclick WaitingForAcceptButton\nwait 1\nclick TargetObject_1/DeclineButton\nwait 1\nshow\n" +
                "click View/BackButton\nclick AddBuddyButton\nwait 1\ntype SearchInput caro\nclick View/SearchButton\nwait 1\nclick Player0\nwait 1\n" +
                "click View/AddBuddyButton\nwait 1\nshow\nclick UIPopupOnlinePlayers/View/BackButton\n" +
                "click Tab1\nwait 1\nclick ShopItem/CurrencySimbolText\nwait 1\nclick View/ButtonOk\nwait 2\nshow\nclick SystemAlert(Clone)/OkButton\n" +
                "click Tab0\nwait 1\nclick HoldemButton\nwait 2\nclick TargetObject_2/JoinButton\nwait 3\nclick UIPopupBuyIn/OkButton\nwait 2\n" +
                "click RegulationButtons/AlrimiButton\nwait 1\ntoggle View/Alrimi30Min\nclick UIPopupTimeAlrimi/View/OkButton\nwait 1\n" +
                "click RegulationButtons/AlrimiButton\nwait 1\nshow\nclick UIPopupTimeAlrimi/View/CloseButton\nclick GameTableMenu/GoShopButton\nwait 2\nshow\n", "--brand calmevik_glb", "POKER_ENABLE_REGULATION=true");
            Assert.Contains("MessageText: Buddy request declined.", MobilePlayer.Screen(output, 0));
            Assert.Contains("BuddyListView/WaitingCountText: 1", MobilePlayer.Screen(output, 0));
            Assert.Contains("MessageText: Buddy request sent to Carol.", MobilePlayer.Screen(output, 1));
            Assert.Contains("MessageText: The purchase was cancelled.", MobilePlayer.Screen(output, 2));
            Assert.Contains("Balances/ChipText: 100K", MobilePlayer.Screen(output, 2));
            // The time alarm is set in the table's menu on the mobile build, and its shop opens with the shop's notice.
            Assert.Contains("View/Alrimi30Min: on", MobilePlayer.Screen(output, 3));
            Assert.Contains("UIPopupWebView/TitleText: Chips on sale", MobilePlayer.Screen(output, 4));
        }

        /// <summary>WeChat sign-in under the apl brand, by the plug-in's answer: its auth code signs a new user in (the nickname popup), none cancels.</summary>
        [Theory]
        [InlineData("wx-new-1", "popup UIPopupPersonalSetting")]
        [InlineData("", "MessageText: WeChat login was cancelled.")]
        public void WeChatSignsInWithThePlugInsCodeOrIsCancelled(string code, string shown)
        {
            var output = MobilePlayer.Run("wait 8\nclick LoginWeChatButton\nwait 6\nshow\n", "--brand apl", "WECHAT_STANDIN_CODE=" + code);
            Assert.Contains(shown, MobilePlayer.Screen(output, 0));
        }
    }
}
