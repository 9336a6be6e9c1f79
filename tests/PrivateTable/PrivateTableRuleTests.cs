/*
 * Pins down how PrivateTableViewModel and PrivateTableManager turn a table's membership,
 * ownership, paging numbers and bans into the state the private-table lists show. The Table helper
 * builds a minimal private hold'em table whose owner is either the hero or a random account, with
 * a fresh Id on each call. Each test reads the resulting state straight off the view model or the
 * manager.
 */
using System;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.ManageObject;
using Norsatix.Services.Protocol.GameTable;
using Tests.Support;
using Weltador.Common;
using Xunit;
using AccountContract = Norsatix.Services.Protocol.Account.Account;

namespace Tests.PrivateTable
{
    /// <summary>The rules the private-table jobs rest on: state of a table in the lists, paging, bans.</summary>
    [Collection("client")]
    public class PrivateTableRuleTests
    {
        public PrivateTableRuleTests(ClientFixture fixture) { }

        static TableForLobby Table(bool ownedByHero)
        {
            return new TableForLobby
            {
                Id = Guid.NewGuid(), Name = new TableName { Id = "t" }, Stat = new TableStat(), Topic = "", Created = DateTime.UtcNow,
                TableType = new TableType { GameType = GameType.Holdem, Category = TableInformationType.Private },
                TableForPrivate = new TableForPrivate { Owner = new AccountContract { UserId = ownedByHero ? ManageObjectFacade.HeroModel.UserId : Guid.NewGuid() } },
            };
        }

        /// <summary>
        /// Without ownership, the member state maps one to one onto the list state. When the
        /// owner's UserId is the hero's, MyRoom wins whatever the member state.
        /// </summary>
        [Theory]
        [InlineData(TableMemberState.None, false, PrivateTableState.None)]
        [InlineData(TableMemberState.Registered, false, PrivateTableState.Registered)]
        [InlineData(TableMemberState.Invited, false, PrivateTableState.Invited)]
        [InlineData(TableMemberState.Joined, false, PrivateTableState.Joined)]
        [InlineData(TableMemberState.Registered, true, PrivateTableState.MyRoom)]
        [InlineData(TableMemberState.None, true, PrivateTableState.MyRoom)]
        public void MemberStateGivesTheListStateAndTheOwnerSeesHisRoom(TableMemberState state, bool owner, PrivateTableState expected)
        {
            Assert.Equal(expected, new PrivateTableViewModel(Table(owner), state).TableState);
        }

        /// <summary>
        /// UpdatePage clamps its input: page 5 of 3 becomes 3 of 3, and 0 of 0 becomes page 1 of 1,
        /// so there is always one page. Page 2 of 4 leaves more to load, so IsShowMore is true,
        /// while a last page gives false.
        /// </summary>
        [Theory]
        [InlineData(5, 3, 3, 3, false)]
        [InlineData(0, 0, 1, 1, false)]
        [InlineData(2, 4, 2, 4, true)]
        public void PagesStayWithinTheTotal(int page, int total, int expectedPage, int expectedTotal, bool more)
        {
            var manager = new PrivateTableManager();
            manager.UpdatePage(page, total);
            Assert.Equal(expectedPage, manager.PageIndex);
            Assert.Equal(expectedTotal, manager.TotalPages);
            Assert.Equal(more, manager.IsShowMore);
        }

        [Fact]
        public void BanMarksTheTableAndComesBackWhenMembershipEnds()
        {
            var manager = new PrivateTableManager();
            // Initialize is paired with UnInitialize in finally, so the manager's setup never
            // outlives the test.
            manager.Initialize();
            try
            {
                var table = Table(false);
                var model = manager.AddTableForLobby(table, TableMemberState.None);
                manager.AddBanTable(table.Id);
                // A ban overrides the None membership.
                Assert.Equal(PrivateTableState.Ban, model.TableState);
                manager.RemoveBanTable(table.Id);
                // Removing the ban gives Default, not the None state the table had before.
                Assert.Equal(PrivateTableState.Default, model.TableState);
                manager.AddBanTable(table.Id);
                manager.UpdateTableForLobby(table, TableMemberState.Registered);
                // Membership outranks a ban that is still recorded.
                Assert.Equal(PrivateTableState.Registered, model.TableState);
                manager.UpdateTableForLobby(table, TableMemberState.None);
                // Once membership ends, the recorded ban shows again, so bans are kept apart from
                // membership instead of being overwritten by it.
                Assert.Equal(PrivateTableState.Ban, model.TableState);
            }
            finally { manager.UnInitialize(); }
        }
    }
}
