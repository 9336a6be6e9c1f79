using System.Linq;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Tests.Support;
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

        public PrivateTableJobTests(ClientFixture fixture) { f = fixture; }

        PrivateTableViewModel Listed(string name)
        {
            PrivateTableViewModel model = null;
            f.RunUntil(() => (model = (M.PrivateTables.Value ?? new PrivateTableViewModel[0]).FirstOrDefault(t => t.Name == name)) != null);
            return model;
        }

        [Fact]
        public void ListsAndSearchesPrivateTables()
        {
            M.GetPrivateTablePage(1);
            Assert.NotNull(Listed("Bob Home Game"));
            Assert.False(M.IsShowMore);
            SocketClientProtocolSender.Instance.SearchTable("Invite", TableInformationType.Private);
            Assert.True(f.RunUntil(() => M.SearchedTables.Value != null && M.SearchedTables.Value.Select(t => t.Name).SequenceEqual(new[] { "Bob Invite Table" })));
        }

        [Fact(Skip = "the cover list needs the PrivateTableCover sprite atlas, which ResourceManager reads from a downloaded asset bundle")]
        public void CreatesAPrivateTableFromThePurchaseTablePopup()
        {
            Assert.True(f.RunUntil(() => M.Config != null));
            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PurchaseTable);
            Assert.True(f.RunUntil(() => f.IsOpen(PopupStyle.PurchaseTable)));
            f.Do("type TitleInput Alice Club");
            f.Do("click CreateButton");
            PrivateTableViewModel mine = null;
            Assert.True(f.RunUntil(() => (mine = M.OwnerPrivateTables.FirstOrDefault(t => t.Name == "Alice Club")) != null));
            Assert.Equal(PrivateTableState.MyRoom, mine.TableState);
            SocketClientProtocolSender.Instance.ClosePrivateTable(mine.Id);
            Assert.True(f.RunUntil(() => M.GetPrivateTable(mine.Id) == null));
        }

        [Fact]
        public void AsksToJoinAndCancelsFromTheDetailPopup()
        {
            M.GetPrivateTablePage(1);
            var table = Listed("Bob Home Game");
            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PrivateTableDetail, UIPopupPrivateTableDetail.ConfirmType.Join, table);
            f.Do("click BlueButton");
            Assert.True(f.RunUntil(() => table.TableState == PrivateTableState.Joined));
            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PrivateTableDetail, UIPopupPrivateTableDetail.ConfirmType.Wait, table);
            f.Do("click RedButton");
            f.Do("click OkButton");
            Assert.True(f.RunUntil(() => table.TableState == PrivateTableState.None));
            f.RunUntil(() => !f.IsOpen(PopupStyle.PrivateTableDetail), 2);
        }

        [Fact]
        public void DeclinesAnInvitationFromTheDetailPopup()
        {
            PrivateTableViewModel table = null;
            Assert.True(f.RunUntil(() => (table = M.UserPrivateTables.FirstOrDefault(t => t.Name == "Bob Invite Table")) != null));
            Assert.Equal(PrivateTableState.Invited, table.TableState);
            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PrivateTableDetail, UIPopupPrivateTableDetail.ConfirmType.Join, table);
            f.Do("click RedButton");
            Assert.True(f.RunUntil(() => table.TableState == PrivateTableState.None));
        }

        [Theory(Skip = "the PC lobby popup has no LobbyView among its children yet, so DumpTableButton is never built")]
        [InlineData(50, false)]
        [InlineData(100000, true)]
        public void PracticeTableNeedsABalanceOf100(long balance, bool opens)
        {
            var hero = ManageObjectFacade.HeroModel;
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
                foreach (var table in ManageObjectFacade.MultiTableManager.OpenedTableList.Where(t => t != null && t.TableViewModel.IsDumpTable).ToList())
                    ManageObjectFacade.MultiTableManager.LeaveTable(table.TableViewModel.TableId);
            }
        }
    }
}
