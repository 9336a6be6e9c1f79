/*
 * Drives one game table's view and lifetime. Awake wires the table, player and action view models,
 * the protocol sender and the chip manager into the child mediators, and hooks app status events
 * and the TableEnabled stream. Connect fills the view models from a join request, binds the
 * protocols and opens the socket; OnTableConnected logs in and starts pinging and voice capture,
 * and OnTableDisconnected undoes that. UpdateViewMode places the table camera for full, tile or
 * multi view, and ResetTable and OnDestroy tear the state back down.
 */
using System;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Network.Tcp.Socket;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.Services.HealthCheck;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.GameTable;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Assets.TableData.ChipManager;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using VoiceChat;
using Debug = Assets.Scripts.Util.Debug;
using Random = UnityEngine.Random;

namespace Assets.TableData
{
    public partial class ClientGameTable : MonoBehaviour
    {
        public int TableIndex
        {
            get { return TableViewModel.TableIndex; }
        }

        public int TableViewOrder
        {
            get { return TableViewModel.TableViewOrder; }
            set { TableViewModel.TableViewOrder = value; }
        }

        public bool OpenedTable
        {
            get { return TableViewModel.OpenedTable; }
            set { TableViewModel.OpenedTable = value; }
        }

        /// <summary>
        /// The main mediator is reached only through this file's wiring, so it stays private while
        /// the other mediators are exposed.
        /// </summary>
        private ClientGameTableMediator TableMediator { get; set; }
        public ClientGameTableActionMediator TableActionMediator { get; private set; }

        public ClientGameTableEtcMediator TableEtcMediator { get; private set; }

        public ClientGameTableNoticeMediator TableNoticeMediator { get; private set; }

        public ClientGameTableMenuMediator TableMenuMediator { get; private set; }

        private ClientGameTableTourneyMediator TableTourneyMediator { get; set; }

        /// <summary>
        /// Before the table view model has an id, the id prepared by the setter is used, so lookups
        /// made before login still find the table.
        /// </summary>
        public Guid TableId
        {
            get { return TableViewModel.TableId == Guid.Empty ? _preparedTableId : TableViewModel.TableId; }
            // The setter writes only the prepared id; once the view model has a non-empty id, the
            // getter ignores what was set here.
            set { _preparedTableId = value; }
        }

        public Guid LocalPlayerUserId
        {
            get { return ManageObjectFacade.HeroModel.UserId; }
        }

        public bool IsLocalPlayerJoin
        {
            // A local player counts as joined whenever the shared local player view model holds a
            // value.
            get { return !(LocalPlayerViewModel.Value == null); }
        }

        /// <summary>
        /// Reads from the etc mediator but writes to five mediators, so each of them sees the same
        /// private table model, including null after a reset.
        /// </summary>
        public PrivateTableViewModel PrivateTableViewModel
        {
            get { return TableEtcMediator.PrivateTableViewModel; }
            private set
            {
                TableMediator.PrivateTableViewModel = value;
                TableEtcMediator.PrivateTableViewModel = value;
                TableActionMediator.PrivateTableViewModel = value;
                TableNoticeMediator.PrivateTableViewModel = value;
                TableMenuMediator.PrivateTableViewModel = value;
            }
        }

        /// <summary>
        /// Reads from the tourney mediator but pushes the value into four mediators so their
        /// tourney views stay in step.
        /// </summary>
        public TourneyViewModel TourneyViewModel
        {
            get { return TableTourneyMediator.TourneyViewModel; }
            private set
            {
                TableEtcMediator.TourneyViewModel = value;
                TableTourneyMediator.TourneyViewModel = value;
                TableNoticeMediator.TourneyViewModel = value;
                TableMenuMediator.TourneyViewModel = value;
            }
        }

        /// <summary>
        /// Set to false by both Connect and ResetTable.
        /// </summary>
        public bool IsAfterImmigrationTable { get; set; }

