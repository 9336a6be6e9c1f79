using Xunit;

namespace Tests.Mobile
{
    /// <summary>The mobile build's jobs, each run a Player process of its own started from the login.</summary>
    public class MobileLobbyTests
    {
        /// <summary>The lobby shows the hero and the balance, and its five tabs bring up the shop, tourney, buddy and private table pages.</summary>
        [Fact]
        public void LobbyShowsTheHeroAndEachTabItsPage()
        {
            var output = MobilePlayer.Run(MobilePlayer.Login + "show\nclick Tab1\nwait 1\nshow\nclick Tab2\nwait 1\nshow\nclick Tab3\nwait 1\nshow\nclick Tab4\nwait 1\nshow\n");
            Assert.Contains("UserInfo/NameText: Alice", MobilePlayer.Screen(output, 0));
            Assert.Contains("Balances/ChipText: 100K", MobilePlayer.Screen(output, 0));
            Assert.Contains("ItemNameText: 10,000 Chips", MobilePlayer.Screen(output, 1));
            Assert.Contains("BrandNameText: Daily Freeroll", MobilePlayer.Screen(output, 2));
            Assert.Contains("TargetObject_0/OnlineToggle", MobilePlayer.Screen(output, 3));
            Assert.Contains("PrivateListView/CreateButton", MobilePlayer.Screen(output, 4));
            Assert.DoesNotContain("BrandNameText", MobilePlayer.Screen(output, 4));
        }

        /// <summary>A newer version is offered, not required: the upgrade is declined and the login comes up.</summary>
        [Fact]
        public void DecliningTheOfferedUpgradeGoesOnToTheLogin()
        {
            var output = MobilePlayer.Run("wait 8\nshow\nclick SystemAlert(Clone)/OkButton\nwait 5\nshow\n", "POKER_LATEST_APP_VERSION=1.1");
            Assert.Contains("MessageText: A new version is available.", MobilePlayer.Screen(output, 0));
            Assert.StartsWith("SceneLogin", MobilePlayer.Screen(output, 1));
        }
    }
}
