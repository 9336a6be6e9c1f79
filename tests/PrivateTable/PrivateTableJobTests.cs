extern alias server;
using System.Linq;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.GameTable;
using Tests.Support;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Client.Protocol.Enum;
using Weltador.Common;
using Xunit;

namespace Tests.PrivateTable
{
    /// <summary>The private-table and practice-table jobs, from the logged-in PC lobby against the stand-in.</summary>
    [Collection("client")]
    public class PrivateTableJobTests
    {
        readonly ClientFixture f;
        static PrivateTableManager M { get { return ManageObjectFacade.PrivateTableManager; } }

        public PrivateTableJobTests(ClientFixture fixture) { f = fixture; f.Home(); }

        PrivateTableViewModel Listed(string name)
        {
            PrivateTableViewModel model = null;
            f.RunUntil(() => (model = (M.PrivateTables.Value ?? new PrivateTableViewModel[0]).FirstOrDefault(t => t.Name == name)) != null);
            return model;
        }

        /// <summary>Clicks once the target is shown (list rows come a few frames after their data).</summary>
        void Click(string name)
        {
            var done = false;
            Assert.True(f.RunUntil(() => done || (done = Player.Host.Do("click " + name) == "")), name);
        }

        /// <summary>Leaves those tables once caught up (no leaving before that) and goes back to the lobby's home, as the table menu's Home entry does.</summary>
        void Leave(System.Func<Assets.TableData.ClientGameTable, bool> which)
        {
            var tables = ManageObjectFacade.MultiTableManager.OpenedTableList;
            var leaving = tables.Where(t => t != null && which(t)).ToList();
            foreach (var t in leaving)
            {
                f.RunUntil(() => !t.TableViewModel.IsCatchingUp.Value, 3);
                ManageObjectFacade.MultiTableManager.LeaveTable(t.TableViewModel.TableId);
            }
            // A table still waiting for its buy-in stays open after LeaveTable: it is closed as the lobby closes all tables.
            if (!f.RunUntil(() => !tables.Any(t => leaving.Contains(t)), 3))
                ManageObjectFacade.MultiTableManager.TerminateOpenedTable();
            Assert.True(f.RunUntil(() => !tables.Any(t => leaving.Contains(t))));
            ManageObjectFacade.FlowManager.Change(PopupStyle.Lobby, Assets.Scripts.UI.Popup.Lobby.LobbyName.Home);
        }

        /// <summary>The lobby's private-table page, three tiles a row.</summary>
        void OpenPage()
        {
            f.Do("toggle HomeGameToggle");
            Assert.True(f.RunUntil(() => f.Do("show").Contains("PrivatePc0/TableNameText: Bob Home Game")));
        }

        /// <summary>Clicks that table's tile on the page.</summary>
        void ClickTile(string name)
        {
            OpenPage();
            UnityEngine.Transform tile = null;
            Assert.True(f.RunUntil(() => (tile = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().LastOrDefault(t => t.name == "TableNameText" && t.text == name)?.transform.parent) != null), name);
            f.Do("click " + tile.parent.name + "/" + tile.name);
        }

        [Fact]
        public void ListsAndSearchesPrivateTables()
        {
            OpenPage();
            Assert.Contains("TableNameText: Alice Home Game", f.Do("show"));
            // The first search shows only its match, also when the reply comes before the next frame.
            f.Do("type SearchInput Invite");
            f.Do("click SubMainPrivateTable(Clone)/SearchButton");
            System.Threading.Thread.Sleep(300);
            Assert.True(f.RunUntil(() => !f.Do("show").Contains("Bob Home Game")));
            Assert.Contains("PrivatePc0/TableNameText: Bob Invite Table", f.Do("show"));
            f.Do("click SearchCancelButton");
        }

        /// <summary>A search still on when the page is left and opened again keeps its result, with no loading left on.</summary>
        [Fact]
        public void ASearchShownAgainKeepsItsResult()
        {
            OpenPage();
            f.Do("type SearchInput Invite");
            f.Do("click SubMainPrivateTable(Clone)/SearchButton");
            Assert.True(f.RunUntil(() => !f.Do("show").Contains("Bob Home Game")));
            try
            {
                f.Home();
                f.Do("toggle HomeGameToggle");
                Assert.True(f.RunUntil(() => f.Do("show").Contains("PrivatePc0/TableNameText: Bob Invite Table"), 3));
                Assert.DoesNotContain("LoadingGameObject", f.Do("show"));
            }
            finally { f.Do("click SearchCancelButton"); }
        }

