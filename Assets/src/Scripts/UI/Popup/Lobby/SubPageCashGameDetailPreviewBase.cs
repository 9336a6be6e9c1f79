/*
 * Shows a paged preview of the lobby's cash-game tables for the selected table type, several
 * tables per page, with swipe dots and prev/next buttons. Initialize wires the scroll views,
 * buttons and server-table add/remove streams into one composite subscription. Show builds the
 * sorted table list on the next frame, and RefreshPreviewTableList turns it into a page count.
 * Each page change binds that page's table items and asks the server for their players. The
 * replies, plus a timer poll, fill those items in. Hide and Clear release the per-table
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Item;
using Norsatix.Services.Protocol.GameTable;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.Util.Display;
using Weltador.Common;
using TableType = Norsatix.Services.Protocol.GameTable.TableType;

namespace Assets.Scripts.UI.Popup.Lobby
{
    /// <summary>
    /// Derived Holdem and Omaha pages reuse this behaviour; PreviewTableType decides which game
    /// type GetGameType reports for table sprites.
    /// </summary>
    public class SubPageCashGameDetailPreviewBase : PcLobbyBase
    {
        [Header("[ScrollViewGroup]")] public ReuseComponent CashGameDetailScrollView;
        public SnapScroll CashGameDetailSnapScrollView;

        [Header("[ScrollSwipeGroup]")] public ScrollSwipeDot ScrollSwipeDot;
        public Button PrevButton;
        public Button NextButton;

        [Header("[BackgroundGroup]")] public Image BackgroundImage;

        [Header("[LoadingGroup]")] public GameObject SmallLoading;

        [Header("[TableConfgGroup]")]
        [Tooltip("캐쉬게임 프리뷰 화면에 보이는 테이블 갯수 설정")]
        public int PreviewTableCount = 6;
        public PreviewTableType PreviewTableType = PreviewTableType.Max;
        public float PreviewTableUpdateTime = 1.0f;


        private TableType _tableType;
        /// <summary>
        /// Tables for the current type, keyed by their name suffix as a string, so only one table
        /// per suffix is kept; GetPreviewTable reads it by position.
        /// </summary>
        private readonly Dictionary<string, TableForLobby> _previewTableList = new Dictionary<string, TableForLobby>();
        /// <summary>
        /// Seat-selection subscription for each table item bound on the current page, disposed
        /// whenever the page is rebuilt or cleared.
        /// </summary>
        private readonly Dictionary<UIItemCashGameDetailTable, IDisposable> _disposablePreviewTables = new Dictionary<UIItemCashGameDetailTable, IDisposable>();
        /// <summary>
        /// Table items on the current page keyed by table id; these ids are what the player poll
        /// requests and what player responses are matched against.
        /// </summary>
        private readonly Dictionary<Guid, UIItemCashGameDetailTable> _observePreviewTableList = new Dictionary<Guid, UIItemCashGameDetailTable>();

        private CompositeDisposable _disposable;
        private IDisposable _refreshTableDisposable;

        /// <summary>
        /// When the composite exists only it is disposed; the refresh handle is disposed here only
        /// when there is no composite.
        /// </summary>
        private void Dispose()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
            else
            {
                if (_refreshTableDisposable != null)
                {
                    _refreshTableDisposable.Dispose();
                    _refreshTableDisposable = null;
                }
            }
        }

        protected override void UnInitialize()
        {
            Dispose();
        }

        public override void Initialize()
        {
            base.Initialize();

            if (!IsValidScrollView())
                return;

            // Dropping the previous composite before creating a new one keeps a repeated
            // Initialize from stacking duplicate subscriptions.
            Dispose();

            _disposable = new CompositeDisposable();

            Clear();

            CashGameDetailScrollView.UpdateItem = UpdateItem;
            CashGameDetailSnapScrollView.OnPositionChanged = OnPositionChanged;
            ScrollSwipeDot.OnClickSwipeDot = OnClickSwipeDot;

            PrevButton.onClick.AsObservable().Subscribe(_ => { MovePrev(CashGameDetailSnapScrollView); }).AddTo(_disposable);
            NextButton.onClick.AsObservable().Subscribe(_ => { MoveNext(CashGameDetailSnapScrollView); }).AddTo(_disposable);
            // A new server table of the selected type rebuilds the whole sorted list, since its
            // suffix may land it on any page.
            ManageObjectFacade.LobbyTableListModel.OriginTableForLobbyFromServer.ObserveAdd().Subscribe(keyValuePair =>
            {
                if (_tableType == null)
                {
                    return;
                }
                var tableForLobby = keyValuePair.Value;
                if (tableForLobby == null)
                {
                    return;
                }

                if (tableForLobby.TableType.Id.Equals(_tableType.Id))
                {
                    UpdatePreviewTableList(_tableType);
                }
            }).AddTo(_disposable);
            // Removal is handled one table at a time instead, keeping the other tables bound.
            ManageObjectFacade.LobbyTableListModel.OriginTableForLobbyFromServer.ObserveRemove().Subscribe(keyValuePair =>
            {
                if (_tableType == null)
                {
                    return;
                }

                var tableForLobby = keyValuePair.Value;
                if (tableForLobby == null)
                {
                    return;
                }

                if (tableForLobby.TableType.Id.Equals(_tableType.Id))
                {
                    RemovePreviewTable(keyValuePair.Key, tableForLobby);
                }
            }).AddTo(_disposable);
            // Polls player counts every PreviewTableUpdateTime seconds, but only after loading has
            // finished, while the page is visible and at least one table is bound; it is also tied
            // to the GameObject's lifetime.
            _disposable.Add(Observable.Interval(TimeSpan.FromSeconds(PreviewTableUpdateTime))
                .Where(_ => !SmallLoading.activeSelf && gameObject.activeInHierarchy && _observePreviewTableList.Count > 0)
                .Subscribe(_ =>
                {
                    if (_refreshTableDisposable != null)
                    {
                        _refreshTableDisposable.Dispose();
                        _refreshTableDisposable = null;
                    }
                    GetPreviewMultiTablePlayers(_observePreviewTableList.Keys.ToList());
                }).AddTo(gameObject));
            // Player responses arrive through the message broker, so any GetMultiTablePlayers
            // reply is routed here and filtered by table id.
            MessageBroker.Default.Receive<GetMultiTablePlayersResponse>().Subscribe(SetPreviewMultiTablePlayers).AddTo(_disposable);
        }

        public override void ActiveLobby()
        {
            base.ActiveLobby();
        }

        public override void InactiveLobby()
        {
            base.InactiveLobby();
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            if (!IsValidScrollView())
                return;

            // Only manual-join table types get a preview; for others the page stays as it was and
            // the loading indicator is not shown.
            _tableType = ManageObjectFacade.LobbyViewModel.SelectedTableType;
            if (_tableType == null || _tableType.JoinType != JoinGameType.Manual)
                return;

            try
            {
                SmallLoading.SetActive(true);
                // Building the list waits one frame; the loading indicator stays visible until
                // SetPreviewMultiTablePlayers handles a non-empty reply.
                Observable.NextFrame().Subscribe(_ =>
                {
                    SetBackgroundImage(_tableType.StageId);
                    UpdatePreviewTableList(_tableType);
                }).AddTo(_disposable);
            }
            catch (Exception)
            {
                SmallLoading.SetActive(false);
            }
        }

        public override void Hide()
        {
            base.Hide();
            Clear();
        }

        /// <summary>
        /// Changes only the background and the table sprites of every page; the stored table type
        /// and the table list stay as they are.
        /// </summary>
        public void UpdateTableType(TableType tableType)
        {
            if (tableType == null)
            {
                return;
            }

            SetBackgroundImage(tableType.StageId);

            for (var i = 0; i < CashGameDetailScrollView.Count; i++)
            {
                var context = CashGameDetailScrollView.GetContext<UIItemCashGameDetailTableColumn>(i);
                if (context == null)
                {
                    continue;
                }
                context.SetTableSprite(tableType.StageId, GetGameType(PreviewTableType));
            }
        }    
        
        /// <summary>
        /// Releases seat subscriptions and resets bound items to empty with a player count of 0
        /// before emptying all three dictionaries.
        /// </summary>
        public void Clear()
        {
            foreach(var kv in _disposablePreviewTables)
            {
                kv.Value.Dispose();
            }
            foreach (var kv in _observePreviewTableList)
            {
                var tableItem = kv.Value;
                if (tableItem == null)
                {
                    continue;
                }

                tableItem.Clear();
                tableItem.TablePlayerCount.Value = 0;
            }
            _previewTableList.Clear();
            _disposablePreviewTables.Clear();
            _observePreviewTableList.Clear();
        }

        /// <summary>
        /// Does nothing on the first page; MoveNext likewise stops at the last page.
        /// </summary>
        public void MovePrev(SnapScroll snapScroll)
        {
            if (snapScroll == null)
            {
                return;
            }
            if (snapScroll.PositionIndex == 0)
            {
                return;
            }

            snapScroll.PositionIndex--;
        }

        public void MoveNext(SnapScroll snapScroll)
        {
            if (snapScroll == null)
            {
                return;
            }

            if (snapScroll.PositionIndex + 1 >= snapScroll.Count)
            {
                return;
            }

            snapScroll.PositionIndex++;
        }

        private void UpdateItem(int index, GameObject go) { }

        /// <summary>
        /// Rebinds the visible page: earlier seat subscriptions are dropped, then each of the
        /// page's PreviewTableCount slots is filled from the list. Slots past the end of the list
        /// are cleared and shown as inactive.
        /// </summary>
        private void OnPositionChanged(int index)
        {
            var context = CashGameDetailScrollView.GetContext<UIItemCashGameDetailTableColumn>(index);
            if (context == null)
            {
                Debug.Log(string.Format("Invalid ScrollView Context - Index : {0}", index));
                return;
            }

            context.SetTableSprite(_tableType.StageId, GetGameType(PreviewTableType));

            foreach(var kv in _disposablePreviewTables)
            {
                kv.Value.Dispose();
            }

            _disposablePreviewTables.Clear();
            _observePreviewTableList.Clear();

            for (var i = 0; i < PreviewTableCount; i++)
            {
                var table = context.GetPreviewTable(i);
                if (table == null)
                {
                    continue;
                }

                table.gameObject.SetActive(true);

                // Page index to list position; with 6 tables per page, slot 3 of page 2 reads
                // entry 2*6+3 = 15.
                var tableIndex = index * PreviewTableCount + i;
                var data = GetPreviewTableViewModel(tableIndex);
                if (data == null)
                {
                    table.Clear();
                    table.SetActiveTable(false);
                    continue;
                }

                // A table that is no longer in the server model is shown as inactive but still
                // bound.
                table.SetActiveTable(ManageObjectFacade.LobbyTableListModel.OriginTableForLobbyFromServer.ContainsKey(data.TableId));
                table.UpdatePreviewTableViewModel(data);
                // Only values above -2 trigger a join; writing -2 back right away lets the same
                // seat be picked again later. tableIndex is captured per slot, so the join looks
                // up the table by its list position when the seat is picked.
                _disposablePreviewTables.Add(table, table.TakeSeatIndex.Where(v => v > -2).Subscribe(seatIndex =>
                {
                    table.TakeSeatIndex.Value = -2;
                    SetJoinTableSeatIndex(seatIndex, tableIndex);
                }).AddTo(_disposable));

                _observePreviewTableList.Add(data.TableId, table);
            }

            // Requests players for the new page right away instead of waiting for the next poll
            // tick.
            GetPreviewMultiTablePlayers(_observePreviewTableList.Keys.ToList());

            // The swipe dot is moved one frame later.
            Observable.NextFrame().Subscribe(_ =>
            {
                if (ScrollSwipeDot != null)
                {
                    ScrollSwipeDot.SetIndex(index);
                }
            }).AddTo(_disposable);
        }

        /// <summary>
        /// Dot clicks outside the page range, or on the current page, are ignored.
        /// </summary>
        private void OnClickSwipeDot(int index)
        {
            if (CashGameDetailSnapScrollView.Count <= index)
            {
                return;
            }

            if (CashGameDetailSnapScrollView.PositionIndex == index)
            {
                return;
            }

            CashGameDetailSnapScrollView.PositionIndex = index;
        }

        private void SetBackgroundImage(int level)
        {
            // Levels of 0 or below keep the current background.
            if (level <= 0)
            {
                return;
            }

            if (BackgroundImage == null)
            {
                return;
            }

            BackgroundImage.sprite = ManageObjectFacade.SpritePool.GetCashGameDetailStageSprite(level);
        }

        private void GetPreviewMultiTablePlayers(List<Guid> tableIdList)
        {
            SocketClientProtocolSender.Instance.GetMultiTablePlayers(tableIdList);
        }

        private void SetPreviewMultiTablePlayers(GetMultiTablePlayersResponse response)
        {
            // An empty reply returns early, so the loading indicator is not hidden by it.
            if (response.TablePlayers.Count <= 0)
            {
                return;
            }

            for (int cnt = response.TablePlayers.Count, i = 0; i < cnt; i++)
            {
                var tablePlayer = response.TablePlayers[i];
                if (tablePlayer == null)
                {
                    continue;
                }

                // Replies for tables not on the current page, for example after a page change, are
                // skipped.
                if (!_observePreviewTableList.ContainsKey(tablePlayer.TableId))
                {
                    continue;
                }

                var tableItem = _observePreviewTableList[tablePlayer.TableId];
                if (tableItem == null)
                {
                    Debug.LogError(string.Format("[SetPreviewMultiTablePlayers][Invalid TablePlayer Data][TabId : {0}]", tablePlayer.TableId));
                    // A null bound item stops processing of the rest of the reply and leaves the
                    // loading indicator as it is.
                    return;
                }
                tableItem.UpdateTablePlayers(tablePlayer.Players);
                tableItem.UpdateReservedPlayers(tablePlayer.ReservedPlayers);
                tableItem.TablePlayerCount.Value = tablePlayer.Players.Count;
            }

            Observable.NextFrame().Where(_ => SmallLoading.activeSelf).Subscribe(_ => { SmallLoading.SetActive(false); }).AddTo(_disposable);
        }

        #region Utility
        private bool IsValidScrollView()
        {
            if (CashGameDetailScrollView == null ||
                CashGameDetailSnapScrollView == null ||
                ScrollSwipeDot == null)
            {
                Debug.Log("[RJ] SubPageCashGameDetailPreviewBase() - Invalid ScrollView Component");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the dictionary from the sorted list; when two tables share a suffix, the one
        /// that comes first after sorting is kept.
        /// </summary>
        private void UpdatePreviewTableList(TableType tableType)
        {
            if (tableType == null)
            {
                return;
            }

            var previewTopTableList = GetPreviewTableList(tableType);
            if (previewTopTableList == null)
            {
                return;
            }

            _previewTableList.Clear();
            for (int i = 0, cnt = previewTopTableList.Count; i < cnt; i++)
            {
                var tableForLobby = previewTopTableList[i];
                if (tableForLobby == null)
                {
                    continue;
                }

                var key = GetTableForLobbyKey(tableForLobby.Name.Suffix);
                if (_previewTableList.ContainsKey(key))
                {
                    continue;
                }
                _previewTableList.Add(key, tableForLobby);
            }
            RefreshPreviewTableList();
        }

        private void RemovePreviewTable(Guid tableId, TableForLobby tableForLobby)
        {
            if (tableForLobby == null)
            {
                return;
            }

            var tableForLobbyKey = GetTableForLobbyKey(tableForLobby.Name.Suffix);
            // Removes the entry only when the table stored under that suffix is the removed one,
            // so another table that shares the suffix is kept.
            if (!_previewTableList.ContainsKey(tableForLobbyKey) || _previewTableList[tableForLobbyKey].Id != tableId)
            {
                return;
            }

            _previewTableList.Remove(tableForLobbyKey);
            if (_observePreviewTableList.ContainsKey(tableId))
            {
                _observePreviewTableList[tableId].Clear();
                _observePreviewTableList.Remove(tableId);
            }
            RefreshPreviewTableList();
        }

        /// <summary>
        /// Page count is the ceiling of tables per page: 13 tables at 6 per page gives
        /// truncate(2.16) = 2 plus 1 for the remainder, so 3 pages; no tables gives 0 pages. The
        /// current page is then rebound.
        /// </summary>
        private void RefreshPreviewTableList()
        {
            var groupCount = Math.Truncate((double)_previewTableList.Count / PreviewTableCount);
            var plusCount = _previewTableList.Count % PreviewTableCount;
            var totalPageCount = groupCount + (plusCount > 0 ? 1 : 0);

            CashGameDetailScrollView.SetCount((int)totalPageCount);
            CashGameDetailSnapScrollView.SetCount((int)totalPageCount);
            ScrollSwipeDot.SetCount((int)totalPageCount);
            OnPositionChanged(CashGameDetailSnapScrollView.PositionIndex);
        }

        /// <summary>
        /// Returns null without a model; otherwise it returns the server tables of the given type,
        /// ordered by name suffix ascending.
        /// </summary>
        private List<TableForLobby> GetPreviewTableList(TableType tableType)
        {
            if (tableType == null ||
                ManageObjectFacade.LobbyTableListModel == null)
            {
                return null;
            }

            var result = ManageObjectFacade.LobbyTableListModel.OriginTableForLobbyFromServer.Values
                .Where(tableForLobby => tableForLobby.TableType.Id.Equals(tableType.Id))
                .ToList();

            result.Sort((x, y) => x.Name.Suffix.CompareTo(y.Name.Suffix));

            return result;
        }

        /// <summary>
        /// PreviewTableType.Max and any other unmapped value give GameType.UnKnown.
        /// </summary>
        private GameType GetGameType(PreviewTableType type)
        {
            switch (type)
            {
                case PreviewTableType.HoldemDetail:
                    return GameType.Holdem;
                case PreviewTableType.OmahaDetail:
                    return GameType.Omaha;
                default:
                    return GameType.UnKnown;
            }
        }

        private PreviewTableViewModel GetPreviewTableViewModel(int index)
        {
            var tableForLobby = GetPreviewTable(index);
            if (tableForLobby == null)
            {
                return null;
            }

            var result = new PreviewTableViewModel
            {
                TableId = tableForLobby.Id,
                TableType = tableForLobby.TableType,
                SmallBlind = tableForLobby.Stake.SmallBlind,
                BigBlind = tableForLobby.Stake.BigBlind,
                MaxBuyIn = tableForLobby.Stake.MaxBuyIn,
                MinBuyIn = tableForLobby.Stake.MinBuyIn,
                TableName = string.Format("{0} {1}", tableForLobby.Name.Id, tableForLobby.Name.Suffix),
            };
            return result;
        }

        /// <summary>
        /// Positional lookup over the dictionary's key enumeration; an index at or past the count
        /// gives null.
        /// </summary>
        private TableForLobby GetPreviewTable(int index)
        {
            if (_previewTableList.Count <= index)
            {
                return null;
            }
            var key = _previewTableList.Keys.ElementAt(index);
            if (!_previewTableList.ContainsKey(key))
            {
                return null;
            }
            return _previewTableList[key];
        }

        private void SetJoinTableSeatIndex(int seatIndex, int index)
        {
            var tableForLobby = GetPreviewTable(index);
            if (tableForLobby == null)
            {
                return;
            }

            // seatIndex is passed through as the selected item reported it.
            ManageObjectFacade.MultiTableManager.JoinTableForLobby(tableForLobby, seatIndex);
        }

        /// <summary>
        /// The int suffix is turned into its string form to make the dictionary key.
        /// </summary>
        private string GetTableForLobbyKey(int suffix)
        {
            return string.Format("{0}", suffix);
        }
        #endregion
    }
}