        /// <summary>
        /// Reacts to TableEnabled. The camera and raycaster are switched only in full view, because
        /// tile and multi view position and enable the camera themselves. Sound is muted at 0 or
        /// played at full volume 1, and the MonoBehaviour's own enabled flag follows the same
        /// value.
        /// </summary>
        private void SetEnabled(bool value)
        {
            var viewType = ManageObjectFacade.MultiTableManager.ViewType.Value;
            if (viewType.Equals(TableViewType.FullView))
            {
                TableCamera.enabled = value;

                if (_tableRaycaster)
                    _tableRaycaster.enabled = value;
            }

            ManageObjectFacade.SoundManager.GetGroup(TableViewModel.SoundGroupId).SoundEffectVolume =
                value ? 1.0f : 0f;

            TableViewModel.Enabled = this.enabled = value;

            // Runs after enabled has changed, so the raycast and table button check sees the new
            // state.
            TableEtcMediator.CheckRaycastAndSelectTableButton(viewType);
        }

        /// <summary>
        /// The raycaster goes either into the local field, used by SetEnabled, or onto the multi
        /// view, depending on whether a multi view exists.
        /// </summary>
        private void InitViewModeSupport()
        {
            TableCamera = GetComponentInChildren<Camera>();
            if (TableEtcMediator.MultiUIViewView == null)
            {
                _tableRaycaster = GetComponentInChildren<GraphicRaycaster>();
            }
            else
            {
                TableEtcMediator.MultiUIViewView.TableRaycaster = GetComponentInChildren<GraphicRaycaster>();
            }
        }

        /// <summary>
        /// Does nothing until the etc mediator and its multi view exist. In tile view,
        /// enableTableOrder picks a slot when few tables are open; the default -1 means none.
        /// </summary>
        public void UpdateViewMode(int viewOrder, int enableTableOrder = -1)
        {
            if (TableEtcMediator == null || TableEtcMediator.MultiUIViewView == null)
                return;

            var isFullView = ManageObjectFacade.MultiTableManager.ViewType.Value.Equals(TableViewType.FullView);
            if (isFullView)
            {
                UpdateFullView();
            }
            else if (ManageObjectFacade.MultiTableManager.ViewType.Value.Equals(TableViewType.TileView))
            {
                UpdateTileView(viewOrder, enableTableOrder);
            }
            else
            {
                UpdateMultiView(viewOrder);
            }

            // The order is replaced by viewOrder: an order of 1 with viewOrder 2 becomes 2.
            this.TableViewOrder = viewOrder;
        }

        /// <summary>
        /// Gives the camera the whole screen at orthographic size 360. The table is shown only
        /// while it is connected. Clearing tweens stops an unfinished tile or multi tween from
        /// overwriting the full-screen rect.
        /// </summary>
        private void UpdateFullView()
        {
            TableCamera.rect = new Rect(0f, 0f, 1f, 1f);
            TableCamera.enabled = this.enabled;
            TableCamera.orthographicSize = 360;
            gameObject.SetActive(TableViewModel.IsConnectTable.Value);
            TweenUtil.Clear(TableCamera.gameObject);
        }

        /// <summary>
        /// With two or fewer open tables, the centre-split rects are indexed by enableTableOrder,
        /// not by viewOrder. For example, with 2 tables open and enableTableOrder 1, it uses rect
        /// 1. An order of -1 or one past the array end hides the table and its camera. With three
        /// or more tables open, the tile rect at viewOrder is used.
        /// </summary>
        private void UpdateTileView(int viewOrder, int enableTableOrder)
        {
            if (ManageObjectFacade.MultiTableManager.OpenTableCount <= 2)
            {
                if (_centerSplitTileViewModeTableRects.Length > enableTableOrder && enableTableOrder != -1)
                {
                    SetTableCamera(TableCamera.rect, _centerSplitTileViewModeTableRects[enableTableOrder]);
                }
                else
                {
                    this.gameObject.SetActive(false);
                    TableCamera.enabled = false;
                }

                return;
            }

            SetTableCamera(TableCamera.rect, _tileViewModeTableRects[viewOrder]);
        }

