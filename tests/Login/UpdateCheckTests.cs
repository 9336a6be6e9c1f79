/*
 * Checks what the client reads from its config: the maintenance window, the mobile version checks
 * with their upgrade dialogs, and the shop's market per platform and brand. Each test changes
 * shared state (the config string, Application.platform, the version check state, the brand) and
 * puts it back in a finally block, because all tests run in the one "client" collection against
 * the same client.
 */
using System;
using System.Linq;
using System.Net.Http;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.Login;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Platform;
using Assets.Scripts.PrefabsSource;
using Newtonsoft.Json.Linq;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Login
{
    /// <summary>The maintenance window, the version checks and the shop's market choice, read from the config.</summary>
    [Collection("client")]
    public class UpdateCheckTests
    {
        readonly ClientFixture _f;
        public UpdateCheckTests(ClientFixture f) { _f = f; }

        static ClientConfigModel Config { get { return ManageObjectFacade.ClientConfigModel; } }

        static string StandInConfig()
        {
            // Fetches the config for the current brand and project version from the server,
            // blocking on Result.
            using (var http = new HttpClient())
                return http.GetStringAsync(PlatformApiDefine.GetClientConfig(ServiceProvider.Instance.LoginBrandType, ServiceProvider.Instance.ProjectVersion)).Result;
        }

        [Fact]
        public void MaintenanceWindowInTheConfigShowsTheAlert()
        {
            var original = StandInConfig();
            var json = JObject.Parse(original);
            // A window from yesterday to tomorrow, so now falls inside it.
            json["DefaultConfig"]["MaintenanceStartTime"] = DateTime.UtcNow.AddDays(-1);
            json["DefaultConfig"]["MaintenanceEndTime"] = DateTime.UtcNow.AddDays(1);
            try
            {
                Config.SetConfigString(json.ToString());
                Assert.True(LoginSceneManager.Instance.CheckMaintenance());
                SystemAlert.GetSystemAlert("AlertLabel", "ServerMaintenanceContentEndTime").DestroyDialog();
            }
            finally { Config.SetConfigString(original); }
            // With the original config restored, no window holds now.
            Assert.False(LoginSceneManager.Instance.CheckMaintenance());
        }

        [Theory]
        [InlineData(-2, -1, false)]
        [InlineData(-1, 1, true)]
        [InlineData(1, 2, false)]
        [InlineData(0, 0, true)]
        public void MaintenanceHoldsBetweenStartAndEnd(int startHours, int endHours, bool inside)
        {
            // A fixed time keeps the cases free of the clock: start and end are offsets in hours
            // from it.
            var now = new DateTime(2030, 5, 1, 12, 0, 0);
            // Rows: window ended (-2, -1), inside (-1, 1), not yet started (1, 2), and start equal
            // to end equal to now (0, 0), which counts as inside, so both bounds are inclusive.
            Assert.Equal(inside, LoginSceneManager.Instance.CheckMaintenance(now, now.AddHours(startHours), now.AddHours(endHours)));
            var alert = SystemAlert.GetSystemAlert("AlertLabel", "ServerMaintenanceContentEndTime");
            Assert.Equal(inside, alert != null);
            if (alert != null) alert.DestroyDialog();
        }

        [Theory]
        [InlineData("1.1", "1.1", "SystemForceUpgrade", VersionCheckStates.Download)]
        [InlineData("1.0", "1.0.1", "SystemUpgrade", VersionCheckStates.Download)]
        [InlineData("1", "1.0.0.0", null, VersionCheckStates.Complete)]
        [InlineData("0.9", "0.9.9", null, VersionCheckStates.Complete)]
        public void MobileVersionBelowTheConfigAsksForTheUpgrade(string min, string latest, string alert, VersionCheckStates afterOk)
        {
            var origin = new DefaultConfigOrigin { DefaultConfig = new DefaultConfig { MinAppVersion = min, LatestAppVersion = latest } };
            Application.platform = RuntimePlatform.Android;
            Application.version = "1.0";
            // As after Clear: a check left Complete reads as no dialog pending.
            Config.VersionCheckState.Value = VersionCheckStates.Checking;
            try
            {
                Assert.Equal(alert != null, Config.NeedAnUpdateCheck(origin));
                if (alert != null)
                    SystemAlert.GetSystemAlert("AlertLabel", alert).OkButton.onClick.Invoke();
                Assert.Equal(afterOk, Config.VersionCheckState.Value);
            }
            finally
            {
                Application.platform = RuntimePlatform.WindowsPlayer;
                // Complete is put back as the client's resting state for later tests.
                Config.VersionCheckState.Value = VersionCheckStates.Complete;
            }
            // The PC build never asks.
            Assert.False(Config.NeedAnUpdateCheck(origin));
        }

        [Theory]
        [InlineData(RuntimePlatform.WindowsPlayer, LoginBrandType.calmevik, ItemMarketType.Stripe)]
        [InlineData(RuntimePlatform.Android, LoginBrandType.calmevik, ItemMarketType.GooglePlay)]
        [InlineData(RuntimePlatform.IPhonePlayer, LoginBrandType.calmevik, ItemMarketType.AppStore)]
        [InlineData(RuntimePlatform.Android, LoginBrandType.apl, ItemMarketType.Platform)]
        public void ShopItemsFollowTheBuildsMarket(RuntimePlatform platform, LoginBrandType brand, ItemMarketType firstMarket)
        {
            // Saved so the finally can put the build's own brand back.
            var pcBrand = ServiceEnvironmentDescriptions.Instance.LoginBrandType;
            Application.platform = platform;
            ServiceEnvironmentDescriptions.Instance.LoginBrandType = brand;
            try
            {
                // Rebuilds the items for the platform and brand set above; the first market key is
                // the build's own.
                Config.InitShopItem("EN");
                Assert.Equal(firstMarket, Config.Items.Keys.First());
                Assert.All(Config.Items[firstMarket], item => Assert.Equal(firstMarket, item.MarketType));
            }
            finally
            {
                Application.platform = RuntimePlatform.WindowsPlayer;
                ServiceEnvironmentDescriptions.Instance.LoginBrandType = pcBrand;
                // Rebuilt again so later tests see the PC build's items.
                Config.InitShopItem("EN");
            }
        }
    }
}
