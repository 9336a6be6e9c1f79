/*
 * Keeps the client-side state of one game table as reactive view models (seats, the local player,
 * the table, actions and buy-in), and derives table-wide flags and totals from the seats.
 * ReloadSubscribeForGameLogic wires observers onto the seat models that are in PlayerViewModels
 * when it runs. Those observers keep LocalPlayerViewModel, the take-seat buttons, IsPlaying and
 * private-table stacks in step with seat changes. Leaving runs from AskLeaveTable, which may show
 * a confirmation dialog, to NormalTerminationTable. That method clears every seat, pot and chip
 * first, and then sends a termination message, closes the table connector, or both, depending on
 * the reason.
 */
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.Network.Http;
using Assets.Scripts.Network.Tcp.Socket;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.Services.HealthCheck;
using Assets.TableData.ChipManager;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Assets.TableData
{
    #region CLASS DEFINITION
    public partial class ClientGameTable : MonoBehaviour
    {
        private CompositeDisposable _leaveSeatDisposable = new CompositeDisposable();

        /// <summary>
        /// Equals the number of entries in _centerSplitTileViewModeTableRects.
        /// </summary>
        private const int CENTER_SPLIT_VIEW_COUNT = 2;

        private UnityEngine.UI.GraphicRaycaster _tableRaycaster;

        private readonly StatusCheckTimer _showWinnerTime = new StatusCheckTimer();

        /// <summary>
        /// Four Rect values (x, y, width, height, as fractions from 0 to 1): one large area on the
        /// left, 0.705 wide, and three equal 0.295 squares in a column at x 0.702.
        /// </summary>
        private Rect[] _multiViewModeTableRects =
        {
            new Rect(0f, 0.16f, 0.705f, 0.71f),
            new Rect(0.702f, 0.605f, 0.295f, 0.295f),
            new Rect(0.702f, 0.305f, 0.295f, 0.295f),
            new Rect(0.702f, 0.005f, 0.295f, 0.295f)
        };

        /// <summary>
        /// A 2x2 grid where each rect covers one quarter, 0.5 by 0.5.
        /// </summary>
        private Rect[] _tileViewModeTableRects =
        {
            new Rect(0f, 0.5f, 0.5f, 0.5f),
            new Rect(0.5f, 0.5f, 0.5f, 0.5f),
            new Rect(0f, 0f, 0.5f, 0.5f),
            new Rect(0.5f, 0f, 0.5f, 0.5f)
        };

        /// <summary>
        /// Two half-size tiles side by side, both spanning y from 0.25 to 0.75.
        /// </summary>
        private Rect[] _centerSplitTileViewModeTableRects =
        {
            new Rect(0f, 0.25f, 0.5f, 0.5f),
            new Rect(0.5f, 0.25f, 0.5f, 0.5f)
        };

        public UnityEngine.Transform ChipPool;
        #endregion       

        /// <summary>
        /// Placeholders in order: user id, nickname, seat index.
        /// </summary>
        public const string FormatStringPlayer = "UserId:{0},NickName:{1},SeatIndex:{2}";

        public UniRx.ReactiveProperty<bool> TableEnabled = new UniRx.ReactiveProperty<bool>();

        private readonly SocketClientProtocolTableSender _tableProtocolSender = new SocketClientProtocolTableSender();

        private readonly ClientGameTableChipManager _clientGameTableChipManager = new ClientGameTableChipManager();

        private StatusCheckTimer _statusCheckTimer = new StatusCheckTimer();

        private SocketConnector _tableConnector;

        private int _lastPingTime;

        private TableJoinRequesetItem _tableJoinRequestItem;

        private Guid _preparedTableId = Guid.Empty;

        /// <summary>
        /// Holds every subscription made by ReloadSubscribeForGameLogic and is replaced on each
        /// reload.
        /// </summary>
        private CompositeDisposable _subscribeDisposer;

        public UniRx.ReactiveProperty<TablePlayerViewModel> LocalPlayerViewModel = new UniRx.ReactiveProperty<TablePlayerViewModel>();

        public TableViewModel TableViewModel = new TableViewModel();

        private bool _isVoiceSendFirst;
        public List<TablePlayerViewModel> PlayerViewModels = new List<TablePlayerViewModel>();

        public TableActionViewModel TableActionViewModel = new TableActionViewModel();

        public UniRx.ReactiveProperty<BuyInViewModel> BuyInViewModel = new UniRx.ReactiveProperty<BuyInViewModel>();

        private readonly List<VoiceChatPacket> _sendVoicePacketList = new List<VoiceChatPacket>();

        private readonly Dictionary<Guid, List<VoiceChatPacket>> _recieveVoicePacketList = new Dictionary<Guid, List<VoiceChatPacket>>();

        #region LOGIC
        private void ReloadSubscribeForGameLogic()
        {
            // Disposing the previous set first keeps handlers from piling up when the method runs
            // again for the same models.
            if (_subscribeDisposer != null)
            {
                _subscribeDisposer.Dispose();
            }
            _subscribeDisposer = new CompositeDisposable();

            // Only models already in the list get observers, so seats added later need another
            // reload.
            foreach (var playerViewmodel in PlayerViewModels)
            {
                // UniRx's ObserveEveryValueChanged checks the value each frame and also emits the
                // current value on subscribe. The handler therefore runs once right away for every
                // seat.
                playerViewmodel.UserId
                    .ObserveEveryValueChanged(v => v.Value)
                    .Subscribe(_ =>
                    {
                        // Takes the first model flagged as local, or null when the hero holds no
                        // seat.
                        var localPlayerViewModel = PlayerViewModels.Find(model => model.IsLocalPlayer.Value);
                        LocalPlayerViewModel.Value = localPlayerViewModel;

                        // With a local player seated, all take-seat buttons are hidden. Otherwise
                        // a non-tourney table shows them only on empty seats. A tourney table with
                        // no local player leaves the flags as they are.
                        if (localPlayerViewModel != null)
                        {
                            PlayerViewModels.ForEach(model => { model.TakeSeatActiveShow.Value = false; });
                        }
                        else if (TableViewModel.IsTourney == false)
                        {
                            PlayerViewModels.ForEach(model => { model.TakeSeatActiveShow.Value = model.HasPlayer == false; });
                        }

                        // Needs at least two occupied seats. One seated player leaves IsPlaying
                        // false.
                        TableViewModel.IsPlaying.Value = PlayerViewModels.Count(model => model.HasPlayer) > 1;
                    })
                    .AddTo(_subscribeDisposer);

                // Stack observers exist only on private tables. PrivateTableViewModel is checked
                // on each emission because it may be null.
                if (TableViewModel.IsPrivate)
                {             
                    playerViewmodel.Stack
                        .ObserveEveryValueChanged(v => v.Value)
                        .Subscribe(stack =>
                        {
                            if (PrivateTableViewModel != null)
                            {
                                PrivateTableViewModel.MemberStackChange(playerViewmodel.UserId.Value, stack);
                            }
                        })
                        .AddTo(_subscribeDisposer);
                }
            }

            // Hides the invite when the local seat is lost. On a dump table it shows the invite
            // only if some player is sitting out. This handler never sets the invite back to false
            // while a local player exists.
            LocalPlayerViewModel.ObserveEveryValueChanged(v => v.Value).Subscribe(localPlayerViewModel =>
            {
                if (localPlayerViewModel == null)
                {
                    TableActionViewModel.DumpTableInviteShow.Value = false;
                }
                else if (TableViewModel.IsDumpTable)
                {
                    if (PlayerViewModels.Any(model => model.IsPlayerSitOut))
                    {
                        TableActionViewModel.DumpTableInviteShow.Value = true;
                    }
                }
            })
                .AddTo(_subscribeDisposer);
        }

        public void DelayNetworkTask(float seconds, System.Action callAction = null)
        {
            // A zero or negative delay runs the callback at once, on the calling thread, and
            // leaves IsLockNetworkTask as it was.
            if (seconds <= 0)
            {
                if (callAction != null)
                {
                    callAction();
                }
                return;
            }

            // The lock flag stays false for the whole delay and is set to true when the timer
            // fires, just before the callback runs.
            _tableConnector.IsLockNetworkTask = false;
            Observable.Timer(TimeSpan.FromSeconds(seconds)).Subscribe(_ =>
            {
                _tableConnector.IsLockNetworkTask = true;

                if (callAction != null)
                {
                    callAction();
                }
            })
                .AddTo(gameObject);
        }

        /// <summary>
        /// Null while the hero has no seat at this table.
        /// </summary>
        public TablePlayerViewModel GetLocalPlayer()
        {
            // Resolves through the GetPlayer overload that matches LocalPlayerUserId's type and
            // returns the first match or null.
            var findPlayer = GetPlayer(LocalPlayerUserId);
            return findPlayer;
        }

        private TablePlayerViewModel GetPlayer(string nickName)
        {
            // nickName must not be null, because Equals is called on it.
            TablePlayerViewModel player = PlayerViewModels
                .FirstOrDefault(e => nickName.Equals(e.NickName.Value));
            return player;
        }

        private TablePlayerViewModel GetPlayer(Guid userId)
        {
            TablePlayerViewModel player = PlayerViewModels
                .FirstOrDefault(e => e.UserId.Value.Equals(userId));
            return player;
        }

        private TablePlayerViewModel GetPlayerBySeat(int seatIndex)
        {
            // Returns the first model on that seat, or null if the seat index has no model.
            TablePlayerViewModel player = PlayerViewModels
                .FirstOrDefault(e => e.SeatIndex == seatIndex);
            return player;
        }

        private void UpdateTotalPot()
        {
            // Settled pots plus the bets still in front of players. For example, pots of 100 and
            // 40 plus bet piles of 20 and 20 give 180.
            var potSum = TableViewModel.PotViewModels.Sum(pot => pot.Amount.Value);
            var betPileSum = PlayerViewModels.Sum(pot => pot.BetPileViewModel.Amount.Value);
            TableViewModel.TotalPot.Value = potSum + betPileSum;
        }
        #endregion

        #region LeaveSeat
        public void AskLeaveTable(bool isEscapeKey = false)
        {
            // With no local seat, no hand in play, or a dump table, leaving needs no warning. Only
            // the escape key adds a yes/no prompt there.
            if (LocalPlayerViewModel.Value == null || this.TableActionViewModel.IsPlaying == false || TableViewModel.IsDumpTable)
            {
                if (isEscapeKey)
                {
                    SystemAlert.SetMessage("Leave Table", "AskLeaveTable", ButtonType.All, new string[] { "ButtonNo", "ButtonYes" }, delegate (ButtonType buttonType, bool isTimeOut)
                    {
                        // Only ButtonType.Ok leaves the table. Any other result does nothing, and
                        // isTimeOut is not consulted.
                        if (buttonType.Equals(ButtonType.Ok))
                        {
                            NormalTerminationTable(NormalTerminationType.Request);
                        }
                    })
                    .SetDialog(DialogType.Modal, this.gameObject);
                }
                else
                {
                    NormalTerminationTable(NormalTerminationType.Request);
                }

                return;
            }

            // A seated player in a running game always sees this notice, whatever isEscapeKey is.
            SystemAlert.SetMessage("Leave Table", "NoticeLeaveTable", ButtonType.All, delegate (ButtonType buttonType, bool isTimeOut)
            {
                if (buttonType.Equals(ButtonType.Ok))
                {
                    NormalTerminationTable(NormalTerminationType.Request);
                }
            })
            .SetDialog(DialogType.Modal, this.gameObject);
        }

        public void NormalTerminationTable(NormalTerminationType type)
        {
            // Each seat model is disposed and reset to observing before the list is emptied, so no
            // model keeps a seated state.
            PlayerViewModels.ForEach(model =>
            {
                model.Dispose();
                model.IsSittingIn.Value = false;
                model.IsWaiting.Value = false;
                model.PlayerStatus.Value = GamePlayerStatus.Observing;
            });

            PlayerViewModels.Clear();
            TableActionViewModel.LeaveSeat();

            // Captured before TableViewModel.Clear, so the messages below use the id from before
            // the reset.
            Guid tableId = TableViewModel.TableId;
            TableViewModel.InitializePot();
            TableViewModel.Clear();
            LocalPlayerViewModel.Value = null;
            _clientGameTableChipManager.Clear();
            Cleanup();

            if (TableEtcMediator != null)
            {
                TableEtcMediator.LeaveTable();
            }

            // Logout sends and closes. LeaveNotify and SocketClose only close. Request only sends
            // and keeps the connection open. Any value not listed sends nothing and closes
            // nothing.
            switch (type)
            {
                case NormalTerminationType.Logout:
                    _tableProtocolSender.NormalTerminationTable(tableId, LocalPlayerUserId, TableTerminationType.GeneralTermination);
                    _tableConnector.Close();
                    break;
                case NormalTerminationType.LeaveNotify:
                    _tableConnector.Close();
                    break;
                case NormalTerminationType.Request:
                    _tableProtocolSender.NormalTerminationTable(tableId, LocalPlayerUserId, TableTerminationType.GeneralTermination);
                    break;
                case NormalTerminationType.Immigration:
                    // Removing the handler first means a disconnect after this point no longer
                    // triggers the connector's disconnect callback.
                    _tableConnector.OnDisconnected = null;
                    _tableProtocolSender.NormalTerminationTable(tableId, LocalPlayerUserId, TableTerminationType.Immigration);
                    break;
                case NormalTerminationType.SocketClose:
                    _tableConnector.Close();
                    break;
            }
        }

        /// <summary>
        /// Does the same local teardown as the enum overload. false behaves like Request, and true
        /// behaves like LeaveNotify. Any change to the teardown steps has to be made in both
        /// overloads.
        /// </summary>
        public void NormalTerminationTable(bool isLeaveNoti = false)
        {
            PlayerViewModels.ForEach(model =>
            {
                model.Dispose();
                model.IsSittingIn.Value = false;
                model.IsWaiting.Value = false;
                model.PlayerStatus.Value = GamePlayerStatus.Observing;
            });

            PlayerViewModels.Clear();
            TableActionViewModel.LeaveSeat();

            Guid tableId = TableViewModel.TableId;
            TableViewModel.InitializePot();
            TableViewModel.Clear();
            LocalPlayerViewModel.Value = null;
            _clientGameTableChipManager.Clear();
            Cleanup();
    
            if (TableEtcMediator != null)
            {
                TableEtcMediator.LeaveTable();
            }

            if (isLeaveNoti == false)
            {
                _tableProtocolSender.NormalTerminationTable(tableId, LocalPlayerUserId, TableTerminationType.GeneralTermination);
            }
            else
            {
                _tableConnector.Close();
            }
        }

        private void Cleanup()
        {
            // The action view model is cleaned before the table visuals.
            TableActionViewModel.Cleanup();
            CleanupTable();
        }

        private void EndStateGameTable()
        {
            // Clears only the bet piles. Pots, seats and the local player stay as they are.
            PlayerViewModels.ForEach(model =>
            {
                model.BetPileViewModel.Cleanup();
            });
        }
        #endregion
    }
}