        [Fact]
        public void CreatesPrivateTablesUpToTheLimitFromThePage()
        {
            Assert.True(f.RunUntil(() => M.Config != null));
            OpenPage();
            // Alice owns one table; two more reach the limit of three, and a fourth is not offered.
            foreach (var title in new[] { "Alice Club", "Alice Two" })
            {
                f.Do("click SubMainPrivateTable(Clone)/CreateButton");
                Assert.True(f.RunUntil(() => f.IsOpen(PopupStyle.PurchaseTable)));
                f.Do("type TitleInput " + title);
                f.Do("click PrivateTableSetting(Clone)/CreateButton");
                Assert.True(f.RunUntil(() => f.Do("show").Contains("TableNameText: " + title)));
            }
            var mine = M.OwnerPrivateTables.Where(t => t.Name != "Alice Home Game").ToList();
            Assert.Equal(PrivateTableState.MyRoom, mine[0].TableState);
            f.Do("click SubMainPrivateTable(Clone)/CreateButton");
            Assert.NotNull(SystemAlert.GetSystemAlert("AlertLabel", "ErrorPrivateLimitExceeded"));
            Assert.False(f.IsOpen(PopupStyle.PurchaseTable));
            SystemAlert.LastClose();
            foreach (var t in mine) SocketClientProtocolSender.Instance.ClosePrivateTable(t.Id);
            Assert.True(f.RunUntil(() => M.OwnerPrivateTables.Count == 1));
        }

        [Fact]
        public void AsksToJoinAndCancelsFromTheDetailPopup()
        {
            OpenPage();
            var table = Listed("Bob Home Game");
            f.Do("click TargetObject_0/PrivatePc0");
            f.Do("click BlueButton");
            Assert.True(f.RunUntil(() => table.TableState == PrivateTableState.Joined));
            f.Do("click TargetObject_0/PrivatePc0");
            f.Do("click RedButton");
            f.Do("click OkButton");
            Assert.True(f.RunUntil(() => table.TableState == PrivateTableState.None));
            f.RunUntil(() => !f.IsOpen(PopupStyle.PrivateTableDetail), 2);
        }

        [Theory]
        [InlineData("Bob Invite Table", "RedButton", PrivateTableState.None)]
        [InlineData("Bob Friday Game", "BlueButton", PrivateTableState.Registered)]
        public void AnswersAnInvitationFromTheDetailPopupAndLeaves(string name, string button, PrivateTableState expected)
        {
            PrivateTableViewModel table = null;
            Assert.True(f.RunUntil(() => (table = M.UserPrivateTables.FirstOrDefault(t => t.Name == name)) != null));
            Assert.Equal(PrivateTableState.Invited, table.TableState);
            ClickTile(name);
            f.Do("click " + button);
            Assert.True(f.RunUntil(() => table.TableState == expected));
            if (expected == PrivateTableState.None) return;
            // The PC detail popup offers no leave button; this is what the mobile one sends.
            SocketClientProtocolSender.Instance.UnregisterPrivateTableMember(table.Id, ManageObjectFacade.HeroModel.UserId);
            Assert.True(f.RunUntil(() => M.UserPrivateTables.All(t => t.Id != table.Id)));
        }

