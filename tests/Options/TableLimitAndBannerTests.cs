// A cash table over the table limit, and the lobby banner's tap.
using System.Linq;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.Lobby;
using Tests.Support;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Options
{
    [Collection("client")]
    public class TableLimitAndBannerTests
    {
        readonly ClientFixture _f;
        /// <summary>
        /// The fixture is shared by the whole client collection; calling Home here starts each test
        /// from the home screen.
        /// </summary>
        public TableLimitAndBannerTests(ClientFixture f) { _f = f; _f.Home(); }

        [Fact]
        public void ACashTableOverTheLimitIsRefusedWithAnAlert()
        {
            // The server's limit taken down to one table for this test.
            var config = _f.ServerConfig;
            // The fixture's server config is shared, so the old limit is kept and restored in
            // finally.
            var limit = config.MaxMultiTableCount;
            config.MaxMultiTableCount = 1;
            try
            {
                var mtm = ManageObjectFacade.MultiTableManager;
                var tables = ManageObjectFacade.LobbyTableListModel.OriginTableForLobbyFromServer;
                // The first join uses the single allowed slot; the dialog it opens is cancelled
                // and the lobby shown again before the second join is tried.
                _f.Join("Quito", 2);
                _f.Do("click CancelButton");
                ManageObjectFacade.FlowManager.Change(PopupStyle.Lobby);
                mtm.JoinTableForLobby(tables.Values.First(t => t.Name.Id == "Oslo"), 2);
                Assert.NotNull(SystemAlert.GetSystemAlert("AlertLabel", "TooManyTables"));
                // The condition is never true, so this just runs the client for half a second to
                // let any late join settle.
                _f.RunUntil(() => false, 0.5f);
                Assert.Equal(1, mtm.OpenTableCount);
                // Still only one table is open, and it is not Oslo's.
                Assert.Null(mtm.FindTableByTableId(tables.Values.First(t => t.Name.Id == "Oslo").Id));
            }
            finally
            {
                config.MaxMultiTableCount = limit;
                _f.Home();
            }
        }

        [Fact]
        public void ABannersTapOpensItsPageOrItsLink()
        {
            // The three banners in the client config are clicked below in this order.
            Assert.Equal(3, ManageObjectFacade.ClientConfigModel.Banners.Length);
            // The first banner (its dot picked) opens the shop; the second the main page's tourney tab; the third its link.
            _f.Home();
            _f.Do("click DotPrefab_0/DotButton");
            _f.Do("click Banner/WebViewButton");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.Shop), 2));
            _f.Home();
            _f.Do("click DotPrefab_1/DotButton");
            _f.Do("click Banner/WebViewButton");
            Assert.True(_f.RunUntil(() => _f.Do("show").Contains("TourneyToggle: on"), 2));
            _f.Home();
            _f.Do("click DotPrefab_2/DotButton");
            _f.Do("click Banner/WebViewButton");
            // The link banner opens its URL outside the app, recorded as the last entry of
            // OpenedUrls.
            Assert.EndsWith("/news", Application.OpenedUrls.Last());
        }
    }
}
