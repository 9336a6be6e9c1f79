using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Support;
using Tests.Support;
using Weltador.Common;
using Xunit;

namespace Tests.CashLobby
{
    [Collection("client")]
    public class CashLobbyTests
    {
        readonly ClientFixture _f;
        public CashLobbyTests(ClientFixture f) { _f = f; }

        static Assets.Scripts.GameDataModels.LobbyTableListModel Model { get { return ManageObjectFacade.LobbyTableListModel; } }

        [Fact]
        public void CashLobbyListsTheStandInsStakesWithPlayerCounts()
        {
            Assert.True(_f.RunUntil(() => ManageObjectFacade.LobbyViewModel.IsInitializedLobby.Value && Model.OriginTableTypesFromServer.Value != null && Model.OriginTableForLobbyFromServer.Count >= 4));
            var holdem = Model.GetTableTypes(GameBuyInType.Normal, GameType.Holdem);
            Assert.Equal(new[] { "NL Hold'em 1/2", "NL Hold'em 5/10", "NL Hold'em 25/50" }, holdem.Select(t => t.Name));
            Assert.Equal("PL Omaha 10/20", Model.GetTableTypes(GameBuyInType.Normal, GameType.Omaha).Single().Name);
            // Each stake has one table with the stand-in's bot seated.
            Assert.All(holdem, t => Assert.Equal(1, Model.GetPlayerCount(t)));
            // The quick-join zone suggests the highest stake alice's balance buys into.
            Assert.Equal("NL Hold'em 25/50", Model.GetTableTypeByPossibleBuyin(GameBuyInType.Normal, GameType.Holdem, ManageObjectFacade.HeroModel.Balance.Value).Name);
        }

        [Fact]
        public void MacauLobbyListsTheTablesOfTheGameTypeHighestBuyInFirst()
        {
            Assert.True(_f.RunUntil(() => Model.OriginTableTypesFromServer.Value != null && Model.OriginTableForLobbyFromServer.Count >= 4));
            var type = Model.GetTableTypes(GameBuyInType.Normal, GameType.Holdem).First();
            SupportCashGame.DoAutoJoin(type);
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.MacauLobby)));
            var popup = (UIPopupMacauLobby)ManageObjectFacade.PopupManager.Get(PopupStyle.MacauLobby);
            Assert.Equal(new[] { "Kyoto", "Oslo", "Lisbon" }, Enumerable.Range(0, 3).Select(i => popup.HoldemTableMediator.GetTable(i).Name.Id));
            Assert.Equal("Quito", popup.OmahaTableMediator.GetTable(0).Name.Id);
            popup.CloseButton.onClick.Invoke();
            Assert.True(_f.RunUntil(() => !_f.IsOpen(PopupStyle.MacauLobby), 3));
        }
    }
}