        /// <summary>
        /// A lower viewOrder gives a higher camera depth, so it renders on top. Order 0 gets depth
        /// 5 and order 2 gets depth 3.
        /// </summary>
        private void UpdateMultiView(int viewOrder)
        {
            TableCamera.depth = 5 - viewOrder;
            SetTableCamera(TableCamera.rect, _multiViewModeTableRects[viewOrder]);
        }

        /// <summary>
        /// Activates the table and tweens the camera rect from its current value to the target over
        /// 0.5 seconds. Size 370 is used for the smaller viewports, against 360 in full view.
        /// </summary>
        private void SetTableCamera(Rect fromRect, Rect toRect)
        {
            gameObject.SetActive(true);
            TableCamera.enabled = true;
            TableCamera.orthographicSize = 370;
            TweenUtil.ValueTo(TableCamera.gameObject, fromRect, toRect, 0.5f, (rect => { TableCamera.rect = (Rect)rect; }), iTween.EaseType.easeInOutQuint);
        }

        /// <summary>
        /// The order matters. The action mediator is set up before the etc and menu mediators
        /// because they take its button view, emoticon view and emoticon delegate. The etc and
        /// tourney mediators must exist before the notice mediator reads PrivateTableViewModel and
        /// TourneyViewModel through them.
        /// </summary>
        private void Awake()
        {
            #region ViewModel Init

            TableViewModel.Init();

            TableMediator = GetComponentInChildren<ClientGameTableMediator>();
            TableMediator.TableViewModel = TableViewModel;
            TableMediator.PlayerViewModels = PlayerViewModels;
            TableMediator.TableProtocolSender = _tableProtocolSender;
            TableMediator.LocalPlayerViewModel = LocalPlayerViewModel;
            TableMediator.ClientGameTableChipManager = _clientGameTableChipManager;

            TableActionMediator = GetComponentInChildren<ClientGameTableActionMediator>();
            TableActionMediator.TableViewModel = TableViewModel;
            TableActionMediator.PlayerViewModels = PlayerViewModels;
            TableActionMediator.TableActionViewModel = TableActionViewModel;
            TableActionMediator.TableProtocolSender = _tableProtocolSender;
            TableActionMediator.LocalPlayerViewModel = LocalPlayerViewModel;
            TableActionMediator.TableEnabled = TableEnabled;
            TableActionMediator.SendAction = SendAction;
            TableActionMediator.BuyInViewModel = BuyInViewModel;
            TableActionMediator.OpenOrCloseEmoticonDelegate = TableActionMediator.OpenOrCloseEmoticon;

            TableEtcMediator = GetComponentInChildren<ClientGameTableEtcMediator>();
            TableEtcMediator.TableViewModel = TableViewModel;
            TableEtcMediator.PlayerViewModels = PlayerViewModels;
            TableEtcMediator.TableActionViewModel = TableActionViewModel;
            TableEtcMediator.TableProtocolSender = _tableProtocolSender;
            TableEtcMediator.LocalPlayerViewModel = LocalPlayerViewModel;
            TableEtcMediator.TableEnabled = TableEnabled;
            TableEtcMediator.ActionButtonView = TableActionMediator.ActionButtonView;
            TableEtcMediator.OpenOrCloseEmoticonDelegate = TableActionMediator.OpenOrCloseEmoticonDelegate;
            TableEtcMediator.EmoticonView = TableActionMediator.EmoticonView;

            if (TableMediator != null)
            {
                // Passes the pot colours in the order public, private, tourney.
                TableEtcMediator.SetTotalPotColor(new[] { TableMediator.PublicChipColor, TableMediator.PrivateChipColor, TableMediator.TourneyChipColor });
            }

            TableTourneyMediator = GetComponentInChildren<ClientGameTableTourneyMediator>();
            TableTourneyMediator.TableViewModel = TableViewModel;

            _clientGameTableChipManager.TableViewModel = TableViewModel;
            _clientGameTableChipManager.PlayerViewModels = PlayerViewModels;
            _clientGameTableChipManager.TableChipParent = ChipPool;
            
            // SetEnabled uses TableCamera and the raycaster, so they are looked up before the
            // TableEnabled subscription. AddTo ends the subscription when the game object is
            // destroyed.
            InitViewModeSupport();
            TableEnabled.Subscribe(SetEnabled).AddTo(gameObject);

            TableNoticeMediator = GetComponentInChildren<ClientGameTableNoticeMediator>();
            TableNoticeMediator.TableViewModel = TableViewModel;
            TableNoticeMediator.PrivateTableViewModel = PrivateTableViewModel;
            TableNoticeMediator.TourneyViewModel = TourneyViewModel;

            TableMenuMediator = GetComponentInChildren<ClientGameTableMenuMediator>();
            TableMenuMediator.TableViewModel = TableViewModel;
            TableMenuMediator.PlayerViewModels = PlayerViewModels;
            TableMenuMediator.TableActionViewModel = TableActionViewModel;
            TableMenuMediator.TableProtocolSender = _tableProtocolSender;
            TableMenuMediator.LocalPlayerViewModel = LocalPlayerViewModel;
            TableMenuMediator.BuyInViewModel = BuyInViewModel;
            TableMenuMediator.ActionButtonView = TableActionMediator.ActionButtonView;
            TableMenuMediator.EmoticonView = TableActionMediator.EmoticonView;

            // These handlers are removed again in OnDestroy.
            AppStatusManager.Instance.SubscribeEvent += SubscribeEvent;
            AppStatusManager.Instance.UnSubscribeEvent += UnSubscribeEvent;

            #endregion
        }

