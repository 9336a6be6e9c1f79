/*
 * Keeps a fixed pool of game-table objects and moves them between a closed queue and an opened
 * list as the player joins and leaves tables. A join request is recorded as pending and a token is
 * requested from the socket sender. When the token comes back, OpenNewTable matches it to the
 * request, takes a pooled table (or the one kept after immigration) and connects it. Each table's
 * IsConnectTable stream then drives TableConnectUpdate, which adds the table to OpenedTableList or
 * returns it to the pool. Tourney requests that do not fit wait in TableWaitTourney until a table
 * is freed. Shared state also covers the multi-view display order, the queue of tables whose turn
 * it is, and a throttled total balance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Platform;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.Config;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using UniRx;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;

namespace Assets.TableData
{
    /// <summary>
    /// 負責處理牌桌列表與相關操作。
    /// </summary>
    public class MultiTableManager : ManageObjectBehaviour
    {
        /// <summary>
        /// 可進入的牌桌數目最大值.
        /// </summary>
        private const int MaxGameTableLimit = 4;

        /// <summary>
        /// Holds the subscription made by TableClosedListener that waits for a table to disconnect.
        /// Each call overwrites it, and UnInitialize disposes whatever it holds then.
        /// </summary>
        private IDisposable _clostTableDisposable;
        /// <summary>
        /// Per-frame space-key poller that exists only while ViewType is MultiView. It is null
        /// otherwise, which DisposeSpaceKeydown relies on.
        /// </summary>
        private IDisposable _spaceKeydownDisposer;

        /// <summary>
        /// 未開啟的牌桌列表。
        /// </summary>
        public Queue<ClientGameTable> ClosedTableList = new Queue<ClientGameTable>();

        /// <summary>
        /// 開啟的牌桌列表。
        /// </summary>
        public ReactiveCollection<ClientGameTable> OpenedTableList = new ReactiveCollection<ClientGameTable>();

        /// <summary>
        /// 依 <see cref="TableViewType"/>排列之牌桌列表，最後選取的桌面為第一。
        /// </summary>
        public readonly List<ClientGameTable> OrderByTableList = new List<ClientGameTable>();

        /// <summary>
        /// 正在加入或新增中的牌桌請求列表。
        /// </summary>
        private readonly List<TableJoinRequesetItem> _tableJoinRequestList = new List<TableJoinRequesetItem>();

        /// <summary>
        /// Position in OpenedTableList of the table last shown by ShowTableByOpenedIndex. It stays
        /// -1 until a table has been shown, and ShowLastActedTable treats -1 as 0.
        /// </summary>
        private int _lastSelectTableIndex = -1;

        /// <summary>
        /// 上次選取的牌桌。
        /// </summary>
        public ReactiveProperty<ClientGameTable> LastSelectTable = new ReactiveProperty<ClientGameTable>();

        /// <summary>
        /// One stack subscription per pooled table. BindLocalPlayerStack replaces the entry
        /// whenever that table's local player view model changes, so an old player's stack stops
        /// feeding the total balance.
        /// </summary>
        private readonly Dictionary<ClientGameTable, IDisposable> _tableStackDisposables = new Dictionary<ClientGameTable, IDisposable>();

        /// <summary>
        /// 更新錢包 (當其中一桌錢有改變時)
        /// </summary>
        private readonly ReactiveProperty<bool> _updateTotalBalnace = new BoolReactiveProperty();

        /// <summary>
        /// 等待賽事牌桌
        /// </summary>
        public List<TableJoinRequesetItem> TableWaitTourney = new List<TableJoinRequesetItem>();

        /// <summary>
        /// 牌桌檢視模式.
        /// </summary>
        public readonly ReactiveProperty<TableViewType> ViewType = new ReactiveProperty<TableViewType>();

        /// <summary>
        /// 記錄所有自己有沒有回應的牌桌的排序 (越前面表示輪到你的時間越早) 
        /// </summary>
        private readonly List<int> _turnTableList = new List<int>();

        /// <summary>
        /// The pool is created before BindViewModel, so OrderByTableList already holds every table
        /// before the subscriptions that swap and reorder it start firing.
        /// </summary>
        public override void Initialize()
        {
            CreateGameTablePool();
            BindViewModel();

            // The MaxTable popup for this platform calls back into OnConnect (both PC builds open UIPopupMaxTablePc).
            if (NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.CalmevikPc) || NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
                UIPopupMaxTablePc.OnConnect = OnConnect;
            else
                UIPopupMaxTable.OnConnect = OnConnect;
        }

        public override void UnInitialize()
        {
            base.UnInitialize();

            // Destroys the ClientGameTable component of every pooled table, whether open or
            // closed. Their GameObjects stay in place under this object.
            foreach(var table in ClosedTableList)
            {
                DisposeClientGameTable(table);
            }
            foreach(var table in OpenedTableList)
            {
                DisposeClientGameTable(table);
            }
            
            if (_clostTableDisposable != null)
                _clostTableDisposable.Dispose();

            DisposeSpaceKeydown();
        }

        private void DisposeClientGameTable(ClientGameTable table)
        {
            UnityEngine.Object.Destroy(table);
        }

        /// <summary>
        /// 上一次移民的桌號
        /// </summary>
        public ClientGameTable AfterImmigrationTable { get; set; }
		
        /// <summary>
        /// 取得牌桌數量限制.
        /// </summary>
        /// <value>牌桌數量.</value>
        public static int MaxGameTableCount
        {
            // Clamps the configured count to 1..4. For example, a config value of 6 gives 4, and 0
            // gives 1. Both the pool size and every "too many tables" check use this value.
            get { return Mathf.Clamp(ManageObjectFacade.ClientConfigModel.MaxMultiTableCount, 1, MaxGameTableLimit); }
        }

        /// <summary>
        /// 取得上次選取的牌桌（多桌）的索引.
        /// </summary>
        public int LastSelectTableIndex
        {
            get { return _lastSelectTableIndex; }
        }

        /// <summary>
        /// 已開啟的牌桌數量.
        /// </summary>
        public int OpenTableCount
        {
            get { return OpenedTableList.Count; }
        }

        /// <summary>
        /// 準備加入新牌桌.
        /// </summary>
        public void AddNewTableJoinRequest(TableJoinRequesetItem request)
		{
            // A table that is already open or already has a pending token request is ignored, so
            // repeated clicks don't issue a second CreateToken.
            if (IsOpenedTable(request.TableId))
                return;			
			
			// For immigration, the source table is terminated first. It leaves OpenedTableList
			// only when its disconnect arrives, so the capacity check below may still count it.
			if (request.IsImmigration)
			{
				var table = FindTableByTableId(request.FromTableId);
			    if (table != null)
                    table.NormalTerminationTable(NormalTerminationType.Immigration);
			}
			
            // Under the limit: show loading, remember the request and ask the server for a token.
            // The reply comes back through OpenNewTable(token, tableId), which hides the loading
            // and consumes the request.
            if (OpenTableCount < MaxGameTableCount)
            {
                SystemLoading.Show(SystemLoading.LoadingSize.Small, this);
                _tableJoinRequestList.Add(request);
                SocketClientProtocolSender.Instance.CreateToken(request.TableId);
            }
            else
            {
                // At the limit, recovery requests are dropped silently and tourney observers get
                // the alert. Other tourney requests are queued and handled by CheckWaitTouney.
                // Everything else gets the alert.
                if (request.IsRecovery)
                {
                    return;
                }
                else if (request.IsTourney)
                {
                    if (request.IsTourneyObserver)
                    {
						SystemAlert.SetMessage("AlertLabel", "TooManyTables", MaxGameTableCount)
							.SetDialog(DialogType.Modal);
						return;
                    }

                    TableWaitTourney.Add(request);
                    CheckWaitTouney(request.TourneyId);
                }
                else
                {
					SystemAlert.SetMessage("AlertLabel", "TooManyTables", MaxGameTableCount)
						.SetDialog(DialogType.Modal);
				}
            }
        }

        /// <summary>
        /// 此桌是否已經開啟 (在開啟列表裡或是正在請求開啟中
        /// </summary>
        /// <param name="tableId">Table identifier.</param>
        /// <returns>true if this instance is opened table; otherwise, false.</returns>
        public bool IsOpenedTable(Guid tableId)
        {
            // Pending requests count as opened, so a table stays "opened" from the moment its
            // token is requested, even before a pooled table has connected to it.
            return OpenedTableList.Any(t => t.TableId.Equals(tableId)) || _tableJoinRequestList.Any(item => item.TableId.Equals(tableId));
        }

        #region Tourney

        /// <summary>
        /// 連線等待中牌桌
        /// </summary>
        public void ConnectWaitTourney()
        {
            // Needs both a free pooled table and a waiting entry. The oldest waiting entry (index
            // 0) is connected first.
            if (ClosedTableCount > 0 && TableWaitTourney.Count > 0)
            {
                OnConnect(TableWaitTourney[0]);
            }
        }

        /// <summary>
        /// Moves the request from the tourney wait list (a no-op if it is not there) to the pending
        /// list and asks for a token. It does no capacity check of its own; if no pooled table is
        /// free when the token arrives, OpenNewTable shows the limit alert. Both MaxTable popups
        /// call back into this method.
        /// </summary>
        public void OnConnect(TableJoinRequesetItem requestItem)
        {
            TableWaitTourney.Remove(requestItem);
            _tableJoinRequestList.Add(requestItem);
            SocketClientProtocolSender.Instance.CreateToken(requestItem.TableId);
        }

        /// <summary>
        /// 確認是否需要加入等待賽事
        /// 符合條件時會跳顯示訊息
        /// </summary>
        /// <param name="tourneyId">Tourney identifier.</param>
        public void CheckWaitTouney(Guid tourneyId)
        {
            // Takes the first waiting entry with this tourney id, read through the facade's
            // MultiTableManager instance.
            var requesetItem = ManageObjectFacade.MultiTableManager.TableWaitTourney.Find(tourney => tourney.TourneyId.Equals(tourneyId));

            if (requesetItem == null)
                return;

            // Immigration closes the source table and connects on its disconnect. With a limit of
            // one table, the user must first confirm leaving the current table. A tourney that has
            // not started only gets an alert. Otherwise the MaxTable popup lets the user choose
            // which table to give up.
            if (requesetItem.IsImmigration)
            {
                TableClosedListener(requesetItem);
            }
            else if (MaxGameTableCount == 1)
            {
                SystemAlert.SetMessage("TourneyAlertLabel", "CloseTableReasonTourney", new object[] { requesetItem.TableName }, ButtonType.All, (bt, IsTimeOut) =>
                {
                    if (bt == ButtonType.Ok)
                    {
                          TableClosedListener(requesetItem);
                    }
                }).SetDialog(DialogType.Modal, true);
            }
            else if (!requesetItem.IsTourneyStart)
            {
                SystemAlert.SetMessage("MaxTableTitle", "TooManyTables", ManageObjectFacade.ClientConfigModel.MaxMultiTableCount)
                                .SetDialog(DialogType.Modal);
            }
            else
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.MaxTable, requesetItem);
            }
        }

        private void TableClosedListener(TableJoinRequesetItem requesetItem)
        {
	        // For immigration, the table to close is the request's source table; otherwise it is
	        // the first opened table. With no such table, the request connects at once.
	        var tabel =  requesetItem.IsImmigration ? 
		        ManageObjectFacade.MultiTableManager.FindTableByTableId(requesetItem.FromTableId) : 
		        ManageObjectFacade.MultiTableManager.OpenedTableList[0];

	        if (tabel == null)
	        {
				OnConnect(requesetItem);
		        return;
	        }

            // ObserveEveryValueChanged polls IsConnectTable each frame and emits its current value
            // first. Where keeps only false values, and Take(1) ends the subscription after the
            // first disconnect. A table that is already disconnected therefore triggers OnConnect
            // on the next check.
            _clostTableDisposable = tabel.TableViewModel.IsConnectTable
                .ObserveEveryValueChanged(v => v.Value)
                .Where(x => !x)
                .Take(1)
                .Subscribe(_ =>
                {
                    OnConnect(requesetItem);
                }).AddTo(gameObject);

            //show loading when leave
            tabel.TableViewModel.LoadingActiveShow.SetValueAndForceNotify(true);
            // The subscription is made before the termination call, so the resulting disconnect is
            // observed.
            tabel.NormalTerminationTable(NormalTerminationType.Request);

            // With this flag set, TableConnectUpdate keeps the table as AfterImmigrationTable
            // instead of returning it to the pool, and OpenNewTable reuses it for the incoming
            // immigration.
            if (requesetItem.IsImmigration)
                tabel.IsAfterImmigrationTable = true;
        }
        #endregion

        /// <summary>
        /// 取得指定牌桌（開啟的牌桌列表的牌桌）的索引.
        /// </summary>
        /// <returns>The table index by GUI.</returns>
        /// <param name="tableId">Table identifier.</param>
        public int GetTableIndexByGuid(Guid tableId)
        {
            // Returns the table's position in OpenedTableList, or -1 if no opened table has the
            // id. The lookup goes through TableIndex, which the pool assigns uniquely per table.
            var gameTable = OpenedTableList.FirstOrDefault(t => t.TableId == tableId);
            if (gameTable == null) return -1;
            return GetOpenedTableIndexByTableIndex(gameTable.TableIndex);
        }

        public int GetOpenedTableIndexByTableIndex(int tableIndex)
        {
            var clientGameTableByTableIndex = GetClientGameTableByTableIndex(tableIndex);
            // IndexOf gives -1 when no opened table has that TableIndex, because the lookup above
            // then returns null.
            return OpenedTableList.IndexOf(clientGameTableByTableIndex);
        }

        public ClientGameTable GetClientGameTableByTableIndex(int tableIndex)
        {
            return OpenedTableList.FirstOrDefault(t => t.TableIndex == tableIndex);
        }
        /// <summary>
        /// 可用的牌桌數量.
        /// </summary>
        public int ClosedTableCount
        {
            get { return ClosedTableList.Count; }
        }

        /// <summary>
        /// 取出一張空牌桌.
        /// </summary>
        /// <param name="preparedTableId">Prepared table identifier.</param>
        ClientGameTable AcquireTable(Guid preparedTableId)
        {
            // Dequeue throws on an empty queue. The only caller checks ClosedTableCount first. The
            // table is activated and given its id here, but it joins OpenedTableList only once its
            // IsConnectTable becomes true.
            var gameTable = ClosedTableList.Dequeue();
            gameTable.gameObject.SetActive(true);
            gameTable.OpenedTable = true;
            gameTable.TableId = preparedTableId;
            return gameTable;
        }

        /// <summary>
        /// 創建牌桌表.
        /// </summary>
        public void CreateGameTablePool()
        {
            // The loop runs until the pool holds MaxGameTableCount tables, and i becomes each
            // table's TableIndex and TableViewOrder. Positions step 1280 in x and alternate rows
            // in y. For example, i=0 is at (5000,0), i=1 at (6280,1024), i=2 at (7560,0) and i=3
            // at (8840,1024).
            for (var i = 0; ClosedTableList.Count < MaxGameTableCount; i++)
            {
                var gameTableEmpty = new GameObject() { name = "GameTableRoot" };
                gameTableEmpty.transform.SetParent(transform);
                gameTableEmpty.transform.localScale = Vector3.one;

                var offset = Vector3.zero;
                offset.x = 5000 + 1280 * i;
                offset.y = 1024 * (i % 2);

                gameTableEmpty.transform.localPosition = offset;

                var gameTablePrefab = ResourcesLoadExtensions.Load(string.Format("UI/GameTable/BaseGameTable")) as GameObject;

                // If the prefab fails to load, the method returns with the pool holding only the
                // tables built so far, and the empty root from this pass stays behind.
                if (gameTablePrefab == null)
                {
                    Debug.LogError("BaseGameTable load failed");
                    return;
                }
                var existsGameTable = Instantiate(gameTablePrefab);
                existsGameTable.name = gameTablePrefab.name;

                existsGameTable.transform.SetParent(gameTableEmpty.transform);
                existsGameTable.transform.localScale = Vector3.one;
                existsGameTable.transform.localPosition = Vector3.zero;
                // Pooled tables stay inactive until AcquireTable turns them on.
                existsGameTable.SetActive(false);

                var gameTable = existsGameTable.GetComponent<ClientGameTable>();
                gameTable.TableViewModel.TableIndex = i;
                // Skip(1) drops the value the property emits on subscribe, so TableConnectUpdate
                // sees only real connect and disconnect changes.
                gameTable.TableViewModel.IsConnectTable.Skip(1).Subscribe(isConnected =>
                {
                    TableConnectUpdate(gameTable, isConnected);
                }).AddTo(gameObject);

                // 玩家stack有改變時，計算stack
                gameTable.LocalPlayerViewModel
                    .ObserveEveryValueChanged(v => v.Value)
                    .Where(model => model != null)
                    .Subscribe(model => BindLocalPlayerStack(gameTable, model))
                    .AddTo(gameObject);

                gameTable.TableViewOrder = i;

                // Every table goes into both the closed queue and OrderByTableList.
                // OrderByTableList keeps all pooled tables, open or not, for the manager's whole
                // lifetime.
                ClosedTableList.Enqueue(gameTable);
                OrderByTableList.Add(gameTable);

                gameTable.OpenedTable = false;
            }
        }

        /// <summary>
        /// Replaces any earlier stack subscription for this table, then subscribes to the new
        /// player's stack. Throttle(1s) folds a burst of stack changes into one recalculation one
        /// second after the last change. The forced notify at the end recalculates at once for the
        /// new player.
        /// </summary>
        private void BindLocalPlayerStack(ClientGameTable clientGameTable, TablePlayerViewModel playerViewModel)
        {
            IDisposable disposer;
            if (_tableStackDisposables.TryGetValue(clientGameTable, out disposer))
            {
                _tableStackDisposables.Remove(clientGameTable);
                disposer.Dispose();
            }

            _tableStackDisposables.Add(clientGameTable,
                playerViewModel.Stack.ObserveEveryValueChanged(v => v.Value)
                    .Throttle(TimeSpan.FromSeconds(1))
                    .Subscribe(_ => { _updateTotalBalnace.SetValueAndForceNotify(true); })
                    .AddTo(gameObject)
            );

            _updateTotalBalnace.SetValueAndForceNotify(true);
        }

        private void BindViewModel()
        {
            // Adds and removes on the opened list drive selection and multi-view reordering.
            OpenedTableList.ObserveAdd().Subscribe(table =>
            {
                AddedTable(table.Value);
            }).AddTo(gameObject);
            OpenedTableList.ObserveRemove().Subscribe(table =>
            {
                RemovedTable(table.Value);
            }).AddTo(gameObject);
            // ReactiveProperty emits its current value on subscribe. The null filter skips that
            // first null and any later reset to null.
            LastSelectTable.Where(table => table != null).Subscribe(SelectTable).AddTo(gameObject);

            ManageObjectFacade.HeroModel.Balance.ObserveEveryValueChanged(v => v.Value)
                .Throttle(TimeSpan.FromSeconds(1))
                .Subscribe(_ => { _updateTotalBalnace.SetValueAndForceNotify(true); })
                .AddTo(gameObject);

            // ThrottleFrame(5) merges requests made within five frames into one recalculation. The
            // total is the hero balance plus the local stack at each opened public table the local
            // player has joined. For example, a balance of 100, public stacks of 40 and 60, and a
            // private stack of 20 give 200.
            _updateTotalBalnace.ThrottleFrame(5)
                .Subscribe(_ => ManageObjectFacade.HeroModel.TotalBalance.Value = ManageObjectFacade.HeroModel.Balance.Value + OpenedTableList
                        .Where(table => table.TableViewModel.IsPublicGame && table.IsLocalPlayerJoin)
                        .Sum(table => table.LocalPlayerViewModel.Value.Stack.Value))
                .AddTo(gameObject);

            // Multi-view runs only when the config enables it and the build is CalmevikPc. In
            // every other case the view-mode control on the main table popup is hidden, if it
            // exists.
            if (!ManageObjectFacade.ClientConfigModel.EnableMultiTableView || !NonMonoInstance<ServiceProvider>.Instance.ProjectVersion
                    .Equals(ProjectVersion.CalmevikPc))
            {
				// in mobile disabled view
				var gameTableMainPopup = ManageObjectFacade.PopupManager.Get(PopupStyle.GameTableMain) as UIPopupGameTableMain;

                if (gameTableMainPopup != null && gameTableMainPopup.ViewModesGameObject != null)
                {
                    gameTableMainPopup.ViewModesGameObject.SetActive(false);
                }
            }
            else
            {
                // Each view-type change reorders the tables and stops the space-key poller. A new
                // poller is created only for MultiView, so at most one poller runs.
                ViewType.ObserveEveryValueChanged(v => v.Value)
                .Subscribe(type =>
                {
                    UpdateTableListOrdering();
                    DisposeSpaceKeydown();

                    if (type == TableViewType.MultiView)
                    {
                        _spaceKeydownDisposer = Observable.EveryUpdate().Subscribe(_ =>
                        {
                            if (Input.GetKeyDown(KeyCode.Space))
                            {
                                SwitchTableByMyTurn();
                            }
                        }).AddTo(gameObject);
                    }
                }).AddTo(gameObject);
            }
        }

        public void SwitchTableByMyTurn()
        {
            // Does nothing without a waiting turn or without a selected table that is active in
            // the hierarchy. The table shown is the one at the front of _turnTableList.
            if (_turnTableList.Count == 0 || LastSelectTable.Value == null || !LastSelectTable.Value.gameObject.activeInHierarchy)
                return;

            int tableIndex = _turnTableList[0];
            ShowTableByTableIndex(tableIndex);
        }

        private void DisposeSpaceKeydown()
        {
            if (_spaceKeydownDisposer == null)
                return;

            _spaceKeydownDisposer.Dispose();
            _spaceKeydownDisposer = null;
        }

        /// <summary>
        /// Removing before inserting keeps each table index in the list at most once, and the
        /// latest turn goes to the front. For example, starting from [2], SetTurnToAct(0,true)
        /// gives [0,2], and then SetTurnToAct(2,false) gives [0].
        /// </summary>
        public void SetTurnToAct(int tableIndex, bool isMyTurn)
        {
            _turnTableList.Remove(tableIndex);

            if (isMyTurn)
                _turnTableList.Insert(0, tableIndex);
        }

        /// <summary>
        /// 牌桌連線狀態改變.
        /// </summary>
        public void TableConnectUpdate(ClientGameTable table, bool isConnected)
        {
            if (isConnected)
            {
                // Contains guards against a second connect notification adding the table twice.
                // The add fires AddedTable through ObserveAdd.
                if (!OpenedTableList.Contains(table))
                    OpenedTableList.Add(table);
            }
            else
            {
                // An immigration source table is not pooled. It stays in OpenedTableList and is
                // reset so OpenNewTable can reuse it.
                if (table.IsAfterImmigrationTable)
                {
                    AfterImmigrationTable = table;
                    // let the table data reset
                    table.ResetTable();

                    // close all the dialog myself while I am leaving the table
                    DialogAbstruct.CloseAllDialogs(table.gameObject);
                }
                else
                {
                    ReleaseTable(table);
                }
            }
        }

        /// <summary>
        /// Enqueue comes before Remove, so the table is already back in the pool when the removal
        /// handler reorders the display. Its turn entry is cleared so the space key cannot jump to
        /// it.
        /// </summary>
        private void ReleaseTable(ClientGameTable table)
        {
            table.OpenedTable = false;
            ClosedTableList.Enqueue(table);
            OpenedTableList.Remove(table);
            SetTurnToAct(table.TableIndex, false);
            table.ResetTable();
            table.TableEnabled.SetValueAndForceNotify(false);

            // close all the dialog myself while I am leaving the table
            DialogAbstruct.CloseAllDialogs(table.gameObject);

            // After the last table closes, the flow returns to the lobby. Any waiting tourney
            // entry is retried three seconds later through ConnectWaitTourney.
            if (OpenTableCount == 0)
            {
                ManageObjectFacade.FlowManager.Change(PopupStyle.Lobby);
                if (TableWaitTourney.Count > 0)
                {
                    Observable.Timer(TimeSpan.FromSeconds(3))
                        .Subscribe(_ => ConnectWaitTourney()).AddTo(gameObject);
                }
            }
        }

        public void OpenNewTable(string token, Guid tableId)
        {
            // Loading is hidden on every server reply, including replies that match no pending
            // request and are ignored.
            SystemLoading.Hide(this);

            var index = _tableJoinRequestList.FindIndex(x => x.TableId == tableId);
            if (tableId == Guid.Empty || index < 0)
            {
                return;
            }

            var tableJoinRequestItem = _tableJoinRequestList[index];
            tableJoinRequestItem.Token = token;

            // The request leaves the pending list before the table opens. From here the table
            // counts as opened only once it connects.
            _tableJoinRequestList.RemoveAt(index);
            OpenNewTable(tableJoinRequestItem);
        }

        private void OpenNewTable(TableJoinRequesetItem joinTableRequest)
        {
	        ClientGameTable gameTable = null;
			// An immigration reuses the table kept by TableConnectUpdate. Clearing the field makes
			// that reuse happen only once.
			if (joinTableRequest.IsImmigration && AfterImmigrationTable != null)
			{
                gameTable = AfterImmigrationTable;
				AfterImmigrationTable = null;
			}

			// With the pool empty and nothing to reuse, the request is dropped after the alert.
			if (ClosedTableCount == 0 && gameTable == null)
			{
				SystemAlert.SetMessage("AlertLabel", "TooManyTables", MaxGameTableCount)
					.SetDialog(DialogType.Modal);
				return;
			}

            if (gameTable == null)
            {
                gameTable = AcquireTable(joinTableRequest.TableId);
            }

            if (gameTable == null)
                return;

            if (!joinTableRequest.IsRecovery) // while auto join recovery data , we do not need change to gametable scene
                ManageObjectFacade.FlowManager.Change(PopupStyle.GameTableMain);
            // Connecting starts the IsConnectTable change that moves the table into
            // OpenedTableList.
            gameTable.Connect(joinTableRequest);
        }

        /// <summary>
        /// 透過指定的牌桌Id返回已開啟的牌桌.
        /// </summary>
        /// <param name="tableId">Table identifier.</param>
        public ClientGameTable FindTableByTableId(Guid tableId)
        {
            return OpenedTableList.FirstOrDefault(t => t.TableId == tableId);
        }

        /// <summary>
        /// 顯示指定的牌桌.
        /// </summary>
        /// <param name="id">GUID.</param>
        /// <param name="showTablePopup">If set to <c>true</c> show table popup.</param>
        public void ShowTableByTableId(Guid id, bool showTablePopup = false)
        {
            var clientGameTable = OpenedTableList.FirstOrDefault(table => table.TableId.Equals(id));

            if (clientGameTable == null)
                return;

            var openedIndex = OpenedTableList.IndexOf(clientGameTable);
            ShowTableByOpenedIndex(openedIndex, showTablePopup);
        }

        /// <summary>
        /// 顯示指定的牌桌.
        /// </summary>
        /// <param name="tableIndex">Table index.</param>
        /// <param name="showTablePopup">If set to <c>true</c> show table popup.</param>
        public void ShowTableByTableIndex(int tableIndex, bool showTablePopup = false)
        {
            var clientGameTable = OpenedTableList.FirstOrDefault(table => table.TableIndex.Equals(tableIndex));

            if (clientGameTable == null)
                return;

            var openedIndex = OpenedTableList.IndexOf(clientGameTable);
            ShowTableByOpenedIndex(openedIndex, showTablePopup);
        }

        public void ShowTableByOpenedIndex(int openedIndex, bool showTablePopup = false)
        {
            if (OpenTableCount == 0)
            {
                Debug.Log("can not found any opened tables");
                return;
            }

            // Indexes past the end fall back to the last table. For example, with three open
            // tables, 5 becomes 2.
            if (openedIndex >= OpenTableCount)
            {
                openedIndex = OpenTableCount - 1;
            }

            
            for (var i = 0; i < OpenedTableList.Count; i++)
            {
                var table = OpenedTableList[i];
                // Exactly one opened table is enabled. The forced notify on LastSelectTable
                // re-runs SelectTable even when the same table is shown again.
                if (openedIndex.Equals(i))
                {
                    table.TableEnabled.SetValueAndForceNotify(true);
                    LastSelectTable.SetValueAndForceNotify(table);
                }
                else
                {
                    table.TableEnabled.SetValueAndForceNotify(false);
                }
            }

            foreach (var table in ClosedTableList)
            {
                // Pooled tables get a plain assignment, so an unchanged false value raises no
                // notification.
                table.TableEnabled.Value = false;
            }

            _lastSelectTableIndex = openedIndex;

            if (showTablePopup)
            {
                if (!ManageObjectFacade.FlowManager.CurStyle.Equals(PopupStyle.GameTableMain))
                {
                    ManageObjectFacade.FlowManager.Change(PopupStyle.GameTableMain);
                }
            }
        }

        public void JoinTableForLobby(TableForLobby tableInfo, int reserveSeat = -1)
        {
            var tableId = tableInfo.Id;
            var tableIndex = GetTableIndexByGuid(tableId);
            // The table is already open, so the seat is reserved on it (when one was asked for)
            // and the table is brought to front instead of joining again.
            if (tableIndex != -1)
            {
                if (reserveSeat > -1)
                {
                    var clientGameTable = OpenedTableList[tableIndex];
                    if (clientGameTable != null) clientGameTable.SeatReserve(reserveSeat);
                }
                ShowTableByOpenedIndex(tableIndex, true);
            }
            else
            {
	            // The host name is resolved through DNS to an IP string before the request enters
	            // the normal join path with its capacity checks.
	            var joinTableForLobbyRequestItem = new TableJoinRequesetItem()
	            {
		            SeatIndex = reserveSeat,
		            TableForLobby = tableInfo,
		            IpAddress = NetworkHelper.GetIPEndPointByDns(tableInfo.ServiceConnectInfo.HostUrl, 
			            (int)tableInfo.ServiceConnectInfo.HostPort).Address.ToString(),
		            Port = (int)tableInfo.ServiceConnectInfo.HostPort,
                    JoinGameType = JoinGameType.Manual
	            };

	            AddNewTableJoinRequest(joinTableForLobbyRequestItem);
            }
        }

        /// <summary>
        /// 顯示上次行動的牌桌，如果全部牌桌都還沒有進行任何行動，顯示第一個牌桌.
        /// </summary>
        public void ShowLastActedTable()
        {
            if (OpenTableCount == 0)
            {
                return;
            }

            var tableIndex = _lastSelectTableIndex <= -1 ? 0 : _lastSelectTableIndex;
            ShowTableByOpenedIndex(tableIndex, true);
        }

        /// <summary>
        /// 詢問離開指定的牌桌.
        /// </summary>
        /// <param name="tableId">Table identifier.</param>
        public void LeaveTable(Guid tableId)
        {
            var clientGameTable = FindTableByTableId(tableId);
            if (clientGameTable == null)
                return;
            
            // we do not allow leave while catching up
            if (clientGameTable.TableViewModel.IsCatchingUp.Value)
                return;
            
            clientGameTable.AskLeaveTable(false);
        }
        
        public void LeavePrivateButton(Guid tableId)
        {
	        var clientGameTable = FindTableByTableId(tableId);
	        if (clientGameTable == null)
		        return;
	        // Unregisters the hero's user id from the given table, if that table is open.
	        clientGameTable.UnregistTable(tableId, ManageObjectFacade.HeroModel.UserId);
        }

        public void TerminateOpenedTable()
        {
            foreach (var table in OpenedTableList)
            {
                // Ends every opened table with the Logout termination type.
                table.NormalTerminationTable(NormalTerminationType.Logout);
            }
        }

        public void AutoJoinButtonClick(uint tableTypeId, Stake tableStake, Guid tableId)
        {
            var tableIndex = GetTableIndexByGuid(tableId);
            if (tableIndex != -1)
            {
                ShowTableByOpenedIndex(tableIndex, true);
            }
            else
            {
                // The callbacks of both alerts hide the loading indicator once the user confirms.
                if (ManageObjectFacade.MultiTableManager.OpenTableCount >= MaxGameTableCount)
                {
                    SystemAlert.SetMessage("AlertLabel", "TooManyTables", new object[] { MaxGameTableCount }, ButtonType.Ok, (type, isTimeOut) =>
						{
                            SystemLoading.Hide(this);
						})
						.SetDialog(DialogType.Modal);
                    return;
                }

                // Under regulation, the minimum buy-in is checked against TotalBalance, meaning
                // the hero balance plus the stacks at public tables.
                if (ManageObjectFacade.ClientConfigModel.EnableRegulation && tableStake.MinBuyIn > ManageObjectFacade.HeroModel.TotalBalance.Value)
                {
                    SystemAlert
                        .SetMessage("AlertLabel",
                            StringTableHelper.FromStringTable("SelectedStageNotEnoughChip"),
                            new object[] { StringTableHelper.CurrencyFormatString(tableStake.MinBuyIn, CurrencyFormat.Contraction) },
                            ButtonType.Ok, (type, isTimeOut) => { SystemLoading.Hide(this); })
                        .SetDialog(DialogType.Modal);
                    return;
                }

                ManageObjectFacade.MultiTableManager.JoinCashGame(tableTypeId, tableStake);
            }
        }

        public void JoinCashGame(uint tableTypeId, Stake tableStake)
        {
            // Repeats the limit check so that direct callers, not only AutoJoinButtonClick, are
            // bounded.
            if (OpenTableCount >= MaxGameTableCount)
            {
				SystemAlert.SetMessage("AlertLabel", "TooManyTables", MaxGameTableCount)
					.SetDialog(DialogType.Modal);
				return;
			}

            // A stake with a buy-in range sends 0 as the amount; a fixed buy-in sends that amount.
            // For example, a 40..200 range sends 0, and 100..100 sends 100.
            if (!tableStake.MinBuyIn.Equals(tableStake.MaxBuyIn))
            {
                SocketClientProtocolSender.Instance.JoinCashGame(tableTypeId, JoinGameType.Auto, Guid.Empty,
                    0, AutoActionFlag.None);
            }
            else
            {
                SocketClientProtocolSender.Instance.JoinCashGame(tableTypeId, JoinGameType.Auto, Guid.Empty,
                    tableStake.MinBuyIn, AutoActionFlag.None);
            }
        }

        /// <summary>
        /// 關閉所有牌桌介面（其中一種時機點為Lobby載入完成後）.
        /// </summary>
        public void HideTables()
        {
            foreach (var table in OpenedTableList)
            {
                // Only opened tables are disabled. Their open state and selection are left
                // untouched.
                table.TableEnabled.Value = false;
            }
        }

        /// <summary>
        /// 更新牌桌在MultiView mode的顯示位置.
        /// </summary>
        void UpdateTableListOrdering()
        {
            // Reordering happens only on the GameTableMain flow and after some table has been
            // selected.
            if (ManageObjectFacade.FlowManager == null)
                return;

            // 牌桌流程不是在 GameTableMain 狀態就跳過
            if (!ManageObjectFacade.FlowManager.CurStyle.Equals(PopupStyle.GameTableMain) || LastSelectTable.Value == null)
                return;

            UpdateTableViewMode(OrderByTableList.ToArray());
        }

        /// <summary>
        /// 更新牌桌顯示位置.
        /// </summary>
        /// <param name="tables">Tables.</param>
        void UpdateTableViewMode(ClientGameTable[] tables)
        {
            // Each non-null table gets the next display slot. Opened tables get turn-display
            // numbers 0, 1, 2… and closed ones get -1. The one exception is the last slot: when
            // exactly one table has been numbered so far, the last table gets number 1 even if
            // closed. For example, with four tables and only the first open, the result is (0,0),
            // (1,-1), (2,-1), (3,1). Null entries are skipped without using up a slot.
            if (tables == null) return;
            int displayTableIndex = 0;
            int yourTurnDisplayNo = -1;
            foreach (var table in tables)
            {
                if (table == null)
                {
                    continue;
                }

                if (table.OpenedTable || (displayTableIndex == tables.Length - 1 && yourTurnDisplayNo == 0))
                    table.UpdateViewMode(displayTableIndex++, ++yourTurnDisplayNo);
                else
                    table.UpdateViewMode(displayTableIndex++, -1);
            }
        }

        void AddedTable(ClientGameTable value)
        {
            // Moves the new table to the front before reordering, so a newly connected table takes
            // the first display slot.
            SelectTable(value);
            UpdateTableListOrdering();
        }

        void RemovedTable(ClientGameTable value)
        {
            UpdateTableListOrdering();
        }

        void SelectTable(ClientGameTable value)
        {
            // Swaps the chosen table with the current first entry rather than shifting the others.
            // For example, selecting C in [A,B,C,D] gives [C,B,A,D].
            var index = OrderByTableList.FindIndex(table => table == value);

            // already in first place
            if (index == 0)
                return;

            // swap positions
            var placeholder = OrderByTableList[0];
            OrderByTableList[0] = value;
            OrderByTableList[index] = placeholder;
            UpdateTableListOrdering();
        }
    }
}
