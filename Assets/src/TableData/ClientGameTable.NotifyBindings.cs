/*
 * Connects the table server's numbered notification messages to handler methods on this partial
 * MonoBehaviour, and handles the initial player roster. BindTableNotifyProtocols registers every
 * binding on _tableConnector.Socket, so the connector and its socket must exist before it is
 * called. Each binding pairs a numeric message id with a parameter class and a handler that
 * receives the payload as that class, and each one is flagged as a notification.
 * NotifyTableInitialPlayers records every reported player in TableViewModel.JoiningPlayers and
 * fills sit-out details for players that already have a model. On dump tables it then reserves a
 * seat automatically.
 */
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.Network;
using Assets.Scripts.Network.Tcp.Socket;
using Assets.TableData;
using Norsatix.Services.Protocol.Account;
using Norsatix.Services.Protocol.GameTable;
using UnityEngine;

namespace Assets.TableData
{
    public partial class ClientGameTable : MonoBehaviour
    {
        /// <summary>
        /// Registers one handler per message id in a single pass. The ids are not contiguous: 4029,
        /// 4030 and 4048 are never bound, while 4066, 4101 and 4901 fall outside the 4001–4065 run.
        /// Adding a message means choosing its id, its parameter class and a handler whose single
        /// parameter has exactly that class.
        /// </summary>
        private void BindTableNotifyProtocols()
        {
            // The first eleven bindings use the compact generic overload, which takes the id, the
            // handler and a true flag. From 4011 on, the same information goes into a
            // SocketCallbackBinder object with DispatchFunctor and IsNotify set explicitly.
            _tableConnector.Socket.BindProtocol<NotifyTableDisconnectParameter>(4001, NotifyDisconnect, true);
            // Enter-table (4066) is registered out of numeric order, next to disconnect.
            // Registration order here does not follow the id sequence.
            _tableConnector.Socket.BindProtocol<NotifyTableEnterTableParameter>(4066, NotifyEnterTable, true);
            _tableConnector.Socket.BindProtocol<NotifyTableInitialPlayersParameter>(4002, NotifyTableInitialPlayers, true);
            _tableConnector.Socket.BindProtocol<NotifyTableLeaveTableParameter>(4003, NotifyLeaveTable, true);
            _tableConnector.Socket.BindProtocol<NotifyTableTakeSeatParameter>(4004, NotifyTakeSeat, true);
            _tableConnector.Socket.BindProtocol<NotifyTableLeaveSeatParameter>(4005, NotifyLeaveSeat, true);
            _tableConnector.Socket.BindProtocol<NotifyTableReserveSeatParameter>(4006, NotifyReserveSeat, true);
            _tableConnector.Socket.BindProtocol<NotifyTableReserveSeatCanceledParameter>(4007, NotifyReserveSeatCanceled, true);
            _tableConnector.Socket.BindProtocol<NotifyTableSitInParameter>(4008, NotifySitIn2, true);
            _tableConnector.Socket.BindProtocol<NotifyTableSitOutParameter>(4009, NotifySitOut2, true);
            // The explicit type argument fixes the payload class. C# then requires
            // NotifyDealerNewState to accept exactly NotifyTableDealerNewStateParameter, so a
            // mismatch fails at compile time, not at runtime.
            _tableConnector.Socket.BindProtocol<NotifyTableDealerNewStateParameter>(4010, NotifyDealerNewState, true);
            // In the binder form, the type argument of SocketCallbackBinder plays the same role.
            // The method group assigned to DispatchFunctor must take that parameter class.
            _tableConnector.Socket.BindProtocol(4011, new SocketCallbackBinder<NotifyTableGameHoldemNewStateParameter>
            {
                DispatchFunctor = NotifyGameHoldemNewState,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4012, new SocketCallbackBinder<NotifyTableHoleCardsParameter>
            {
                DispatchFunctor = NotifyHoleCards,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4013, new SocketCallbackBinder<NotifyTableShowMuckParameter>
            {
                DispatchFunctor = NotifyShowMuck,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4014, new SocketCallbackBinder<NotifyTableAskActionParameter>
            {
                DispatchFunctor = NotifyAskAction,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4015, new SocketCallbackBinder<NotifyTableActionParameter>
            {
                DispatchFunctor = NotifyAction,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4016, new SocketCallbackBinder<NotifyTableCommunityCardsParameter>
            {
                DispatchFunctor = NotifyCommunityCards,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4017, new SocketCallbackBinder<NotifyTableRabbitCardParameter>
            {
                DispatchFunctor = NotifyRabbitCard,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4018, new SocketCallbackBinder<NotifyTableBlindsPostedParameter>
            {
                DispatchFunctor = NotifyBlindsPosted,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4019, new SocketCallbackBinder<NotifyTableWaitForBlindPlayersParameter>
            {
                DispatchFunctor = NotifyWaitForBlindPlayers,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4020, new SocketCallbackBinder<NotifyTableUncalledBetParameter>
            {
                DispatchFunctor = NotifyUncalledBet,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4021, new SocketCallbackBinder<NotifyTableWinnersParameter>
            {
                DispatchFunctor = NotifyWinners,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4022, new SocketCallbackBinder<NotifyTableShowSelectedCardsParameter>
            {
                DispatchFunctor = NotifyShowSelectedCards,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4023, new SocketCallbackBinder<NotifyTableTimeBankParameter>
            {
                DispatchFunctor = NotifyTimeBank,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4024, new SocketCallbackBinder<NotifyTableCatchUpEventParameter>
            {
                DispatchFunctor = NotifyCatchUpEvent,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4025, new SocketCallbackBinder<NotifyTableStartCardRunParameter>
            {
                DispatchFunctor = NotifyStartCardRun,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4026, new SocketCallbackBinder<NotifyTableWaitingListCountChangedParameter>
            {
                DispatchFunctor = NotifyWaitingListCountChanged,
                IsNotify = true
            });
            // The buy-in timeout payload is read as the general NotifyTableParameter type.
            // NotifyBuyInTimeOut therefore sees only the members of that class, not a
            // timeout-specific parameter type.
            _tableConnector.Socket.BindProtocol(4027, new SocketCallbackBinder<NotifyTableParameter>
            {
                DispatchFunctor = NotifyBuyInTimeOut,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4028, new SocketCallbackBinder<NotifyTableChangeBuyInParameter>
            {
                DispatchFunctor = NotifyChangeBuyIn,
                IsNotify = true
            });
            // Ids 4029 and 4030 are skipped here. The rank notification continues at 4031.
            _tableConnector.Socket.BindProtocol(4031, new SocketCallbackBinder<NotifyRelevantRankParameter>
            {
                DispatchFunctor = NotifyRelevantRank,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4032, new SocketCallbackBinder<NotifyTableChatParameter>
            {
                DispatchFunctor = NotifyTableChat,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4033, new SocketCallbackBinder<NotifyBubbleMessageParameter>
            {
                DispatchFunctor = NotifyBubbleMessage,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4034, new SocketCallbackBinder<NotifyWaitingCancelParameter>
            {
                DispatchFunctor = NotifyWaitingCancel,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4035, new SocketCallbackBinder<NotifyTableStakeChangedParameter>
            {
                DispatchFunctor = NotifyTableStakeChanged,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4036, new SocketCallbackBinder<NotifyTourneyRebuyConfirmParameter>
            {
                DispatchFunctor = NotifyTourneyRebuyConfirm,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4037, new SocketCallbackBinder<NotifyTablePausedParameter>
            {
                DispatchFunctor = NotifyTablePaused,
                IsNotify = true
            });
            // This message uses a class named with a Request suffix as its payload type, as do
            // 4043 and 4050. The handler must accept that type as it stands.
            _tableConnector.Socket.BindProtocol(4038, new SocketCallbackBinder<NotifyTableClientsRequest>
            {
                DispatchFunctor = NotifyTableClients,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4039, new SocketCallbackBinder<NotifyTourneySitOutParameter>
            {
                DispatchFunctor = NotifyTourneySitOut,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4040, new SocketCallbackBinder<NotifyChangeSitOutStateParameter>
            {
                DispatchFunctor = NotifyChangeSitOutState,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4041, new SocketCallbackBinder<NotifyAskingForRITTParameter>
            {
                DispatchFunctor = NotifyAskingForRITT,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4042, new SocketCallbackBinder<NotifyRITTDecidedParameter>
            {
                DispatchFunctor = NotifyRITTDecided,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4043, new SocketCallbackBinder<NotifyForceTourneyCompleteRequest>
            {
                DispatchFunctor = NotifyForceTourneyComplete,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4044, new SocketCallbackBinder<NotifyTourneyInTheMoneyParameter>
            {
                DispatchFunctor = NotifyTourneyInTheMoney,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4045, new SocketCallbackBinder<NotifyCashOutResult>
            {
                DispatchFunctor = NotifyCashOutResult,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4046, new SocketCallbackBinder<NotifySitoutBankGrowUp>
            {
                DispatchFunctor = NotifySitoutBankGrowUp,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4047, new SocketCallbackBinder<NotifyAskingForBlindPostParameter>
            {
                DispatchFunctor = NotifyAskingForBlindPost,
                IsNotify = true
            });
            // Id 4048 is skipped. Hand-history creation continues at 4049.
            _tableConnector.Socket.BindProtocol(4049, new SocketCallbackBinder<NotifyCreateHandHistoryParameter>
            {
                DispatchFunctor = NotifyCreateHandHistory,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4050, new SocketCallbackBinder<RequestNotifyRecentHandHistoriesRequest>
            {
                DispatchFunctor = NotifyRecentHandHistories,
                IsNotify = true
            });
            // The table alert sits at 4901, outside the main notification range, but it is bound
            // the same way as the others.
            _tableConnector.Socket.BindProtocol(4901, new SocketCallbackBinder<NotifyTableAlertParameter>
            {
                DispatchFunctor = NotifyTableAlert,
                IsNotify = true
            });
            // Handlers for 4060–4065 carry the TableCallback prefix. They are wired no differently
            // from the rest.
            _tableConnector.Socket.BindProtocol(4060, new SocketCallbackBinder<NotifyChangeMemberChips>
            {
                DispatchFunctor = TableCallbackNotifyChangeMemberChips,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4061, new SocketCallbackBinder<NotifyUpdateTableMemberParameter>
            {
                DispatchFunctor = TableCallbackNotifyUpdateTableMember,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4062, new SocketCallbackBinder<NotifyPrivateHandRechargedParameter>
            {
                DispatchFunctor = TableCallbackNotifyPrivateHandRecharged,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4063, new SocketCallbackBinder<NotifyAskingForGiveUpParameter>
            {
                DispatchFunctor = TableCallbackNotifyAskingForGiveUp,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4064, new SocketCallbackBinder<NotifyDumpGaveUp>
            {
                DispatchFunctor = TableCallbackNotifyDumpGaveUp,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4065, new SocketCallbackBinder<NotifyDecideDumpTableInvitationParameter>
            {
                DispatchFunctor = TableCallbackNotifyDecideDumpTableInvitation,
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4058, new SocketCallbackBinder<NotifyAskingForAIIParameter>
            {
                DispatchFunctor = delegate
                {
                },
                IsNotify = true
            });
            _tableConnector.Socket.BindProtocol(4059, new SocketCallbackBinder<NotifyAIIDecidedParameter>
            {
                DispatchFunctor = delegate
                {
                },
                IsNotify = true
            });
            // Voice chat is bound last, at 4101, again outside the 4001–4066 run.
            _tableConnector.Socket.BindProtocol(4101, new SocketCallbackBinder<NotifyVoiceChat>
            {
                DispatchFunctor = NotifyVoiceChat,
                IsNotify = true
            });
        }

        private void NotifyDisconnect(NotifyTableDisconnectParameter param)
        {
        }
        /// <summary>
        /// Handles message 4002. Every entry in param.Players is added to the joining list unless
        /// its UserId is already there, and sit-out data is pulled in for those with a player
        /// model. If param.Players is empty, nothing is added, but the dump-table step below still
        /// runs.
        /// </summary>
        private void NotifyTableInitialPlayers(NotifyTableInitialPlayersParameter param)
        {
            foreach (var player in param.Players)
            {
                // The check keeps the first entry recorded for a user. A player already in
                // JoiningPlayers is not replaced, so a repeated or overlapping roster leaves the
                // stored nickname and avatar as they were. For example, if user 7 is present with
                // an old nickname, a new roster listing user 7 changes nothing in the joining
                // list.
                if (!TableViewModel.JoiningPlayers.ContainsKey(player.UserId))
                {
                    // Only UserId, NickName and AvatarId are copied into the TableJoinPlayer. Any
                    // other roster fields reach the client only through FetchSitoutInformation
                    // below.
                    TableViewModel.JoiningPlayers.Add(player.UserId, new TableJoinPlayer
                    {
                        UserId = player.UserId,
                        NickName = player.NickName,
                        AvatarId = player.AvatarId
                    });
                }
                // Runs for every roster player, including ones that were already in
                // JoiningPlayers. Those players still get their sit-out details refreshed if a
                // model exists.
                var model = GetPlayer(player.UserId);
                // A player with no model from GetPlayer stays registered as joining but is skipped
                // for sit-out data. The loop moves on to the next roster entry instead of
                // stopping.
                if (model == null)
                {
                    continue;
                }
                // Receives both the raw roster entry and the client-side model, so sit-out state
                // flows from the message into the model.
                FetchSitoutInformation(player, model);
            }
            // On tables that are not dump tables, processing ends once the roster loop is done.
            if (!TableViewModel.IsDumpTable)
            {
                return;
            }
            // Called once per message, after every player has been handled, not once per player.
            // Any reservation logic therefore runs after JoiningPlayers holds the whole roster.
            AutoReserveSeat();
        }
    }
}