        [Fact]
        public void HostManagesHisTableFromTheHostSettings()
        {
            PrivateTableViewModel mine = null;
            Assert.True(f.RunUntil(() => (mine = M.OwnerPrivateTables.FirstOrDefault(t => t.Name == "Alice Home Game")) != null));
            ClickTile(mine.Name);
            f.Do("click BlueButton");
            var tables = ManageObjectFacade.MultiTableManager.OpenedTableList;
            Assert.True(f.RunUntil(() => tables.Any(t => t != null && t.TableViewModel.TableId == mine.Id)));
            try
            {
                // The owner's table menu offers the host settings once the member list is in.
                var table = tables.First(t => t != null && t.TableViewModel.TableId == mine.Id);
                Assert.True(f.RunUntil(() => table.TableMenuMediator.TableMenu is GameTableMenuViewPC menu && menu.HomeGameSettingsButton.gameObject.activeInHierarchy
                                             && mine.JoiningMembers.Value != null && mine.JoiningMembers.Value.Length == 1));
                var bob = mine.JoiningMembers.Value[0].Id;
                f.Do("click HomeGameSettingsButton");
                Assert.True(f.RunUntil(() => f.IsOpen(PopupStyle.HostSettings)));
                // Accept Bob's join request: he becomes a member (owner's row first, his second), and his lobby hears it.
                using var lobby = new SecondClient(f, "bob", "bob123");
                f.Do("click AcceptButton");
                f.Do("click OkButton");
                Assert.True(f.RunUntil(() => mine.RegisteredMembers.Value != null && mine.RegisteredMembers.Value.Length == 2));
                Assert.Contains(lobby.Ask<GetUserTablesResponse>(lobby.Session, (int)WeltadorClientSessionEnum.GetUserTables, null).UserTables, t => t.Table.Id == mine.Id && t.State == TableMemberState.Registered);
                // Give him member chips.
                Click("TargetObject_1/PlusButton");
                Assert.True(f.RunUntil(() => f.IsOpen(PopupStyle.MemberChipsPlus)));
                f.Do("click TenButton");
                f.Do("click AddChipButton");
                f.Do("click OkButton");
                Assert.True(f.RunUntil(() => mine.GetPrivateMember(bob).MemberChips > 0));
                // Ban him, then release him from the ban list.
                Click("TargetObject_1/MoreButton");
                f.Do("click MemberIgnoreButton");
                f.Do("click OkButton");
                Assert.True(f.RunUntil(() => mine.BannedMembers.Any(m => m.Id == bob) && mine.GetPrivateMember(bob) == null));
                Click("RemoveButton");
                Assert.True(f.RunUntil(() => mine.BannedMembers.Count == 0));
                // Invite him back from the buddies who are not members.
                Assert.True(f.RunUntil(() => f.Do("show").Contains("TargetObject_0/InviteToggle: off")));
                f.Do("toggle InviteToggle");
                f.Do("click InviteButton");
                Assert.True(f.RunUntil(() => mine.GetPrivateMember(bob, TableMemberState.Invited) != null));
                f.Do("click OkButton");
                // Pause, then resume.
                f.Do("click PauseButton");
                f.Do("click OkButton");
                Assert.True(f.RunUntil(() => mine.IsPaused.Value));
                f.Do("click ResumeButton");
                Assert.True(f.RunUntil(() => !mine.IsPaused.Value));
                f.Do("click View/CloseButton");
            }
            finally { Leave(t => t.TableViewModel.TableId == mine.Id); }
        }

        [Theory]
        [InlineData(50, false)]
        [InlineData(100000, true)]
        public void PracticeTableNeedsABalanceOf100(long balance, bool opens)
        {
            var hero = ManageObjectFacade.HeroModel;
            Assert.True(f.RunUntil(() => hero.TotalBalance.Value >= 100));
            var real = hero.TotalBalance.Value;
            var alert = SystemAlert.LastAlert();
            hero.TotalBalance.Value = balance;
            try
            {
                f.Do("click DumpTableButton");
                Assert.Equal(opens, f.RunUntil(() => ManageObjectFacade.MultiTableManager.OpenedTableList.Any(t => t != null && t.TableViewModel.IsDumpTable), opens ? 10 : 1));
                Assert.Equal(!opens, SystemAlert.LastAlert() != alert);
            }
            finally
            {
                hero.TotalBalance.Value = real;
                if (!opens) SystemAlert.LastClose();
                Leave(t => t.TableViewModel.IsDumpTable);
            }
        }

        /// <summary>Opens a practice table and sits through the buy-in; its invite button (shown to a seated player beside
        /// a seat sitting out) opens the search.</summary>
        Assets.TableData.ClientGameTable PracticeTableWithSearch()
        {
            Assert.True(f.RunUntil(() => ManageObjectFacade.HeroModel.TotalBalance.Value >= 100));
            var tables = ManageObjectFacade.MultiTableManager.OpenedTableList;
            Click("DumpTableButton");
            Assets.TableData.ClientGameTable table = null;
            Assert.True(f.RunUntil(() => (table = tables.FirstOrDefault(t => t != null && t.TableViewModel.IsDumpTable)) != null));
            Assert.True(f.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIPopupBuyIn>().Any(p => p.IsActive)));
            f.Do("click OkButton");
            Assert.True(f.RunUntil(() => table.IsLocalPlayerJoin));
            Click("DumpTableInvite");
            Assert.True(f.RunUntil(() => f.IsOpen(PopupStyle.DumpTableInviteSearch)));
            return table;
        }

