using System.Text.RegularExpressions;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI;
using Tests.Support;
using Xunit;

namespace Tests.Start
{
    [Collection("client")]
    public class StartTests
    {
        readonly ClientFixture _client;

        public StartTests(ClientFixture client) { _client = client; _client.Home(); }

        /// <summary>
        /// The fixture's PC start through the Player's scene registry (SceneSplashPc, the config from the platform, the Login
        /// popup over the lobby, the session login) ends in the lobby showing the hero, with the data the lobby asks for in.
        /// </summary>
        [Fact]
        public void PcStartEndsInTheLobbyWithItsData()
        {
            var tables = ManageObjectFacade.LobbyTableListModel;
            string screen = "";
            _client.RunUntil(() => ManageObjectFacade.FlowManager.CurStyle == PopupStyle.Lobby && ManageObjectFacade.LobbyViewModel.IsInitializedLobby.Value
                                   && tables.OriginTableTypesFromServer.Value != null && tables.OriginTableForLobbyFromServer.Count > 0
                                   && ManageObjectFacade.TourneyService.Tourneys.Count > 0
                                   && (screen = _client.Do("show")).Contains("UserInfo/NameText: " + ManageObjectFacade.HeroModel.NickName)
                                   && Regex.IsMatch(screen, "TopBarBalances/ChipText: [1-9]") && !screen.Contains("popup UIPopupLogin"));
            Assert.Contains("popup UIPopupLobbyPc", screen);
            Assert.DoesNotContain("popup UIPopupLogin", screen);
            Assert.Contains("UserInfo/NameText: " + ManageObjectFacade.HeroModel.NickName, screen);
            Assert.Matches("TopBarBalances/ChipText: [1-9]", screen);
            Assert.NotEmpty(ManageObjectFacade.TourneyService.Tourneys);
        }
    }
}
