/*
 * Routes replies from the table server to handlers that update the table, action, private-table
 * and hero view models or send follow-up requests, and switches the mediators' subscriptions on
 * and off. BindTableResponseProtocols wires each reply type to its handler on the table socket.
 * The login reply starts the join sequence: it sends an enter-table request, and on private tables
 * a member list request. The enter-table reply then reserves a seat or opens the buy-in popup,
 * according to the pending _tableJoinRequestItem. The _enterTableRetried flag is shared by these
 * two handlers so that a failed enter is retried once. Most handlers ignore any reply whose Result
 * is not Success.
 */
using System;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Network.Tcp.Socket;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.Util;
using Assets.TableData.ChipManager;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.Account;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Client.Protocol.Enum;
using Weltador.Common;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.TableData
{
    public partial class ClientGameTable : MonoBehaviour
    {
        /// <summary>
        /// Public to read, but only code in ClientGameTable can assign it.
        /// </summary>
        public Camera TableCamera { get; private set; }

        /// <summary>
        /// Limits enter-table retries to one. A failed enter reply sets it when it sends the retry,
        /// and both a successful login reply and a successful enter reply clear it.
        /// </summary>
        private bool _enterTableRetried;

        /// <summary>
        /// Each call pairs a response type, its numeric message id and the handler that receives
        /// the deserialized reply, wrapped in a CurrentDispatchFunctor. A handler in this file is
        /// reached only once it has a matching line here.
        /// </summary>
        private void BindTableResponseProtocols()
        {
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.LoginTableResponse>(3101, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.LoginTableResponse>.CurrentDispatchFunctor(this.TableOnLoginTable));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.EnterTableResponse>(3102, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.EnterTableResponse>.CurrentDispatchFunctor(this.TableOnEnterTable));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.ReserveSeatResponse>(3104, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.ReserveSeatResponse>.CurrentDispatchFunctor(this.TableOnReserveSeat));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.ReserveSeatCancelResponse>(3105, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.ReserveSeatCancelResponse>.CurrentDispatchFunctor(this.TableOnReserveSeatCancel));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.TakeSeatResponse>(3106, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.TakeSeatResponse>.CurrentDispatchFunctor(this.TableOnTakeSeat));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.LeaveSeatResponse>(3107, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.LeaveSeatResponse>.CurrentDispatchFunctor(this.TableOnLeaveSeat));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.SitInResponse2>(3108, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.SitInResponse2>.CurrentDispatchFunctor(this.TableOnSitIn2));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.SitOutResponse2>(3109, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.SitOutResponse2>.CurrentDispatchFunctor(this.TableOnSitOut2));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.WaitingQueuePlaceResponse>(3110, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.WaitingQueuePlaceResponse>.CurrentDispatchFunctor(this.TableOnWaitingQueuePlace));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.WaitingQueueCancelResponse>(3111, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.WaitingQueueCancelResponse>.CurrentDispatchFunctor(this.TableOnWaitingQueueCancel));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.ReserveTimeBankResponse>(3112, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.ReserveTimeBankResponse>.CurrentDispatchFunctor(this.TableOnReserveTimeBank));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.BuyInResponse>(3113, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.BuyInResponse>.CurrentDispatchFunctor(this.TableOnBuyInChangeRequest));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.AutoReBuyInResponse>(3114, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.AutoReBuyInResponse>.CurrentDispatchFunctor(this.TableOnAutoReBuyIn));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.NormalTerminationTableResponse>(3117, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.NormalTerminationTableResponse>.CurrentDispatchFunctor(this.TableOnNormalTerminationTable));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.BubbleMessageResponse>(3119, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.BubbleMessageResponse>.CurrentDispatchFunctor(this.TableOnSendBubbleMessage));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.TourneyRebuyResponse>(3120, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.TourneyRebuyResponse>.CurrentDispatchFunctor(this.TableOnTourneyRebuy));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.TourneyAddOnResponse>(3121, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.TourneyAddOnResponse>.CurrentDispatchFunctor(this.TableOnTourneyAddOn));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.ChangeSitOutStateResponse>(3122, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.ChangeSitOutStateResponse>.CurrentDispatchFunctor(this.TableOnChangeSitOutState));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.CashOutResponse>(3123, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.CashOutResponse>.CurrentDispatchFunctor(this.TableOnCashOutRequest));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.SetMoveTableResponse>(3124, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.SetMoveTableResponse>.CurrentDispatchFunctor(this.TableOnSetMoveTable));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.DoActionResponse>(3127, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.DoActionResponse>.CurrentDispatchFunctor(this.TableOnDoAction));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.SetPlayerAutoActionFlagsResponse>(3128, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.SetPlayerAutoActionFlagsResponse>.CurrentDispatchFunctor(this.TableOnSetAutoActionFlags));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.ShowMuckResponse>(3129, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.ShowMuckResponse>.CurrentDispatchFunctor(this.TableOnShowMuck));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.DecideRITTResponse>(3130, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.DecideRITTResponse>.CurrentDispatchFunctor(this.TableOnDecideRITT));
            // This reply type comes from the Account namespace, but it is still bound on the table
            // socket like the rest.
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.Account.GetJackpotAmountResponse>(3131, new SocketCallbackBinder<Norsatix.Services.Protocol.Account.GetJackpotAmountResponse>.CurrentDispatchFunctor(this.TableOnGetJackpotAmount));

            // The ids from here on are not in numeric order, and chat and ping ids are mixed in.
            // Scan the whole list for a duplicate before adding a new id.
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.AddMemberChipsResponse>(3411, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.AddMemberChipsResponse>.CurrentDispatchFunctor(this.TableOnAddMemberChip));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.RemoveMemberChipsResponse>(3412, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.RemoveMemberChipsResponse>.CurrentDispatchFunctor(this.TableOnRemoveMemberChip));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.LeaveSeatPrivateMemberResponse>(3436, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.LeaveSeatPrivateMemberResponse>.CurrentDispatchFunctor(this.TableOnLeaveSeatPrivateMember));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.BanTableUserResponse>(3421, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.BanTableUserResponse>.CurrentDispatchFunctor(this.TableOnBanTableUser));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.InviteTableMemberResponse>(3422, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.InviteTableMemberResponse>.CurrentDispatchFunctor(this.TableOnInviteTableMember));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.CancelInviteTableMemberResponse>(3423, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.CancelInviteTableMemberResponse>.CurrentDispatchFunctor(this.TableOnCancelInviteTableMember));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.DecideJoinTableMemberResponse>(3424, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.DecideJoinTableMemberResponse>.CurrentDispatchFunctor(this.TableOnDecideJoinTableMember));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.UnregisterTableMemberResponse>(3425, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.UnregisterTableMemberResponse>.CurrentDispatchFunctor(this.TableOnUnregisterTableMember));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.ChangePrivateTableSettingsResponse>(3426, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.ChangePrivateTableSettingsResponse>.CurrentDispatchFunctor(this.TableOnChangePrivateTableSettings));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.GetTableMembersResponse>(3427, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.GetTableMembersResponse>.CurrentDispatchFunctor(this.TableOnGetTableMembers));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.ReleaseBanTableUserResponse>(3433, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.ReleaseBanTableUserResponse>.CurrentDispatchFunctor(this.TableOnReleaseBanTableUser));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.ClearMemberChipsHistoryResponse>(3435, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.ClearMemberChipsHistoryResponse>.CurrentDispatchFunctor(this.TableOnClearMemberChipsHistory));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.PausePrivateTableResponse>(3431, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.PausePrivateTableResponse>.CurrentDispatchFunctor(this.PausePrivateTable));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.ResumePrivateTableResponse>(3432, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.ResumePrivateTableResponse>.CurrentDispatchFunctor(this.ResumePrivateTable));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.TableChatHistoryResponse>(3134, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.TableChatHistoryResponse>.CurrentDispatchFunctor(this.TableChatHistory));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.TableChatResponse>(3118, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.TableChatResponse>.CurrentDispatchFunctor(this.TableChat));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.GiveUpMatchResponse>(3428, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.GiveUpMatchResponse>.CurrentDispatchFunctor(this.TableOnGiveUpMatch));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.InviteDumpTableResponse>(3429, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.InviteDumpTableResponse>.CurrentDispatchFunctor(this.TableOnInviteDumpTable));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.CancelInviteDumpTableResponse>(3430, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.CancelInviteDumpTableResponse>.CurrentDispatchFunctor(this.TableOnCancelInviteDumpTable));
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.GameTable.GetDailyWinLossResponse>(3434, new SocketCallbackBinder<Norsatix.Services.Protocol.GameTable.GetDailyWinLossResponse>.CurrentDispatchFunctor(this.TableOnGetDailyWinLoss));
            // Ping replies are bound on the same socket so that they reach PingResponse.
            _tableConnector.Socket.BindProtocol<Norsatix.Services.Protocol.PingResponse>(3201, new SocketCallbackBinder<Norsatix.Services.Protocol.PingResponse>.CurrentDispatchFunctor(this.PingResponse));
        }

        /// <summary>
        /// Handles a successful login for this table by sending enter-table with the user id taken
        /// from the reply. TableOnEnterTable answers that request. A private table also asks for
        /// its member list, which TableOnGetTableMembers answers.
        /// </summary>
        private void TableOnLoginTable(Norsatix.Services.Protocol.GameTable.LoginTableResponse response)
        {
            // A failed login sends nothing further, so the table is never entered on this path.
            if (response.Result != ResultCode.Success)
            {
                return;
            }

            // A reply that carries a different TableId is dropped, so a login meant for another
            // table cannot trigger an enter on this one.
            if (this.TableId != response.TableId)
            {
                return;
            }

            // Cleared before the new enter request, so a failure of this request gets its own
            // single retry.
            _enterTableRetried = false;
            // IsTourneyStart is read here, before it is cleared below, so this enter request is
            // the one that can carry true.
            _tableProtocolSender.EnterTable(TableId, response.UserId, TableViewModel.IsTourneyStart);

            if (TableViewModel.IsPrivate)
            {
                // Uses the hero model's user id rather than response.UserId.
                _tableProtocolSender.GetTableMembers(TableId, ManageObjectFacade.HeroModel.UserId);
            }

            // Clearing makes the flag one-shot per login reply. Any enter request sent later sends
            // false until something sets the flag again.
            TableViewModel.IsTourneyStart = false;
                      
        }

        /// <summary>
        /// Handles the enter-table reply. On failure, or when no Table is sent, it asks once to
        /// enter again with the current IsTourneyStart (until the next login or successful enter)
        /// and returns, so none of the view model updates
        /// below run. After a login reply that flag has already been cleared, so the retry sends
        /// false.
        /// </summary>
        private void TableOnEnterTable(Norsatix.Services.Protocol.GameTable.EnterTableResponse response)
        {
            // A missing Table counts as a failure as well, because every step below dereferences
            // response.Table.
            if (response.Result != ResultCode.Success || response.Table == null)
            {
                if (!_enterTableRetried)
                {
                    _enterTableRetried = true;
                    // Sends LocalPlayerUserId, while the login handler sent the reply's UserId.
                    _tableProtocolSender.EnterTable(TableId, LocalPlayerUserId, TableViewModel.IsTourneyStart);
                }
                // Returning also leaves _tableJoinRequestItem.IsRecovery unchanged, so the pending
                // join request is still acted on when a later enter reply succeeds.
                return;
            }

            // Success clears the flag, so a later failed enter can retry again.
            _enterTableRetried = false;
            // The lobby snapshot and the ruby gauge are stored before any seat logic runs, and
            // they are updated for every join type.
            TableViewModel.TableForLobby = response.Table.GetTableForLobby();
            TableViewModel.RubyBackGauge.Value = response.RubyBackGauge;

            // Cash join: only a fresh join acts here, not a tourney observer or a recovery. A seat
            // index of -1 means no seat was chosen. In that case a seat is reserved with -1, but
            // only on a public table the local player has not already joined. A chosen seat is
            // reserved too, or with IsOpenBuyin opens the buy-in popup instead.
            if (_tableJoinRequestItem.JoinGameType == JoinGameType.Manual)
            {
                if (!_tableJoinRequestItem.IsTourneyObserver &&  !_tableJoinRequestItem.IsRecovery)
                {
                    if (_tableJoinRequestItem.SeatIndex == -1)
                    {
                        if (!TableViewModel.IsPrivate)
                        {
                            // If the local player has already joined, no second reservation is
                            // sent, so entering again after joining does not reserve another seat.
                            if (!this.IsLocalPlayerJoin)
                            {
                                _tableProtocolSender.ReserveSeat(response.Table.Id, LocalPlayerUserId,
                                    _tableJoinRequestItem.SeatIndex);
                            }   
                        }
                    }
                    else if (_tableJoinRequestItem.IsOpenBuyin)
                    {
                        // Opens the buy-in popup for the chosen seat directly, without first
                        // sending a seat reservation.
                        OpenBuyinPopup(_tableJoinRequestItem.SeatIndex);
                    }
                    else
                    {
                        // A seat picked in the lobby is reserved; the reply opens the buy-in.
                        _tableProtocolSender.ReserveSeat(response.Table.Id, LocalPlayerUserId, _tableJoinRequestItem.SeatIndex);
                    }
                }
            }
            else if (_tableJoinRequestItem.JoinGameType == JoinGameType.Tourney)
            {
                // On a tourney join, only a seat index of 0 or more reserves a seat, and -1 does
                // nothing. This branch does not check the observer or recovery flags.
                if (_tableJoinRequestItem.SeatIndex > -1)
                {
                    _tableProtocolSender.ReserveSeat(response.Table.Id, LocalPlayerUserId, _tableJoinRequestItem.SeatIndex);
                }
            }
            
            // Cleared after every successful enter, whatever the join type, so only the first
            // enter after a recovery skips the manual seat logic.
            _tableJoinRequestItem.IsRecovery = false;

            // Only a private table view model with the same id as the entered table is updated.
            // Otherwise its hands, expiry and pause state stay as they were, and no chat history
            // is requested.
            if (PrivateTableViewModel != null && PrivateTableViewModel.Id == response.Table.Id)
            {
                PrivateTableViewModel.RemainingPrivateHands.Value = response.Table.RemainingPrivateHands;
                PrivateTableViewModel.ExpireTime.Value = response.Table.DecayTime;
                PrivateTableViewModel.InitPauseFlag();

                //프라이빗 테이블 채팅 내역 리퀘스트
                _tableProtocolSender.GetTableChatHistory(LocalPlayerUserId, response.Table.Id, 0, 0);
            }
            // Runs for every table, public ones included, and copies the private hand count into
            // TableViewModel.RemainingHand.
            TableViewModel.RemainingHand.Value = response.Table.RemainingPrivateHands;

        }

        private void TableOnReserveSeatCancel(Norsatix.Services.Protocol.GameTable.ReserveSeatCancelResponse response)
        {

        }

        private void TableOnNormalTerminationTable(Norsatix.Services.Protocol.GameTable.NormalTerminationTableResponse response)
        {
            // The connection is closed first and then the disconnect handling runs with 0, so a
            // normal end goes through the same path as a disconnect.
            _tableConnector.Close();
            this.OnTableDisconnected(0);
        }

        private void TableOnSendBubbleMessage(Norsatix.Services.Protocol.GameTable.BubbleMessageResponse response)
        {
            // Only the too-many-bubbles error is shown, passing its key to PeriodMessage. Any
            // other result, success included, shows nothing.
            if (response.Result == ResultCode.ErrorTooManyBubbleMessage)
            {
                PeriodMessage.SetMessage("ErrorTooManyBubbleMessage");
            }
        }

        private void TableOnChangeSitOutState(Norsatix.Services.Protocol.GameTable.ChangeSitOutStateResponse response)
        {

        }

        private void TableOnCashOutRequest(Norsatix.Services.Protocol.GameTable.CashOutResponse response)
        {
        }

        private void TableOnSetMoveTable(Norsatix.Services.Protocol.GameTable.SetMoveTableResponse response)
        {

        }

        /// <summary>
        /// Handles a rejected action by handing the turn back to the local player so they can act
        /// again. A successful action instead clears LastActionId.
        /// </summary>
        private void TableOnDoAction(Norsatix.Services.Protocol.GameTable.DoActionResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                // True only when a current turn player exists and is local. For example, a null
                // turn player or a remote player gives false, and nothing else is restored.
                TableActionViewModel.LocalTurnToAct.Value = (TableActionViewModel.CurrentTurnPlayer.Value != null && TableActionViewModel.CurrentTurnPlayer.Value.IsLocalPlayer.Value);

                if (TableActionViewModel.CurrentTurnPlayer.Value != null && TableActionViewModel.CurrentTurnPlayer.Value.IsLocalPlayer.Value)
                {
                    //클라 타임은 다 닳아서 턴 종료 됬는데 서버 결과에선 false일 경우,
                    //로컬 플레이어는 타임 뱅크 사용중이란 걸 알려줘서, 이후 턴은 서버의 턴 타임을 초기화 시키지 않도록 한다.
                    TableActionViewModel.CurrentTurnPlayer.Value.IsRecoveryTimeBank = true;
                    // SetValueAndForceNotify notifies subscribers even when IsTurnToAct is already
                    // true, so whatever reacts to the turn starting runs again.
                    TableActionViewModel.CurrentTurnPlayer.Value.IsTurnToAct.SetValueAndForceNotify(true);
                    // Clears the last action so that the rejected action is not left showing for
                    // this player.
                    TableActionViewModel.CurrentTurnPlayer.Value.LastAction.Value = LastActionStatus.None;
                    // Raises ReturnReserveBetAmount on this player's bet pile after the rejected
                    // action.
                    TableActionViewModel.CurrentTurnPlayer.Value.BetPileViewModel.ReturnReserveBetAmount.Value = true;
                }
            }
            else
            {
                //정상 처리일 때 이 메소드 아이디 null처리
                TableActionViewModel.LastActionId = null;
            }
        }

        private void TableOnSetAutoActionFlags(Norsatix.Services.Protocol.GameTable.SetPlayerAutoActionFlagsResponse response)
        {

        }

        private void TableOnShowMuck(Norsatix.Services.Protocol.GameTable.ShowMuckResponse response)
        {

        }

        private void TableOnDecideRITT(Norsatix.Services.Protocol.GameTable.DecideRITTResponse response)
        {

        }

        private void TableOnGetJackpotAmount(Norsatix.Services.Protocol.Account.GetJackpotAmountResponse response)
        {

        }


        private void TableOnAddMemberChip(Norsatix.Services.Protocol.GameTable.AddMemberChipsResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                return;
            }
        }

        private void TableOnRemoveMemberChip(Norsatix.Services.Protocol.GameTable.RemoveMemberChipsResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                return;
            }
        }

        private void TableOnLeaveSeatPrivateMember(Norsatix.Services.Protocol.GameTable.LeaveSeatPrivateMemberResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                return;
            }
        }

        /// <summary>
        /// Banned users are added only after a success, and only when a private table view model
        /// exists to hold them.
        /// </summary>
        private void TableOnBanTableUser(Norsatix.Services.Protocol.GameTable.BanTableUserResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                return;
            }

            if (PrivateTableViewModel == null)
            {
                return;
            }

            PrivateTableViewModel.AddBannedUsers(response.BannedUsers);
        }

        /// <summary>
        /// InviteTableMember is published before the result check, so listeners hear about every reply,
        /// failures included. Only a success shows the alert.
        /// </summary>
        private void TableOnInviteTableMember(Norsatix.Services.Protocol.GameTable.InviteTableMemberResponse response)
        {
            MessageBroker.Default.Publish(WeltadorClientTableEnum.InviteTableMember);

            if (response.Result != ResultCode.Success)
            {
                return;
            }

            // The alert receives the number of InviteResult entries as its single format argument
            // and is shown as a modal dialog with an Ok button.
            SystemAlert.SetMessage("TitleInvite", "SentInviteFriend", new object[] { response.InviteResult.Count }, ButtonType.Ok)
                .SetDialog(DialogType.Modal);
        }

        private void TableOnCancelInviteTableMember(Norsatix.Services.Protocol.GameTable.CancelInviteTableMemberResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                return;
            }
        }

        private void TableOnDecideJoinTableMember(Norsatix.Services.Protocol.GameTable.DecideJoinTableMemberResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                return;
            }

            // Each successful reply lowers JoinedCount by exactly one. Nothing else in the reply
            // is read.
            this.PrivateTableViewModel.JoinedCount.Value--;
        }

        private void TableOnUnregisterTableMember(Norsatix.Services.Protocol.GameTable.UnregisterTableMemberResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                return;
            }

            // A successful unregister leaves the table through NormalTerminationTable, using the
            // Request termination type.
            NormalTerminationTable(NormalTerminationType.Request);
        }

        private void TableOnChangePrivateTableSettings(Norsatix.Services.Protocol.GameTable.ChangePrivateTableSettingsResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                return;
            }

            // Publishes the whole reply on the default MessageBroker, so subscribers to
            // ChangePrivateTableSettingsResponse receive it. Failed replies are never published.
            MessageBroker.Default.Publish(response);
        }

        private void TableOnGetTableMembers(Norsatix.Services.Protocol.GameTable.GetTableMembersResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                return;
            }

            // Members are cleared before the reply's list is applied, so anyone missing from the
            // reply is gone afterwards.
            PrivateTableViewModel.ClearMembers();

            foreach (var member in response.TableMembers)
            {
                PrivateTableViewModel.UpdatePrivateMember(member);
            }

            // Banned users are added on top of those already held, because only the member list
            // was cleared.
            PrivateTableViewModel.AddBannedUsers(response.BannedUsers);
        }

        private void TableOnReleaseBanTableUser(Norsatix.Services.Protocol.GameTable.ReleaseBanTableUserResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                return;
            }

            if (PrivateTableViewModel == null)
            {
                return;
            }

            // Removes the ban by the single user id the reply carries, and only after a success.
            PrivateTableViewModel.RemoveBannedUsers(response.ReleasedUserId);
        }

        private void TableOnClearMemberChipsHistory(Norsatix.Services.Protocol.GameTable.ClearMemberChipsHistoryResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                return;
            }
        }

        private void PausePrivateTable(Norsatix.Services.Protocol.GameTable.PausePrivateTableResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                return;
            }

            if (PrivateTableViewModel == null)
            {
                return;
            }

            // A successful pause sets IsPausedWait, and ResumePrivateTable clears it. Both do
            // nothing when no private table view model exists.
            PrivateTableViewModel.IsPausedWait.Value = true;
        }

        private void ResumePrivateTable(Norsatix.Services.Protocol.GameTable.ResumePrivateTableResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                return;
            }

            if (PrivateTableViewModel == null)
            {
                return;
            }

            // Mirrors PausePrivateTable: only a successful resume reply clears the flag.
            PrivateTableViewModel.IsPausedWait.Value = false;
        }

        private void TableOnGetDailyWinLoss(Norsatix.Services.Protocol.GameTable.GetDailyWinLossResponse response)
        {
            // The reply's Result is not checked, so both values are copied onto the hero model as
            // they arrive.
            ManageObjectFacade.HeroModel.MaxDailyLoss.Value = response.MaxDailyLoss;
            ManageObjectFacade.HeroModel.DailyWinLoss.Value = response.DailyWinLoss;
        }

        private void PingResponse(Norsatix.Services.Protocol.PingResponse response)
        {
        }

        /// <summary>
        /// Adds the received chat history in front of the chat already in TableChatList, then
        /// unlocks further history requests. A failure unlocks only.
        /// </summary>
        private void TableChatHistory(Norsatix.Services.Protocol.GameTable.TableChatHistoryResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                //메시지 없음. LoadMoreTableChatHistory, UpdateTableChatHistory 플래그 풀어주기.
                TableEtcMediator.TableChat.CanUpdateChatHistory = true;
                return;
            }


            // The loop walks backwards and inserts each entry at index 0, so the reply's order is
            // kept at the front. For example, a reply [A,B,C] and a list [X] give [C,X], then
            // [B,C,X], then [A,B,C,X].
            int size = response.ChatHistory.Count;
            for (var i = size - 1; i >= 0; i--)
            {
                Norsatix.Services.Protocol.GameTable.PrivateTableChatInfo eachChatHistory = response.ChatHistory[i];
                // Null entries are skipped, and the entries around them keep their relative order.
                if (eachChatHistory == null)
                    continue;

                // Every history entry becomes a text bubble, marked local when its sender id
                // equals the hero's user id.
                var chat = new BubbleMessageModel
                {
                    UserId = eachChatHistory.SenderUserId,
                    IsLocal = ManageObjectFacade.HeroModel.UserId.Equals(eachChatHistory.SenderUserId),
                    SendBubbleType = SendBubbleType.Text,
                    NickName = eachChatHistory.SenderNickName,
                    Message = eachChatHistory.Message,
                    ChatSeq = eachChatHistory.ChatSeq
                };

                TableViewModel.TableChatList.Insert(0, chat);
            }
            
            // Makes Unity rebuild canvas layout immediately, so the inserted rows are laid out
            // before the flag below allows another history load.
            UnityEngine.Canvas.ForceUpdateCanvases();

            //메시지 받아오기 완료. LoadMoreTableChatHistory, UpdateTableChatHistory 플래그 풀어주기.
            TableEtcMediator.TableChat.CanUpdateChatHistory = true;
        }

        /// <summary>
        /// Only failed chat replies get a reaction, and success shows nothing. The length error and
        /// the too-many-chat error each pass their own key to PeriodMessage.
        /// ErrorNoTableUserContext and any code not listed here show nothing.
        /// </summary>
        private void TableChat(Norsatix.Services.Protocol.GameTable.TableChatResponse response)
        {
            if (response.Result != ResultCode.Success)
            {
                switch (response.Result)
                {
                    case ResultCode.ErrorNoTableUserContext:
                        {

                        }
                        break;
                    case ResultCode.ErrorChatMessageLength:
                        {
                            PeriodMessage.SetMessage("ErrorChatMessageLength");
                        }
                        break;
                    case ResultCode.ErrorTooManyChat:
                        {
                            PeriodMessage.SetMessage("ErrorTooManyChat");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Subscribes each mediator, then the chip manager, skipping any that is null, so a table
        /// without one of them still subscribes the rest.
        /// </summary>
        public void OnSubscribe()
        {
            if (null != TableMediator)
            {
                TableMediator.OnSubscribe();
            }
            if (null != TableActionMediator)
            {
                TableActionMediator.OnSubscribe();
            }
            if (null != TableEtcMediator)
            {
                TableEtcMediator.OnSubscribe();
            }
            if (null != TableTourneyMediator)
            {
                TableTourneyMediator.OnSubscribe();
            }
            if (null != TableNoticeMediator)
            {
                TableNoticeMediator.OnSubscribe();
            }
            if (null != TableMenuMediator)
            {
                TableMenuMediator.OnSubscribe();
            }
            
            if (_clientGameTableChipManager != null)
            {
                _clientGameTableChipManager.OnSubscribe();
            }
           
        }

        /// <summary>
        /// Unsubscribes the same parts in the same order as OnSubscribe and skips nulls the same
        /// way.
        /// </summary>
        public void OnUnSubscribe()
        {
            if (null != TableMediator)
            {
                TableMediator.OnUnSubscribe();
            }
            if (null != TableActionMediator)
            {
                TableActionMediator.OnUnSubscribe();
            }
            if (null != TableEtcMediator)
            {
                TableEtcMediator.OnUnSubscribe();
            }
            if (null != TableTourneyMediator)
            {
                TableTourneyMediator.OnUnSubscribe();
            }
            if (null != TableNoticeMediator)
            {
                TableNoticeMediator.OnUnSubscribe();
            }
            if (null != TableMenuMediator)
            {
                TableMenuMediator.OnUnSubscribe();
            }
            if (_clientGameTableChipManager != null)
            {
                _clientGameTableChipManager.OnUnSubscribe();
            }
        }

        /// <summary>
        /// activeSelf reads only this GameObject's own active flag, not its parents'. So the call
        /// is skipped only when this object itself is switched off.
        /// </summary>
        private void SubscribeEvent()
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            OnSubscribe();
        }

        /// <summary>
        /// Uses the same activeSelf guard as SubscribeEvent before unsubscribing.
        /// </summary>
        private void UnSubscribeEvent()
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            OnUnSubscribe();
        }
    }
}