        [Fact]
        public void InvitesToThePracticeTableAndCancels()
        {
            try
            {
                PracticeTableWithSearch();
                var search = (UIPopupDumpTableInviteSearch)ManageObjectFacade.PopupManager.Get(PopupStyle.DumpTableInviteSearch);
                // Nobody by that name (its Return sends it): the refusal sends the search back to its input.
                f.Do("type View/InputField Nobody");
                Assert.Equal(UIPopupDumpTableInviteSearch.State.Searching, search.CurrentState);
                Assert.True(f.RunUntil(() => search.CurrentState == UIPopupDumpTableInviteSearch.State.SearchInput));
                // Bob is invited and waited for until the invitation is called off.
                f.Do("type View/InputField Bob");
                f.RunUntil(() => false, 1);
                Assert.Equal(UIPopupDumpTableInviteSearch.State.Searching, search.CurrentState);
                f.Do("click View/CancelButton");
                Assert.Equal(UIPopupDumpTableInviteSearch.State.SearchInput, search.CurrentState);
                f.Do("click View/CancelButton");
                Assert.True(f.RunUntil(() => !f.IsOpen(PopupStyle.DumpTableInviteSearch)));
            }
            finally { Leave(t => t.TableViewModel.IsDumpTable); }
        }

        /// <summary>Bob invites Alice to his practice table: she declines in the confirm popup, then accepts and sits there.</summary>
        [Fact]
        public void AnswersAPracticeTableInvitation()
        {
            using (var bob = new SecondClient(f, "bob", "bob123"))
            try
            {
                var table = bob.Ask<CreateDumpTableResponse>(bob.Session, (int)WeltadorClientSessionEnum.CreateDumpTable, new CreateDumpTableRequest()).Table;
                bob.Enter(table);
                foreach (var accept in new[] { false, true })
                {
                    bob.Table.Send((int)WeltadorClientTableEnum.InviteDumpTable, new InviteDumpTableRequest { TableId = table.Id, InviteeNickName = "Alice" });
                    Assert.True(f.RunUntil(() => f.Do("show").Contains("InvitedOwnerText: Bob ")));
                    f.Do(accept ? "click View/OkButton" : "click View/CancelButton");
                    Assert.Equal(accept, bob.Ask<NotifyDecideDumpTableInvitationParameter>(bob.Table, (int)WeltadorClientTableCallbackEnum.NotifyDecideDumpTableInvitation, null).IsAccept);
                }
                Assert.True(f.RunUntil(() => ManageObjectFacade.MultiTableManager.OpenedTableList.Any(t => t != null && t.TableViewModel.TableId == table.Id && t.IsLocalPlayerJoin)));
            }
            finally { Leave(t => t.TableViewModel.IsDumpTable); }
        }

        /// <summary>Bob accepts Alice's invitation and never acts: his turn runs out, he sits out the next hand, and Alice,
        /// asked to give up the match, leaves her seat with OK.</summary>
        [Fact]
        public void AsksToGiveUpWhenTheOtherPlayerSitsOut()
        {
            server::GameServer.StandIn.Pace = 0.2;
            using (var bob = new SecondClient(f, "bob", "bob123"))
            try
            {
                var table = PracticeTableWithSearch();
                f.Do("type View/InputField Bob");
                var invitation = bob.Ask<NotifyDumpTableInvitation>(bob.Session, (int)WeltadorClientSessionCallbackEnum.NotifyDumpTableInvitation, null);
                Assert.Equal("Alice", invitation.InviterNickName);
                // He watches the table too, so his seat is left as he goes.
                bob.Enter(bob.Ask<DecideDumpTableInvitationResponse>(bob.Session, (int)WeltadorClientSessionEnum.DecideDumpTableInvitation, new DecideDumpTableInvitationRequest { IsAccept = true, TableId = invitation.TableId }).Table);
                // Alice, first to act, folds; Bob's turn then runs out.
                Click("ActionButtonView/Fold");
                Assert.True(f.RunUntil(() => SystemAlert.GetSystemAlert("AlertLabel", "DumpTableAskGaveUpMatch") != null, 20));
                f.Do("click SystemAlert(Clone)/OkButton");
                Assert.True(f.RunUntil(() => !table.IsLocalPlayerJoin));
            }
            finally
            {
                server::GameServer.StandIn.Pace = 1;
                Leave(t => t.TableViewModel.IsDumpTable);
            }
        }
    

