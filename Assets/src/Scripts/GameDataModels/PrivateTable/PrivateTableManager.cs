/*
 * Keeps the client's list of private tables and builds reactive views of it from server replies:
 * OnGetTables loads lobby pages, OnGetUserTables sets the user's relation to each table, and
 * OnMemberChanged triggers a reload of the user's tables. Every known table lives in one origin
 * collection. Changes to it set a dirty flag that, throttled by five frames, rebuilds the sorted
 * PrivateTables array. UserPrivateTables and OwnerPrivateTables are kept as subsets of the origin,
 * NotiCount sums the joined counts of owned tables, and banned ids switch a table's state.
 * Initialize creates the subscriptions, and per-table subscriptions are also tied to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.GameDataModels.PrivateTable
{
    public class PrivateTableManager : SimpleManageObject
    {
        public PrivateTableConfig Config { get; set; }

        public bool IsRecoveryTable;

        /// <summary>
        /// Pages are 1-based, and this is the lower bound for both the current page and the page
        /// total.
        /// </summary>
        private const int MinPageIndex = 1;

        private int _pageIndex = MinPageIndex;
        public int PageIndex { get { return _pageIndex; } }
        private int _totalPages = MinPageIndex;
        public int TotalPages { get { return _totalPages; } }
        /// <summary>
        /// True while later pages remain, e.g. page 2 of 3 is true and page 3 of 3 is false.
        /// </summary>
        public bool IsShowMore { get { return PageIndex < TotalPages; } }

        private CompositeDisposable _disposable;
        /// <summary>
        /// Sum of JoinedCount over every owned table, recomputed after a five-frame throttle.
        /// </summary>
        public readonly ReactiveProperty<int> NotiCount = new ReactiveProperty<int>();
        /// <summary>
        /// Dirty flag: it is set with a forced notify, and the throttled handler resets it to
        /// false; the Where filter keeps that reset from triggering another pass.
        /// </summary>
        private readonly ReactiveProperty<bool> _updateNotiCount = new ReactiveProperty<bool>();
        /// <summary>
        /// The table most recently added or updated, force-notified so the same instance still
        /// reaches subscribers again.
        /// </summary>
        public readonly ReactiveProperty<PrivateTableViewModel> LastUpdatePrivateTable = new ReactiveProperty<PrivateTableViewModel>();
        /// <summary>
        /// Results of the last search, or null when the search reply held no list; these models are
        /// not in the origin unless already known.
        /// </summary>
        public readonly ReactiveProperty<PrivateTableViewModel[]> SearchedTables = new ReactiveProperty<PrivateTableViewModel[]>();
        /// <summary>
        /// Snapshot of the origin ordered by ShowIndex, replaced as a whole by
        /// DistributionAndSortBuddy.
        /// </summary>
        public readonly ReactiveProperty<PrivateTableViewModel[]> PrivateTables = new ReactiveProperty<PrivateTableViewModel[]>();
        /// <summary>
        /// Master list of every known table; the other collections hold the same instances.
        /// </summary>
        private readonly ReactiveCollection<PrivateTableViewModel> _privateTablesOrigin = new ReactiveCollection<PrivateTableViewModel>();
        public readonly ReactiveCollection<PrivateTableViewModel> UserPrivateTables = new ReactiveCollection<PrivateTableViewModel>();
        public readonly ReactiveCollection<PrivateTableViewModel> OwnerPrivateTables = new ReactiveCollection<PrivateTableViewModel>();
        /// <summary>
        /// One JoinedCount subscription per owned table, which must be disposed and removed
        /// together through DisposeAndRemoveJoinedCount.
        /// </summary>
        private readonly Dictionary<PrivateTableViewModel, IDisposable> _notiDisposables = new Dictionary<PrivateTableViewModel, IDisposable>();

        /// <summary>
        /// Last requested page; because a ReactiveProperty emits its current value on subscribe,
        /// Initialize also requests page 1 after the throttle.
        /// </summary>
        private readonly ReactiveProperty<int> _lastPrivateTablePage = new ReactiveProperty<int>(MinPageIndex);
        private readonly ReactiveProperty<bool> _updatePrivateTableNotify = new ReactiveProperty<bool>();
        /// <summary>
        /// Banned table ids; adding or removing an id sets the matching table's state through
        /// BanTableUpdate.
        /// </summary>
        private readonly ReactiveCollection<Guid> _banTableIds = new ReactiveCollection<Guid>();

        public PrivateTableManager()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            // Drops any earlier subscriptions so a repeated Initialize does not subscribe twice.
            DisposeSubscribe();
            _disposable = new CompositeDisposable();

            _privateTablesOrigin.ObserveAdd().Subscribe((privateTable) =>
            {
                LastUpdatePrivateTable.SetValueAndForceNotify(privateTable.Value);
                _updatePrivateTableNotify.SetValueAndForceNotify(true);
            }).AddTo(_disposable);
            _privateTablesOrigin.ObserveRemove().Subscribe((_) =>
            {
                _updatePrivateTableNotify.SetValueAndForceNotify(true);
            }).AddTo(_disposable);
            // Several adds, removes or updates inside five frames collapse into one re-sort.
            _updatePrivateTableNotify.Where((b) => b).ThrottleFrame(5).Subscribe((_) =>
            {
                DistributionAndSortBuddy();
                _updatePrivateTableNotify.Value = false;
            }).AddTo(_disposable);

            _banTableIds.ObserveAdd().Subscribe((tableId) =>
            {
                BanTableUpdate(tableId.Value, true);
            }).AddTo(_disposable);
            _banTableIds.ObserveRemove().Subscribe((tableId) =>
            {
                BanTableUpdate(tableId.Value, false);
            }).AddTo(_disposable);

            // Page requests inside five frames collapse, and only the last page is sent.
            _lastPrivateTablePage.ThrottleFrame(5).Subscribe(RequestGetTable).AddTo(_disposable);

            // NotiCount
            OwnerPrivateTables.ObserveCountChanged(true).Subscribe((_) =>
            {
                _updateNotiCount.SetValueAndForceNotify(true);
            }).AddTo(_disposable);
            _updateNotiCount.Where((b) => b).ThrottleFrame(5).Subscribe((_) =>
            {
                // For example, owned tables with JoinedCount 2 and 3 give NotiCount 5.
                NotiCount.Value = OwnerPrivateTables.Sum((model) => model.JoinedCount.Value);
                _updateNotiCount.Value = false;
            }).AddTo(_disposable);
        }

        public override void UnInitialize()
        {
            base.UnInitialize();
            // Removes every table, including the user's own, with reset set so no closed-table
            // alert is shown, before the subscriptions go away.
            ClearTable(true);
            DisposeSubscribe();
        }

        private void DisposeSubscribe()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        private void DistributionAndSortBuddy()
        {
            // OrderBy is stable, so tables with equal ShowIndex keep their origin order.
            PrivateTables.SetValueAndForceNotify(_privateTablesOrigin.OrderBy(table => table.ShowIndex).ToArray());
        }

        private void BanTableUpdate(Guid tableId, bool isBan)
        {
            // Also searches the search results, so a table known only from a search still gets its
            // state.
            var privateTable = GetPrivateTable(tableId, true);
            if (privateTable != null)
                privateTable.TableState = isBan ? PrivateTableState.Ban : PrivateTableState.Default;
            // The re-sort is requested even when no table matched the id.
            _updatePrivateTableNotify.SetValueAndForceNotify(true);
        }

        /// <summary>
        /// Keeps UserPrivateTables in line with State: any state other than None means the user has
        /// a relation to the table.
        /// </summary>
        private void TableStateUpdate(PrivateTableViewModel privateTable)
        {
            if (privateTable.State != TableMemberState.None)
            {
                if (!UserPrivateTables.Contains(privateTable))
                    UserPrivateTables.Add(privateTable);
            }
            else
            {
                if (UserPrivateTables.Contains(privateTable))
                    UserPrivateTables.Remove(privateTable);
                // A table that loses membership but is still banned gets the Ban state applied
                // again.
                if (_banTableIds.Any((banTableId) => banTableId.Equals(privateTable.Id)))
                    BanTableUpdate(privateTable.Id, true);
            }
        }

        public PrivateTableViewModel AddTableForLobby(TableForLobby table, TableMemberState state)
        {
            // No duplicate check is made here; UpdateTableForLobby adds only when the id is
            // unknown.
            var privateTable = new PrivateTableViewModel(table, state);
            _privateTablesOrigin.Add(privateTable);
            TableStateUpdate(privateTable);
            // Owned tables also feed NotiCount, through a subscription that checks JoinedCount
            // every frame.
            if (privateTable.IsOwner)
            {
                OwnerPrivateTables.Add(privateTable);
                _notiDisposables.Add(privateTable,
                    privateTable.JoinedCount.ObserveEveryValueChanged((v) => v.Value)
                        .Subscribe((_) => _updateNotiCount.SetValueAndForceNotify(true))
                        .AddTo(_disposable));
            }
            return privateTable;
        }

        private void DisposeAndRemoveJoinedCount(PrivateTableViewModel privateTable)
        {
            // The table must have an entry, because the indexer throws KeyNotFoundException
            // otherwise; the count is refreshed afterward.
            _notiDisposables[privateTable].Dispose();
            _notiDisposables.Remove(privateTable);
            _updateNotiCount.SetValueAndForceNotify(true);
        }

        public PrivateTableViewModel UpdateTableForLobby(TableForLobby table, TableMemberState? state = null)
        {
            var privateTable = GetPrivateTable(table.Id);
            // An unknown table is added with the given state, or None when no state is passed.
            if (privateTable == null)
                return AddTableForLobby(table, state ?? TableMemberState.None);
            privateTable.MemberCount = table.MemberCount;
            privateTable.IsTableActive = table.IsTableActive;
            // The creation time comes from the server and is converted to local time.
            privateTable.CreatedTime = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(table.Created);
            privateTable.LastGameTime = table.LastGameTime;
            privateTable.HandCount = table.Stat.HandCount;
            // Lobby pages pass no state, so only user-table replies change the relation.
            if (state != null)
            {
                privateTable.State = state.Value;
                TableStateUpdate(privateTable);
            }
            LastUpdatePrivateTable.SetValueAndForceNotify(privateTable);
            _updatePrivateTableNotify.SetValueAndForceNotify(true);
            return privateTable;
        }

        public void UpdateTableShowIndex(Guid tableId, int index)
        {
            // Only tables in the origin get an index; search-only models keep theirs.
            var privateTable = GetPrivateTable(tableId);
            if (privateTable == null)
                return;
            privateTable.ShowIndex = index;
        }

        public void UpdateTableInfo(Guid tableId, DateTime lastGameTime, TableStat stat, int coverImageId, string coverImageUrl, string topic)
        {
            // Does nothing for a table known only from search results, although UpdateTableSettig
            // alone would reach such a table.
            var privateTable = GetPrivateTable(tableId);
            if (privateTable == null)
                return;
            privateTable.LastGameTime = lastGameTime;
            privateTable.HandCount = stat.HandCount;
            UpdateTableSettig(tableId, coverImageId, coverImageUrl, topic);

            LastUpdatePrivateTable.SetValueAndForceNotify(privateTable);
        }

        public void UpdateTableSettig(Guid tableId, int coverImageId, string coverImageUrl, string topic, bool? isAutoRegister = null)
        {
            // Looks in the search results too, so settings reach search-only models.
            var privateTable = GetPrivateTable(tableId, true);
            if (privateTable == null)
                return;
            privateTable.Topic = topic;
            privateTable.CoverImageId = coverImageId;
            privateTable.CustomCoverImageUrl = coverImageUrl;
            if (isAutoRegister != null)
                privateTable.IsAutoRegister = isAutoRegister.Value;
        }

        public void RemoveTable(Guid tableId, bool isReset = false)
        {
            var privateTable = GetPrivateTable(tableId);
            if (privateTable != null)
            {
                // The closed-by-owner alert is shown only outside a reset, when the user had a
                // relation to the table and is not its owner.
                if (!isReset)
                {
                    if (privateTable.State != TableMemberState.None)
                        if (privateTable.IsOwner.Equals(false))
                            SystemAlert.SetMessage("PrivateTable", "TableIsClosedByOwner", new object[] { privateTable.Name }, ButtonType.Ok).SetDialog(DialogType.Modal);
                }
                // Each removal fires the origin's remove event, and these collapse into one
                // throttled re-sort.
                _privateTablesOrigin.Remove(privateTable);
                if (UserPrivateTables.Contains(privateTable))
                    UserPrivateTables.Remove(privateTable);
                if (OwnerPrivateTables.Contains(privateTable))
                {
                    OwnerPrivateTables.Remove(privateTable);
                    // An owned table also loses its JoinedCount subscription, and the count is
                    // recomputed.
                    DisposeAndRemoveJoinedCount(privateTable);
                }
                privateTable.Dispose();
            }
        }

        public void ClearTable(bool isAllClear = false)
        {
            // Without isAllClear, the user's own tables survive; ids are collected first because
            // RemoveTable changes the collection being read.
            Guid[] tableIds = _privateTablesOrigin.Where((model) => isAllClear || !UserPrivateTables.Contains(model)).Select((model) => model.Id).ToArray();
            foreach (var tableId in tableIds)
            {
                RemoveTable(tableId, isAllClear);
            }

            // Drops any JoinedCount subscriptions whose table is no longer in the origin.
            PrivateTableViewModel[] notiTableKeys = _notiDisposables.Keys.Where((model) => !_privateTablesOrigin.Contains(model)).ToArray();
            foreach (var privateTable in notiTableKeys)
            {
                DisposeAndRemoveJoinedCount(privateTable);
            }
        }

        public void UpdateSearchTables(List<TableForLobby> tables)
        {
            if (tables == null)
            {
                SearchedTables.SetValueAndForceNotify(null);
                return;
            }
            // Known tables reuse their existing model so state stays shared; unknown ones get a
            // new model with state None that is not added to the origin.
            var list = tables.ConvertAll((table) => GetPrivateTable(table.Id) ?? new PrivateTableViewModel(table, TableMemberState.None));
            // Ordered by ShowIndex, then by more members first.
            SearchedTables.SetValueAndForceNotify(list.OrderBy(table => table.ShowIndex).ThenByDescending(x => x.MemberCount).ToArray());
        }

        public PrivateTableViewModel GetPrivateTable(Guid tableId, bool withSearchTable = false)
        {
            // The origin is searched first; the search results are used only when asked for and
            // the origin has no match.
            var privateTable = _privateTablesOrigin.FirstOrDefault((tableViewModel) => tableViewModel.Id == tableId);
            if (!withSearchTable)
                return privateTable;
            return privateTable ?? GetSearchPrivateTable(tableId);
        }

        public PrivateTableViewModel GetSearchPrivateTable(Guid tableId)
        {
            return SearchedTables.Value == null ? null : SearchedTables.Value.FirstOrDefault((tableViewModel) => tableViewModel.Id == tableId);
        }

        private void RequestGetTable(int pageIndex)
        {
            // A page past the known total is skipped; before the first reply TotalPages is 1, so
            // only page 1 can be sent.
            if (pageIndex > TotalPages)
                return;
            SocketClientProtocolSender.Instance.GetTables(
                TableInformationType.Private,
                null,
                pageIndex,
                10,
                true,
                TableListSort.Default
            );
        }
        public void GetPrivateTablePage(int pageIndex)
        {
            _lastPrivateTablePage.SetValueAndForceNotify(pageIndex);
        }

        public void UpdatePage(int pageIndex, int totalPages)
        {
            // For example, a total of 0 becomes 1, and page 5 with 3 pages becomes 3.
            _totalPages = Mathf.Max(totalPages, MinPageIndex);
            _pageIndex = Mathf.Clamp(pageIndex, MinPageIndex, _totalPages);
            _updatePrivateTableNotify.SetValueAndForceNotify(true);
        }

        /// <summary>A page of private tables; page 1 starts the list again, keeping the user's own tables.</summary>
        public void OnGetTables(GetTablesResponse response)
        {
            if (response.Result != ResultCode.Success)
                return;
            // The first page rebuilds the list, so every table except the user's own is dropped.
            if (response.PageIndex <= MinPageIndex)
                ClearTable();
            UpdatePage(response.PageIndex, response.TotalPages);
            var tables = response.Tables ?? new List<TableForLobby>();
            for (var i = 0; i < tables.Count; i++)
            {
                UpdateTableForLobby(tables[i]);
                // For example, the second page with 10 tables gives indexes 10 to 19, so later
                // pages sort after earlier ones.
                UpdateTableShowIndex(tables[i].Id, (response.PageIndex - 1) * tables.Count + i);
            }
        }

        /// <summary>The user's own tables with their states; a table missing from the reply has no relation any more.</summary>
        public void OnGetUserTables(GetUserTablesResponse response)
        {
            if (response.Result != ResultCode.Success)
                return;
            var tables = response.UserTables ?? new List<UserTable>();
            foreach (var table in tables)
                UpdateTableForLobby(table.Table, table.State);
            // User tables missing from the reply are set to None, which takes them out of
            // UserPrivateTables; ToArray is needed because that list changes inside the loop.
            foreach (var left in UserPrivateTables.Where(model => tables.All(table => table.Table.Id != model.Id)).ToArray())
                UpdateTableForLobby(left.TableForLobby, TableMemberState.None);
            if (response.BanTableIds != null)
                AddBanTables(response.BanTableIds);
        }

        /// <summary>A reply that changed the user's relation to a table: a failure is shown, a success reloads the user's tables.</summary>
        public void OnMemberChanged(Response response)
        {
            if (response.Result != ResultCode.Success)
                SystemAlert.SetMessage("AlertLabel", response.Result.ToString(), ButtonType.Ok).SetDialog(DialogType.Modal);
            else
                SocketClientProtocolSender.Instance.GetUserTables();
        }

        public void AddBanTables(List<Guid> tableIds)
        {
            foreach (var tableId in tableIds)
                AddBanTable(tableId);
        }
        public void AddBanTable(Guid tableId)
        {
            // Duplicates are ignored, so the add event fires only once per id.
            if (!_banTableIds.Contains(tableId))
                _banTableIds.Add(tableId);
        }

        public void RemoveBanTable(Guid tableId)
        {
            // Removing an id fires the remove event, which sets the table back to Default; an
            // unknown id changes nothing.
            _banTableIds.Remove(tableId);
        }
    }
}
