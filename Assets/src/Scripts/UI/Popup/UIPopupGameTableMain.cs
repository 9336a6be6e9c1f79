/*
 * A popup that keeps one tab button for each opened multi-table game. It draws those buttons from
 * a pool of prefab instances created once under fixed slot anchors, and keeps them in step with
 * the table manager's opened-table list, its last selected table and its view mode. Each added
 * table takes a pooled button into _openedTableInfos, and each removed table sends its button back
 * to the queue. SelectOpenTableItem marks one entry as selected, can ask the manager to show that
 * table, records _selectTableIndex and lays the buttons out again through SortButtons. Initialize
 * must run before any table is added, because AddButton dequeues from the pool that Initialize
 * fills.
 */
namespace Assets.Scripts.UI.Popup
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common;
    using ManageObject;
    using Norsatix.Services.Protocol.GameTable;
    using TableData;
    using UI.Popup.GameTable;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;
    using Util;

    /// <summary>
    /// Overrides the PopupBase lifecycle hooks Initialize, Show, Hide and UnInitialize.
    /// </summary>
    public class UIPopupGameTableMain : PopupBase
    {
        /// <summary>
        /// Slot anchors for the buttons. Slot i holds the button of the i-th opened table, and the
        /// slot right after the last opened table can hold one spare add button.
        /// </summary>
        public GameObject[] OpenedTableButtonPos;

        public GameObject MultiViewBgGameObject;

        public GameObject MultiViewGuideGameObject;

        public GameObject ViewModesGameObject;

        public Button TurnTableSwitchButton;

        public Toggle FullViewToggle;

        public Toggle TileViewToggle;

        public Toggle MultiViewToggle;

        /// <summary>
        /// Item view models keyed by table id. One is created the first time a table's local player
        /// view model is non-null, and it is removed in RemoveButton.
        /// </summary>
        public ReactiveDictionary<Guid, OpenedTableItemViewModel> OpenedTableItemViewModels =
            new ReactiveDictionary<Guid, OpenedTableItemViewModel>();

        /// <summary>
        /// Unused button mediators. AddButton dequeues from it and RemoveButton enqueues into it,
        /// so the opened count plus the queue length always equals the number of buttons built.
        /// Queue.Dequeue throws InvalidOperationException when the queue is empty.
        /// </summary>
        private readonly Queue<OpenedTableItemMediator> _closedTableItems = new Queue<OpenedTableItemMediator>();
        /// <summary>
        /// Opened tables in slot order, each paired with its button and its per-table
        /// subscriptions. A position in this list is the index that SelectOpenTableItem and
        /// MultiTableManager.ShowTableByOpenedIndex use.
        /// </summary>
        private readonly List<OpenedTableInfo> _openedTableInfos = new List<OpenedTableInfo>();
        /// <summary>
        /// -1 means nothing is selected. It can also be left past the end after removals, and
        /// IsCashGameSelected guards against both cases.
        /// </summary>
        private int _selectTableIndex = -1;

        /// <summary>
        /// The one-shot wait for the selected table's loading indicator to turn off. It is replaced
        /// each time LastSelectTable emits.
        /// </summary>
        private IDisposable _selectTableLoadingCheckDisposer;
        public GameObject TopBarObject;


        public override void Hide()
        {
            base.Hide();
            ManageObjectFacade.MultiTableManager.HideTables();
            // Drops the view-mode subscription made in Show, so hidden popups stop driving the
            // toggles.
            Dispose();
        }

        /// <summary>
        /// The view-mode subscription from Show. It is null when there is none.
        /// </summary>
        private IDisposable _disposable;

        /// <summary>
        /// Nulls the field after disposing, so Show, Hide and UnInitialize can each call this any
        /// number of times.
        /// </summary>
        private void Dispose()
        {
            if (_disposable == null) return;
            _disposable.Dispose();
            _disposable = null;
        }

        protected override void UnInitialize()
        {
            base.UnInitialize();
            Dispose();
            // Also ends a pending loading wait, so it cannot reach the top bar after teardown.
            if (_selectTableLoadingCheckDisposer == null) return;
            _selectTableLoadingCheckDisposer.Dispose();
            _selectTableLoadingCheckDisposer = null;
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            ManageObjectFacade.MultiTableManager.ShowLastActedTable();
            // Ends any earlier subscription before making a new one, so repeated Show calls do not
            // stack handlers.
            Dispose();
            // Without the view-modes panel the toggles are not wired, so there is nothing to sync.
            if (ViewModesGameObject == null) return;
            // ObserveEveryValueChanged polls the value each frame and emits the current value plus
            // every later change. The subscription ends on Hide or when the gameObject is
            // destroyed, whichever comes first.
            _disposable = ManageObjectFacade.MultiTableManager.ViewType.ObserveEveryValueChanged(v => v.Value)
                .Subscribe(viewMode =>
                {
                    // Full view hides the background and the guide, tile view shows the background
                    // only, and multi view shows both. Setting isOn also fires the toggle handlers
                    // from Initialize, which write the same view type back.
                    switch (viewMode)
                    {
                        case TableViewType.FullView:
                            FullViewToggle.isOn = true;
                            MultiViewBgGameObject.SetActive(false);
                            MultiViewGuideGameObject.SetActive(false);
                            break;
                        case TableViewType.TileView:
                            TileViewToggle.isOn = true;
                            MultiViewBgGameObject.SetActive(true);
                            MultiViewGuideGameObject.SetActive(false);
                            break;
                        case TableViewType.MultiView:
                            MultiViewToggle.isOn = true;
                            MultiViewBgGameObject.SetActive(true);
                            MultiViewGuideGameObject.SetActive(true);
                            break;
                    }
                }).AddTo(gameObject);
        }


        public override void Initialize()
        {
            // Builds the pool first, then adds the tables that are already open, then subscribes
            // to later additions. This way each table gets a button once, and AddButton also skips
            // duplicates.
            LoadMultiTableTabButtonPrefab();
            foreach (var table in ManageObjectFacade.MultiTableManager.OpenedTableList) AddButton(table);
            ManageObjectFacade.MultiTableManager.ViewType
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(type =>
                {
                    // The top bar is only considered in full view; in any other view
                    // CheckTopBar(false) hides it.
                    CheckTopBar(type.Equals(TableViewType.FullView));

                    if (MultiViewGuideGameObject)
                    {
                        MultiViewGuideGameObject.SetActive(type.Equals(TableViewType.MultiView));
                    }
                }).AddTo(gameObject);

            ManageObjectFacade.MultiTableManager.OpenedTableList.ObserveAdd()
                .Subscribe(table => AddButton(table.Value))
                .AddTo(gameObject);

            ManageObjectFacade.MultiTableManager.OpenedTableList.ObserveRemove()
                .Subscribe(table => RemoveButton(table.Value))
                .AddTo(gameObject);

            // When the selected table is still loading, the top bar stays hidden until the first
            // false loading value. When loading is already done, the bar is shown at once. A null
            // table hides the bar.
            ManageObjectFacade.MultiTableManager.LastSelectTable.Subscribe(table =>
            {
		        // Stops the wait for the previous table, so a stale table's loading end cannot
		        // show the top bar.
		        if (_selectTableLoadingCheckDisposer != null)
                {
                    _selectTableLoadingCheckDisposer.Dispose();
                }

                if (table != null)
                {
                    if (table.TableViewModel.LoadingActiveShow.Value)
                    {
                        CheckTopBar(false);
                        _selectTableLoadingCheckDisposer = table.TableViewModel.LoadingActiveShow
                            .Where(v => !v).Take(1).Subscribe(_ =>
                            {
                                CheckTopBar(true);
                            }).AddTo(gameObject);
                    }
                    else
                    {
                        CheckTopBar(true);
                    }
                } 
                else
                {
                    CheckTopBar(false);
                }
            }).AddTo(gameObject);

            // The toggles and the turn button live inside the view-modes panel, so they are
            // skipped when it is absent.
            if (ViewModesGameObject == null) return;
            ViewModesGameObject.SetActive(true);
            MultiViewBgGameObject.SetActive(false);
            FullViewToggle
                .OnValueChangedAsObservable()
                .Subscribe(isOn =>
                {
                    // Only the toggle switching on writes the view type. The toggle switching off
                    // is ignored, so the pair of events from a toggle group sets the type once.
                    if (isOn) ManageObjectFacade.MultiTableManager.ViewType.Value = TableViewType.FullView;
                }).AddTo(gameObject);
            TileViewToggle
                .OnValueChangedAsObservable()
                .Subscribe(isOn =>
                {
                    if (isOn) ManageObjectFacade.MultiTableManager.ViewType.Value = TableViewType.TileView;
                }).AddTo(gameObject);
            MultiViewToggle
                .OnValueChangedAsObservable()
                .Subscribe(isOn =>
                {
                    if (isOn) ManageObjectFacade.MultiTableManager.ViewType.Value = TableViewType.MultiView;
                }).AddTo(gameObject);
            TurnTableSwitchButton
                .OnClickAsObservable()
                .Subscribe(_ => ManageObjectFacade.MultiTableManager.SwitchTableByMyTurn()).AddTo(gameObject);

            // When table types arrive from the server, each button's name is rebuilt. Entries
            // without a table, item, view or known origin type are skipped. A ring table combines
            // the type name and the lobby suffix, so a type named Holdem with suffix 3 gives
            // "Holdem 3". A dump table uses a localized string, and any other table uses its own
            // name.
            ManageObjectFacade.LobbyTableListModel.OriginTableTypesFromServer
                .ObserveEveryValueChanged(v => v.Value)
                .Where(v => v != null)
                .Subscribe(tableTypes =>
                {
                    for (var i = 0; i < _openedTableInfos.Count; i++)
                    {
                        var info = _openedTableInfos[i];
                        if (info == null || info.Table == null || info.Item == null || info.Item.ItemView == null)
                        {
                            continue;
                        }

                        var tableType = ManageObjectFacade.LobbyTableListModel.GetOriginTableType(info.Table.TableViewModel.TableType);
                        if (tableType == null)
                        {
                            continue;
                        }
                        
                        var gameTable = info.Table;
                        var mediator = info.Item;
                        if (mediator.ItemView.TableName != null)
                        {
                            string tableName;
                            if (gameTable.TableViewModel.IsRing)
                            {
                                tableName = string.Format("{0} {1}", tableType.Name,
                                    gameTable.TableViewModel.TableForLobby.Name.Suffix);
                            }
                            else if (gameTable.TableViewModel.IsDumpTable)
                            {
                                tableName = StringTableHelper.FromStringTable("DumpTableName");
                            }
                            else
                            {
                                tableName = string.Format("{0}", gameTable.TableViewModel.Name);
                            }

                            mediator.ItemView.TableName.text = tableName;
                        }
                    }
                }).AddTo(gameObject);
        }

        /// <summary>
        /// Shows the top bar only when the caller allows it and the view is full. It then
        /// re-selects the button of the last selected table with isCallShowTable false, so only
        /// button states and layout change. If that table has no entry, the selection is left as it
        /// is.
        /// </summary>
        private void CheckTopBar(bool isActive)
        {
            if (isActive && ManageObjectFacade.MultiTableManager.ViewType.Value.Equals(TableViewType.FullView))
            {
                TopBarObject.SetActive(true);
                var index = _openedTableInfos.FindIndex(info => info.Table.Equals(ManageObjectFacade.MultiTableManager.LastSelectTable.Value));
                if (index != -1)
                {
                    SelectOpenTableItem(index, false);
                }
            }
            else
            {
                TopBarObject.SetActive(false);
            }
        }

        private void LoadMultiTableTabButtonPrefab()
        {
            // The prefab is loaded once, and each instance below is a clone of it.
            var prefab = ("UI/GameTable/OpenedTableButton").Load() as GameObject;
            // For example, 6 slots and a MaxGameTableCount of 4 build 4 buttons, and the extra
            // slots stay empty.
            var tabCount = Math.Min(OpenedTableButtonPos.Length, MultiTableManager.MaxGameTableCount);
            for (var index = 0; index < tabCount; index++)
            {
                var pos = OpenedTableButtonPos[index];
                var obj = UnityEngine.Object.Instantiate(prefab);
                if (obj == null) continue;
                // Buttons stay inactive until SortButtons or AddButton shows them.
                obj.SetActive(false);
                var openTableItem = obj.GetComponent<OpenedTableItemMediator>();
                openTableItem.transform.SetParent(pos.transform);
                openTableItem.transform.localScale = Vector3.one;
                openTableItem.transform.localPosition = Vector3.zero;

                // The TwoacePc project version uses separate fold, add and select buttons on each
                // tab. Other versions use one button that selects its table if assigned, or adds a
                // table otherwise.
                if (ServiceProvider.Instance.ProjectVersion.Equals(PrefabsSource.ProjectVersion.TwoacePc))
                {
                    openTableItem.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                    // A click hides the tab's fold button and sends a fold to the table bound to
                    // this button, found by matching the item in _openedTableInfos.
                    openTableItem.ItemView.FoldButton.onClick.AsObservable().Subscribe(_ =>
                    {
                        openTableItem.ItemView.FoldButton.gameObject.SetActive(false);

                        var infoIndex = _openedTableInfos.FindIndex(info => info.Item.Equals(openTableItem));
                        _openedTableInfos[infoIndex].Table.TableActionMediator.MultiTableActionFoldButton();
                    }).AddTo(gameObject);

                    _closedTableItems.Enqueue(openTableItem);

                    openTableItem.ItemView.AddNewTableImage.GetComponent<Button>().onClick.AsObservable()
                        .ThrottleFirst(TimeSpan.FromSeconds(1d))
                        .Subscribe(_ =>
                        {
                            if (ManageObjectFacade.MultiTableManager.OpenedTableList.Any(table =>
                                    table.TableMenuMediator.IsActiveSelfUIPopupBuyIn))
                            {
                                return;
                            }

                            AddSameTypeTable();
                        }).AddTo(gameObject);
                    // Selecting a tab this way also asks the manager to show its table.
                    openTableItem.ItemView.NotSelectedTableImage.GetComponent<Button>().onClick.AsObservable().Subscribe(_ =>
                    {
                        var infoIndex = _openedTableInfos.FindIndex(info => info.Item.Equals(openTableItem));
                        if (infoIndex != -1)
                        {
                            SelectOpenTableItem(infoIndex);
                        }
                    }).AddTo(gameObject);
                }
                else
                {
                    _closedTableItems.Enqueue(openTableItem);
                    openTableItem.ItemView.AddAndOpenTableButton.onClick.AsObservable()
                        .ThrottleFirst(TimeSpan.FromSeconds(1d))
                        .Subscribe(_ =>
                        {
                            // An assigned button selects its table. The spare unassigned button
                            // instead adds a table of the selected table's type.
                            var infoIndex = _openedTableInfos.FindIndex(info => info.Item.Equals(openTableItem));
                            if (infoIndex != -1)
                            {
                                SelectOpenTableItem(infoIndex);
                            }
                            else
                            {
                                AddSameTypeTable();
                            }
                        }).AddTo(this);
                }
            }
        }

        /// <summary>
        /// Expects _selectTableIndex to point at an existing entry. Only a ring table leads to a
        /// join, using the same table type id and stake. Other table kinds do nothing.
        /// </summary>
        private void AddSameTypeTable()
        {
            var info = _openedTableInfos[_selectTableIndex];
            if (info.Table.TableViewModel.IsRing)
            {
                ManageObjectFacade.MultiTableManager.JoinCashGame(info.Table.TableViewModel.TableType.Id, info.Table.TableViewModel.Stake);
            }
        }

        private void AddButton(ClientGameTable table)
        {
            // A table that already has a button is ignored.
            if (_openedTableInfos.Any(item => item.Table.Equals(table))) return;
            // Collects every subscription made for this table, so RemoveButton can end them all at
            // once.
            var disposable = new CompositeDisposable();
            var openedTableItem = _closedTableItems.Dequeue();
            _openedTableInfos.Add(new OpenedTableInfo
            {
                Table = table,
                Item = openedTableItem,
                Disposable = disposable
            });
            // Clears whatever the pooled button showed for its previous table.
            openedTableItem.Clear();
            openedTableItem.SetHoleCard(table.TableViewModel.TableType.GameType);
            openedTableItem.gameObject.SetActive(true);

            // Builds the name in the same three ways as the server-types handler, but here the
            // ring type name comes from GetTableTypeName with the table id.
            if (openedTableItem.ItemView.TableName != null)
            {
                string tableName;
                if (table.TableViewModel.IsRing)
                {
                    tableName = string.Format("{0} {1}",
                        ManageObjectFacade.LobbyTableListModel.GetTableTypeName(table.TableViewModel.TableId),
                        table.TableViewModel.TableForLobby.Name.Suffix);
                }
                else if (table.TableViewModel.IsDumpTable)
                {
                    tableName = StringTableHelper.FromStringTable("DumpTableName");
                }
                else
                {
                    tableName = string.Format("{0}",
                        table.TableViewModel.Name);
                }

                openedTableItem.ItemView.TableName.text = tableName;
            }

            // A null local player view model clears the button. The first non-null value creates
            // and registers a view model for this table id. Later values copy the current flags
            // and cards into that same object and bind it again.
            table.LocalPlayerViewModel
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(localPlayerViewModel =>
                {
                    if (localPlayerViewModel == null)
                    {
                        openedTableItem.Clear();
                        return;
                    }

                    if (!OpenedTableItemViewModels.ContainsKey(table.TableId))
                    {
                        var viewModel = new OpenedTableItemViewModel
                        {
                            IsCatchUp = table.TableViewModel.IsCatchingUp,
                            IsTurnToAct = localPlayerViewModel.IsTurnToAct,
                            IsSitOut = localPlayerViewModel.IsSitOut,
                            GameType = localPlayerViewModel.GameType,
                            PocketCardViewModels = localPlayerViewModel.PocketCardViewModels
                        };

                        OpenedTableItemViewModels.Add(table.TableId, viewModel);

                        openedTableItem.ItemViewModel = viewModel;
                        openedTableItem.BindViewModel();
                    }
                    else
                    {
                        var openedTableItemViewModel = OpenedTableItemViewModels[table.TableId];
                        // A stored null entry stops the update, and the button keeps its last
                        // binding.
                        if (openedTableItemViewModel == null) return;
                        openedTableItemViewModel.IsCatchUp = table.TableViewModel.IsCatchingUp;
                        openedTableItemViewModel.IsTurnToAct = localPlayerViewModel.IsTurnToAct;
                        openedTableItemViewModel.IsSitOut = localPlayerViewModel.IsSitOut;
                        openedTableItemViewModel.GameType = localPlayerViewModel.GameType;
                        openedTableItemViewModel.PocketCardViewModels = localPlayerViewModel.PocketCardViewModels;

                        openedTableItem.ItemViewModel = openedTableItemViewModel;
                        openedTableItem.BindViewModel();
                    }
                }).AddTo(disposable);
            if (ServiceProvider.Instance.ProjectVersion.Equals(PrefabsSource.ProjectVersion.TwoacePc))
            {
                //foldbutton
                table.TableActionViewModel.IsFoldButtonDisable.ObserveEveryValueChanged(v => v.Value)
                    .Where(v => v)
                    .Subscribe(_ =>
                    {
                        var index = _openedTableInfos.FindIndex(info => info.Table.Equals(table));
                        // FindIndex returns -1 once the table's entry is gone, and that case is
                        // ignored.
                        if (index >= _openedTableInfos.Count || index < 0)
                        {
                            return;
                        }
                        var view = _openedTableInfos[index].Item.ItemView;
                        if (table.TableActionViewModel.IsReservedFold)
                        {
                            view.FoldButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            view.FoldButton.gameObject.SetActive(false);
                        }

                        table.TableActionViewModel.IsFoldButtonDisable.Value = false;
                        table.TableActionViewModel.IsReservedFold = false;
                    }).AddTo(disposable);

                // Hides this tab's fold button each time the table reaches the
                // GAME_STATE_WAIT_ACCEPT_CAGE state.
                table.TableViewModel.GameHoldemState.ObserveEveryValueChanged(v => v.Value)
                .Where(v => v.Equals(Weltador.Common.GameHoldemState.GAME_STATE_WAIT_ACCEPT_CAGE)).Subscribe(_ =>
                {
                    var index = _openedTableInfos.FindIndex(info => info.Table.Equals(table));
                    if (index >= _openedTableInfos.Count || index < 0)
                    {
                        return;
                    }
                    var view = _openedTableInfos[index].Item.ItemView;
                    view.FoldButton.gameObject.SetActive(false);
                }).AddTo(disposable);
            }

            // The new table is last in the list, so its button becomes selected and the manager is
            // asked to show it.
            SelectOpenTableItem(_openedTableInfos.Count - 1);
        }

        private void RemoveButton(ClientGameTable table)
        {
            var info = _openedTableInfos.Find(i => i.Table.Equals(table));
            if (info == null) return;
            var disposable = info.Disposable;
            var openedTableItem = info.Item;
            // Subscriptions end before the button is cleared, so none of them can write to it
            // after it returns to the pool.
            disposable.Dispose();
            if(OpenedTableItemViewModels.ContainsKey(table.TableId)) OpenedTableItemViewModels.Remove(table.TableId);
            openedTableItem.Clear();
            openedTableItem.gameObject.SetActive(false);
            _closedTableItems.Enqueue(openedTableItem);
            _openedTableInfos.Remove(info);
            // Re-selects the same index, which SelectOpenTableItem clamps. With tables A, B and C
            // and B selected at 1, removing A leaves index 1 on C. Removing C while it is selected
            // at 2 clamps the index to 1. Removing the last table gives -1.
            SelectOpenTableItem(_selectTableIndex);
        }

        /// <summary>
        /// Re-parents opened buttons to slots in list order. Of the pooled buttons, only the first
        /// is shown, and only when a cash table is selected: it goes into the slot after the last
        /// opened one as an unassigned add button. Every other pooled button is hidden. The pool
        /// invariant keeps slot index _openedTableInfos.Count in range whenever a pooled button
        /// exists.
        /// </summary>
        private void SortButtons()
        {
            for (var i = 0; i < _openedTableInfos.Count; i++)
            {
                var targetObject = OpenedTableButtonPos[i];
                var info = _openedTableInfos[i];
                var openedTableItem = info.Item;
                openedTableItem.transform.SetParent(targetObject.transform);
                openedTableItem.transform.localPosition = Vector3.zero;
            }
            var list = _closedTableItems.ToArray();
            for (var i = 0; i < list.Length; i++)
            {
                var openedTableItem = list[i];
                if (i.Equals(0) && IsCashGameSelected())
                {
                    var targetObject = OpenedTableButtonPos[_openedTableInfos.Count];
                    openedTableItem.transform.SetParent(targetObject.transform);
                    openedTableItem.transform.localPosition = Vector3.zero;
                    openedTableItem.gameObject.SetActive(true);
                    openedTableItem.TableItemState = TableItemState.NotAssigned;
                }
                else
                {
                    openedTableItem.gameObject.SetActive(false);
                }
            }
        }

        private void SelectOpenTableItem(int index, bool isCallShowTable = true)
        {
            // An index at or past the end is clamped to the last entry, which is -1 for an empty
            // list. Lower values are not changed.
            if (index >= _openedTableInfos.Count) index = _openedTableInfos.Count - 1;
            for (var i = 0; i < _openedTableInfos.Count; i++)
            {
                var info = _openedTableInfos[i];
                var openedTableItem = info.Item;
                // Exactly the matching entry becomes Selected and all others NotSelected. An index
                // of -1 leaves none selected.
                openedTableItem.TableItemState =
                    index.Equals(i) ? TableItemState.Selected : TableItemState.NotSelected;
            }

            if (isCallShowTable)
            {
                ManageObjectFacade.MultiTableManager.ShowTableByOpenedIndex(index, false);
            }
            // Stored before SortButtons, because SortButtons reads the selection through
            // IsCashGameSelected.
            _selectTableIndex = index;
            SortButtons();
        }

        /// <summary>
        /// False when nothing is selected or the stored index is past the end; otherwise this
        /// returns whether the selected table is a ring table.
        /// </summary>
        private bool IsCashGameSelected()
        {
            if (_selectTableIndex == -1) return false;
            if (_selectTableIndex > _openedTableInfos.Count - 1) return false;
            var info = _openedTableInfos[_selectTableIndex];
            return info.Table.TableViewModel.IsRing;
        }
    }
}