        /// <summary>A private table made at the form's default of seven seats opens with its seven seats.</summary>
        [Fact]
        public void OpensASevenSeatPrivateTable()
        {
            Assert.True(f.RunUntil(() => M.Config != null));
            OpenPage();
            f.Do("click SubMainPrivateTable(Clone)/CreateButton");
            Assert.True(f.RunUntil(() => f.IsOpen(PopupStyle.PurchaseTable)));
            f.Do("type TitleInput Alice Seven");
            f.Do("click PrivateTableSetting(Clone)/CreateButton");
            var mine = Listed("Alice Seven");
            try
            {
                ClickTile(mine.Name);
                f.Do("click BlueButton");
                Assert.True(f.RunUntil(() => f.Do("show").Contains("Seat6/HasNotPlayer")));
                Assert.DoesNotContain("Seat7/", f.Do("show"));
            }
            finally
            {
                Leave(t => t.TableViewModel.TableId == mine.Id);
                SocketClientProtocolSender.Instance.ClosePrivateTable(mine.Id);
            }
        }

        /// <summary>A topic applied in the host settings is the table's: the member gets it when he asks, and the host's detail as it opens.</summary>
        [Fact]
        public void HostSettingsApplyATopic()
        {
            var mine = M.OwnerPrivateTables.First(t => t.Name == "Alice Home Game");
            ClickTile(mine.Name);
            f.Do("click BlueButton");
            try
            {
                Assert.True(f.RunUntil(() => mine.JoiningMembers.Value != null && mine.RegisteredMembers.Value != null));
                Click("HomeGameSettingsButton");
                Assert.True(f.RunUntil(() => f.IsOpen(PopupStyle.HostSettings)));
                f.Do("type TopicInput Friday night poker");
                f.Do("click PrivateTableSetting(Clone)/ApplyButton");
            }
            finally { Leave(t => t.TableViewModel.TableId == mine.Id); }
            // The detail asks for the table's information as it opens.
            ClickTile(mine.Name);
            Assert.True(f.RunUntil(() => f.Do("show").Contains("View/TopicText: Friday night poker")));
            using var bob = new SecondClient(f, "bob", "bob123");
            Assert.Equal("Friday night poker", bob.Ask<GetPrivateTableInfoResponse>(bob.Session, (int)WeltadorClientSessionEnum.GetPrivateTableInfo, new GetPrivateTableInfoRequest { TableId = mine.Id }).Topic);
        }

        /// <summary>The table menu's member list shows the members' profiles in its rows.</summary>
        [Fact]
        public void TheMemberListShowsTheMembers()
        {
            var mine = M.OwnerPrivateTables.First(t => t.Name == "Alice Home Game");
            ClickTile(mine.Name);
            f.Do("click BlueButton");
            try
            {
                Click("HomeGameMembersButton");
                Assert.True(f.RunUntil(() => f.Do("show").Contains("Profile0/NickNameText: Alice")));
                f.Do("click UIPopupPrivateTableMemberList/CloseButton");
            }
            finally { Leave(t => t.TableViewModel.TableId == mine.Id); }
        }

        /// <summary>At a practice table All-in sends the hero's stack; Bob's turn then runs out and the hand ends.</summary>
        [Fact]
        public void AllInAtThePracticeTable()
        {
            server::GameServer.StandIn.Pace = 0.2;
            using (var bob = new SecondClient(f, "bob", "bob123"))
            try
            {
                PracticeTableWithSearch();
                f.Do("type View/InputField Bob");
                var invitation = bob.Ask<NotifyDumpTableInvitation>(bob.Session, (int)WeltadorClientSessionCallbackEnum.NotifyDumpTableInvitation, null);
                bob.Enter(bob.Ask<DecideDumpTableInvitationResponse>(bob.Session, (int)WeltadorClientSessionEnum.DecideDumpTableInvitation, new DecideDumpTableInvitationRequest { IsAccept = true, TableId = invitation.TableId }).Table);
                Click("ActionButtonView/AllIn");
                Assert.Equal(0, bob.Ask<NotifyTableActionParameter>(bob.Table, (int)WeltadorClientTableCallbackEnum.NotifyAction, null).Balance);
                Assert.NotEmpty(bob.Ask<NotifyTableWinnersParameter>(bob.Table, (int)WeltadorClientTableCallbackEnum.NotifyWinners, null).Winners);
            }
            finally
            {
                server::GameServer.StandIn.Pace = 1;
                Leave(t => t.TableViewModel.IsDumpTable);
            }
        }
    }
}