        private void Start()
        {
            // The private and tourney info panel is hidden for the TwoaceM project version. The
            // emoticon view starts closed for all versions.
            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoaceM))
            {
                TableEtcMediator.PrivateAndTourneyInfoTransform.gameObject.SetActive(false);
            }
            TableActionMediator.EmoticonView.gameObject.SetActive(false);
        }

        /// <summary>
        /// Closes the socket, stops the status timer and removes the app status handlers added in
        /// Awake.
        /// </summary>
        private void OnDestroy()
        {
            if (_tableConnector != null)
            {
                _tableConnector.Close();
            }

            if (_statusCheckTimer != null)
            {
                _statusCheckTimer.Stop();
            }

            AppStatusManager.Instance.SubscribeEvent -= SubscribeEvent;
            AppStatusManager.Instance.UnSubscribeEvent -= UnSubscribeEvent;
        }

        /// <summary>
        /// One Escape press closes only the topmost item, in this order: the buy-in popup, then the
        /// emoticon view. On PC it then asks to leave if the leave button is visible. On other
        /// versions, a press while the table is scrolled away from the centre only recentres it, so
        /// a second press is needed to ask to leave.
        /// </summary>
        public void EscapeCheck()
        {
            if (Input.GetKeyDown(KeyCode.Escape) == false)
                return;

            var buyInView =
                ManageObjectFacade.PopupManager.Get(PopupStyle.BuyIn, gameObject) as UIPopupBuyIn;

            if (buyInView != null && buyInView.gameObject.activeInHierarchy)
            {
                buyInView.Hide();
                return;
            }

            if (TableActionMediator.EmoticonView.IsOpen)
            {
                TableActionMediator.CloseEmoticon();
                return;
            }

            if (ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                if (
                    ((GameTableMenuViewPC)TableMenuMediator.TableMenu).LeaveTableButton.gameObject
                        .activeSelf)
                {
                    AskLeaveTable(true);
                }
            }
            else
            {
                if (!TableEtcMediator.TableScroll.Status.Equals(GameTableScrollView.TableViewStatus.CenterUi))
                {
                    TableEtcMediator.TableScroll.Status = GameTableScrollView.TableViewStatus.CenterUi;
                    return;
                }

                if (((GameTableMenuView)TableMenuMediator.TableMenu).LeaveTableButton.gameObject.activeSelf)
                {
                    AskLeaveTable(true);
                }
            }
        }

        /// <summary>
        /// Clears the prepared id and pushes a null private table model into every mediator. The
        /// sound group is stopped after the view model is cleared, which relies on the sound group
        /// id staying available after Clear.
        /// </summary>
        public void ResetTable()
        {
            TableId = Guid.Empty;
            IsAfterImmigrationTable = false;

            if (PrivateTableViewModel != null)
            {
                PrivateTableViewModel = null;
            }

            TableViewModel.Clear();

            ManageObjectFacade.SoundManager.StopSound(TableViewModel.SoundGroupId);
        }

        /// <summary>
        /// Requires the join request's token and table type. One player view model is added per
        /// seat, so MaxPlayers 9 gives seats 0 to 8. The tourney and private models are fetched
        /// before GetTableName, which reads them. Protocol bindings and the chip manager are set up
        /// before Connect, so the first responses already have handlers. The socket's lifetime is
        /// tied to this game object.
        /// </summary>
        public void Connect(TableJoinRequesetItem item)
        {
            _tableJoinRequestItem = item;

            TableViewModel.LoadingActiveShow.Value = true;
            TableViewModel.LoginTableToken = item.Token;
            TableViewModel.TableType = item.JoinTableType;
            TableViewModel.TableForLobby = item.TableForLobby;
            TableViewModel.IsTourneyStart = item.IsTourneyStart;
            TableActionViewModel.IsVirtualChip = TableViewModel.IsVirtualChip;

            for (var i = 0; i < TableViewModel.MaxPlayers; i++)
            {
                PlayerViewModels.Add(new TablePlayerViewModel(i, TableViewModel.TableType.GameType));
            }

            TourneyViewModel = ManageObjectFacade.TourneyService.GetTourney(item.TourneyId);
            // TableId may still be the prepared id here, because the view model gets its own id
            // only later.
            PrivateTableViewModel = ManageObjectFacade.PrivateTableManager.GetPrivateTable(TableId, true);

            TableViewModel.TableTitleName = GetTableName();
            TableViewModel.IsConnectTable.Value = true;
            IsAfterImmigrationTable = false;

            _tableConnector = SocketConnectorBuilder.Create(item.IpAddress, item.Port, gameObject,
                SocketLifeCycle.DependentGameObject);

            ReloadSubscribeForGameLogic();
            BindTableResponseProtocols();
            BindTableNotifyProtocols();
            _clientGameTableChipManager.Init();

            _tableConnector.Connect(OnTableConnected, OnTableDisconnected);
        }

        /// <summary>
        /// Picks the title in the order tourney brand, private table name, dump table string, ring
        /// table type name, and finally the raw table name. A table flagged as both tourney and
        /// private is therefore titled as a tourney.
        /// </summary>
        public string GetTableName()
        {
            // 토너먼트 테이블일 경우
            if (TableViewModel.IsTourney)
            {
                return TourneyViewModel.TourneyBrandName;
            }

            // 프라이빗 테이블일 경우
            if (TableViewModel.IsPrivate)
            {
                return PrivateTableViewModel.Name;
            }

            // 덤프 테이블일 경우
            if (TableViewModel.IsDumpTable)
            {
                return StringTableHelper.FromStringTable("DumpTableName");
            }

            // 링 게임 테이블일 경우
            if (TableViewModel.IsRing)
            {
                return ManageObjectFacade.LobbyTableListModel.GetTableTypeName(TableViewModel.TableId);
            }

            return TableViewModel.Name;
        }

        /// <summary>
        /// The sender gets the socket before the login request is sent on it. The voice buffer and
        /// the first-packet flag are reset, so a new session starts with a First packet.
        /// </summary>
        private void OnTableConnected(int result)
        {
            _tableProtocolSender.Socket = _tableConnector.Socket;
            _tableProtocolSender.LoginTable(TableViewModel.LoginTableToken);
            VoiceChatRecorder.Instance.NewTableSampleCallabck += NewTableSampleCallabck;
            VoiceChatRecorder.Instance.ProcessRecordingCallback += ProcessVoiceRecording;
            _sendVoicePacketList.Clear();
            _isVoiceSendFirst = true;

            _statusCheckTimer.Start(0, 10000);
            // Each timer tick sends the last measured value, then stores how long the Ping call
            // took in milliseconds, at 10,000 ticks per millisecond. For example, 25,000 ticks
            // gives 2 after integer division.
            _statusCheckTimer.TimerEvent += (timer, o) =>
            {
                var now = DateTime.UtcNow.Ticks;
                _tableProtocolSender.Ping(_lastPingTime);
                _lastPingTime = (int)(DateTime.UtcNow.Ticks - now) / 10000;
            };
        }

        /// <summary>
        /// All versions mark the table as disconnected, reset the private play state, detach voice
        /// and stop the timer. Only non-PC versions also show loading and end the table with
        /// SocketClose.
        /// </summary>
        private void OnTableDisconnected(int result)
        {
            TableViewModel.IsConnectTable.Value = false;

            if (!ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                TableViewModel.LoadingActiveShow.Value = true;
                NormalTerminationTable(NormalTerminationType.SocketClose);
            }

            if (PrivateTableViewModel != null)
            {
                PrivateTableViewModel.ResetPlayState();
            }

            VoiceChatRecorder.Instance.NewTableSampleCallabck -= NewTableSampleCallabck;
            VoiceChatRecorder.Instance.ProcessRecordingCallback -= ProcessVoiceRecording;
            _statusCheckTimer.Stop();
        }

        /// <summary>
        /// A seat is requested only for tables that came from the lobby; otherwise the call does
        /// nothing.
        /// </summary>
        public void SeatReserve(int seatIndex)
        {
            if (TableViewModel.TableForLobby != null)
                _tableProtocolSender.ReserveSeat(TableId, ManageObjectFacade.HeroModel.UserId, seatIndex);
        }

        public void UnregistTable(Guid tableId, Guid userId)
        {
            _tableProtocolSender.UnregisterTable(tableId, userId);
        }

        /// <summary>
        /// Ignores packets for other tables. Packets are buffered until more than 10 are held, so
        /// the 11th triggers a send. The first batch of a recording is tagged First and later
        /// batches are tagged Center.
        /// </summary>
        private void NewTableSampleCallabck(VoiceChatPacket voiceChatPacket, Guid tableId)
        {
            if (TableId != tableId)
                return;

            _sendVoicePacketList.Add(voiceChatPacket);

            if (_sendVoicePacketList.Count > 10)
            {
                SendVoiceChatDatas(_isVoiceSendFirst ? VoicePacketState.First : VoicePacketState.Center);
            }
        }

        /// <summary>
        /// When recording stops, the remaining buffer is flushed as End. The flag is set back to
        /// true after that send, because SendVoiceChatDatas clears it, so the next recording starts
        /// with First again.
        /// </summary>
        private void ProcessVoiceRecording(bool isRecording)
        {
            if (!isRecording)
            {
                SendVoiceChatDatas(VoicePacketState.End);
                _isVoiceSendFirst = true;
            }
        }

        public delegate void DoAction(ActionType actionType, long amount = 0);

        /// <summary>
        /// Every send empties the buffer and marks later batches as non-first.
        /// </summary>
        private void SendVoiceChatDatas(VoicePacketState voicePacketState)
        {
            _tableProtocolSender.VoiceChatData(TableId, LocalPlayerUserId, voicePacketState, _sendVoicePacketList);
            _sendVoicePacketList.Clear();
            _isVoiceSendFirst = false;
        }

        /// <summary>
        /// Writes only the button type to the debug log; the timeout flag is not used. The numbered
        /// methods that follow do the same.
        /// </summary>
        private static void LogButtonType01(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType02(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType03(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType04(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }


        private static void LogButtonType05(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType06(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType07(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType08(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType09(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType10(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType11(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType12(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType13(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType14(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType15(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType16(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType17(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType18(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType19(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType20(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }

        private static void LogButtonType21(ButtonType type, bool isTimeOut)
        {
            Debug.Log(type);
        }
    }

    /// <summary>
    /// Plain holder passing the buy-in request, the table sender and the table model together to
    /// the action and menu mediators.
    /// </summary>
    public class BuyInViewModel
    {
        public PopupBuyInRequest Request;
        public SocketClientProtocolTableSender TableSender;
        public TableViewModel TableViewModel;
    }

}
