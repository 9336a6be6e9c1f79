using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Popup.Lobby.SubLobby;
using Assets.Scripts.UI.Popup.Macau;
using Tests.Support;
using Weltador.Common;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.CashLobby
{
    [Collection("client")]
    public class CashLobbyTests
    {
        readonly ClientFixture _f;
        public CashLobbyTests(ClientFixture f) { _f = f; _f.Home(); }

        static Assets.Scripts.GameDataModels.LobbyTableListModel Model { get { return ManageObjectFacade.LobbyTableListModel; } }

        void WaitForLobbyData()
        {
            Assert.True(_f.RunUntil(() => ManageObjectFacade.LobbyViewModel.IsInitializedLobby.Value && Model.OriginTableTypesFromServer.Value != null && Model.OriginTableForLobbyFromServer.Count >= 4));
        }

        /// <summary>Shows a tab of the lobby's main page, as clicking it does (an "on" tab is clicked anew).</summary>
        void Tab(string name)
        {
            var tab = Object.FindObjectsOfType<UnityEngine.UI.Toggle>().First(t => t.name == name);
            tab.isOn = false;
            _f.Do("toggle " + name);
        }

        /// <summary>The tiles of the cash list's row, as their title and player-count texts; a hidden tile is null.</summary>
        static string[] Row(SubMainCashGame page, int row)
        {
            var column = page.ReuseComponent.GetContext<UIItemCashGameTablesColumn>(row);
            return column.CashGameTables.Select(t => t.gameObject.activeSelf ? t.TableTitleText.text + " (" + t.PlayerCountText.text + ")" : null).ToArray();
        }

        [Fact]
        public void CashLobbyListsTheStandInsStakesWithPlayerCounts()
        {
            WaitForLobbyData();
            var holdem = Model.GetTableTypes(GameBuyInType.Normal, GameType.Holdem);
            Assert.Equal(new[] { "NL Hold'em 1/2", "NL Hold'em 5/10", "NL Hold'em 25/50" }, holdem.Select(t => t.Name));
            Assert.Equal("PL Omaha 10/20", Model.GetTableTypes(GameBuyInType.Normal, GameType.Omaha).Single().Name);
            // Each stake has one table with the stand-in's bot seated.
            Assert.All(holdem, t => Assert.Equal(1, Model.GetPlayerCount(t)));
            // The quick-join zone suggests the highest stake alice's balance buys into.
            Assert.Equal("NL Hold'em 25/50", Model.GetTableTypeByPossibleBuyin(GameBuyInType.Normal, GameType.Holdem, ManageObjectFacade.HeroModel.Balance.Value).Name);

            // The cash tab lists the stakes two to a row; the spare tile of the last row is hidden.
            Tab("CashGameToggle");
            var page = Object.FindObjectOfType<SubMainCashGame>();
            Assert.True(_f.RunUntil(() => page.ReuseComponent.IsCreated.Value && page.ReuseComponent.Count == 2, 5));
            Assert.Equal(new[] { "NL Hold'em 1/2 (1)", "NL Hold'em 5/10 (1)" }, Row(page, 0));
            Assert.Equal(new[] { "NL Hold'em 25/50 (1)", null }, Row(page, 1));
            page.OmahaToggle.isOn = true;
            Assert.True(_f.RunUntil(() => page.ReuseComponent.Count == 1, 5));
            Assert.Equal(new[] { "PL Omaha 10/20 (1)", null }, Row(page, 0));
            page.HoldemToggle.isOn = true;
            Tab("HomeToggle");
        }

        [Fact]
        public void DetailPageShowsTheStakesTablesWithTheirPlayers()
        {
            WaitForLobbyData();
            Tab("CashGameToggle");
            var page = Object.FindObjectOfType<SubMainCashGame>();
            Assert.True(_f.RunUntil(() => page.ReuseComponent.IsCreated.Value && page.ReuseComponent.Count == 2, 5));
            _f.Do("click TargetObject_0/Table1/ShowTableButton");

            var detail = Object.FindObjectOfType<SubPageCashGameDetail>();
            Assert.True(_f.RunUntil(() => detail.LevelBoardText.text == "NL Hold'em 5/10", 5));
            Assert.Equal("5 / 10", detail.BlindText.text.Replace(" ", "").Replace("/", " / "));
            // The Hold'em preview shows the stake's one table (Oslo) with the bot in its seat.
            var preview = Object.FindObjectOfType<SubPageCashGameHoldemDetail>();
            var tables = Enumerable.Range(0, 6).Select(i => preview.CashGameDetailScrollView.GetContext<UIItemCashGameDetailTableColumn>(0).GetPreviewTable(i)).ToArray();
            Assert.True(_f.RunUntil(() => tables[0].TablePlayerCount.Value == 1, 5));
            Assert.True(tables[0].JoinButton.gameObject.activeSelf);
            var bot = tables[0].GetComponentsInChildren<UIItemTablePlayerPC>().Single(p => p.TablePlayer != null).NameText.text;
            Assert.StartsWith("Robo", bot);
            // The 1/2 stake's table (Lisbon) has its bot in another seat: the 5/10 bot's seat shows empty, without him.
            _f.Do("click BackButton");
            _f.Do("click TargetObject_0/Table0/ShowTableButton");
            Assert.True(_f.RunUntil(() => detail.LevelBoardText.text == "NL Hold'em 1/2" && tables[0].GetComponentsInChildren<UIItemTablePlayerPC>().Any(p => p.TablePlayer != null && p.NameText.text != bot), 5));
            Assert.DoesNotContain(bot, _f.Do("show"));

            // A click on an empty seat of the preview opens that table (Lisbon) with its buy-in.
            _f.Do("click Table0/Seat0/UIItemTablePlayerPC/SeatEmptyButton");
            var lisbon = Model.OriginTableForLobbyFromServer.Values.Single(t => t.Name.Id == "Lisbon");
            Assert.True(_f.RunUntil(() => ManageObjectFacade.MultiTableManager.FindTableByTableId(lisbon.Id) != null && Object.FindObjectsOfType<UIPopupBuyIn>().Any(p => p.IsActive)));
            _f.Home();
            _f.Do("click BackButton");
            Tab("HomeToggle");
        }

        [Fact]
        public void DetailPageMarksTheDealerOfATableWithAHandDealt()
        {
            WaitForLobbyData();
            // alice sits at the 1/2 stake's table (Lisbon) beside its bot, and a hand is dealt.
            _f.Join("Lisbon", 4).BuyinInpuField.OnDone.Invoke("150");
            _f.Do("click OkButton");
            var table = ManageObjectFacade.MultiTableManager.OpenedTableList.Single();
            Assert.True(_f.RunUntil(() => table.TableActionViewModel.IsPlaying, 15));

            // Back to the lobby (its tab beside the table's), to the stake's detail page.
            ManageObjectFacade.FlowManager.Change(PopupStyle.Lobby);
            Tab("CashGameToggle");
            var page = Object.FindObjectOfType<SubMainCashGame>();
            Assert.True(_f.RunUntil(() => page.ReuseComponent.IsCreated.Value && page.ReuseComponent.Count == 2, 5));
            _f.Do("click TargetObject_0/Table0/ShowTableButton");
            // The preview of Lisbon shows both players and one dealer icon, at one of their seats.
            var preview = Object.FindObjectOfType<SubPageCashGameHoldemDetail>();
            var lisbon = preview.CashGameDetailScrollView.GetContext<UIItemCashGameDetailTableColumn>(0).GetPreviewTable(0);
            Assert.True(_f.RunUntil(() => lisbon.TablePlayerCount.Value == 2 && lisbon.DealerImageList.Count(d => d.gameObject.activeSelf) == 1, 5));
            var dealer = lisbon.DealerImageList.FindIndex(d => d.gameObject.activeSelf);
            Assert.NotNull(lisbon.ListSeat[dealer].GetComponentInChildren<UIItemTablePlayerPC>().TablePlayer);
            _f.Home();
            _f.Do("click BackButton");
            Tab("HomeToggle");
        }

        [Fact]
        public void CashZoneQuickJoinPicksATableOfTheSuggestedStake()
        {
            WaitForLobbyData();
            Tab("HomeToggle");
            var zone = Object.FindObjectOfType<CashGameZone>();
            // alice's balance buys into 25/50 at most; the count is of both suggested stakes' players.
            Assert.True(_f.RunUntil(() => zone.TitleText.text == "NL Hold'em 25/50", 5));
            Assert.Equal("2", zone.PlayerCountText.text);

            _f.Do("click CashGameZone/PlayHoldemButton");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.MacauLobby)));
            var popup = (UIPopupMacauLobby)ManageObjectFacade.PopupManager.Get(PopupStyle.MacauLobby);
            Assert.True(popup.HoldemToggle.isOn);
            // The Macau lobby lists the tables of each game type, highest buy-in first.
            var row = popup.HoldemTableMediator.MacauTableScrollView.GetContext<MacauTableView>(0);
            Assert.True(_f.RunUntil(() => row.PreviewViewTableModel != null && row.TableName.text == "NL Hold'em 25/50 1", 5));
            Assert.Equal(new[] { "Kyoto", "Oslo", "Lisbon" }, Enumerable.Range(0, 3).Select(i => popup.HoldemTableMediator.GetTable(i).Name.Id));
            Assert.Equal("Quito", popup.OmahaTableMediator.GetTable(0).Name.Id);
            _f.Do("click HoldemTableMediator/MacauTableScrollView/TargetObject_0/JoinButton");
            var kyoto = Model.OriginTableForLobbyFromServer.Values.Single(t => t.Name.Id == "Kyoto");
            var tables = ManageObjectFacade.MultiTableManager;
            Assert.True(_f.RunUntil(() => tables.FindTableByTableId(kyoto.Id) != null, 5));

            // Back to the lobby: leave the watched table (as its leave button does) and close the Macau lobby.
            Assert.True(_f.RunUntil(() => tables.FindTableByTableId(kyoto.Id).TableViewModel.IsCatchingUp.Value == false && tables.FindTableByTableId(kyoto.Id).TableViewModel.IsConnectTable.Value, 5));
            tables.LeaveTable(kyoto.Id);
            Assert.True(_f.RunUntil(() => tables.OpenedTableList.Count == 0, 5));
            if (_f.IsOpen(PopupStyle.MacauLobby)) _f.Do("click UIPopupMacauLobby/CloseButton");
        }
    }
}
