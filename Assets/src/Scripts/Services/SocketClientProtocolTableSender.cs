/*
 * Turns table actions requested elsewhere in the client into typed request objects and writes them
 * to the table connection. Each public method creates a new request, copies its arguments onto it,
 * sometimes adds fixed values, and passes it to the private Send together with a
 * WeltadorClientTableEnum code. Send records the packet in the send log first and only then writes
 * it to the ClientSocket held in Socket, if one is assigned. The class keeps no state of its own
 * besides Socket; Ping also reads the hero id from ManageObjectFacade, and VoiceChatData also
 * hands its data to the local table found through the same facade. Socket has to be assigned by
 * the owning code before any request can leave the client.
 */
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using System;
using System.Collections.Generic;
using Weltador.Client.Protocol.Enum;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using Assets.Scripts.ManageObject;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.Account;
using Assets.TableData;
using Assets.Scripts.Util;
using Assets.Scripts.Network.Tcp.Socket;

namespace Assets.Scripts.Services
{
    /// <summary>
    /// Builds one table request per public method and hands it to Send. Nothing here waits for or
    /// reads a reply. Parameter order differs between methods (GetDailyWinLoss and
    /// ReleaseBanTableUser take userId first; AddMemberChips takes amount first), so check it at
    /// each call site.
    /// </summary>
    public class SocketClientProtocolTableSender
    {
        /// <summary>
        /// Settable from anywhere in the assembly and read again on every Send, so each request
        /// goes to whichever socket is assigned at the moment of the call. Reassigning it
        /// mid-session redirects later requests without touching earlier ones.
        /// </summary>
        internal ClientSocket Socket { get; set; }
        
        /// <summary>
        /// False when no socket has been assigned yet, rather than throwing.
        /// </summary>
        internal bool IsConnected
        {
            // Send never consults this property. A request made while an assigned socket reports
            // not connected is still logged and still handed to Socket.Send.
            get { return Socket != null ? Socket.IsConnected() : false; }
        }
        
        /// <summary>
        /// Only Ping reads this hero id; every other request sends the userId its caller passes in.
        /// </summary>
        private Guid UserId
        {
            // Read again on every access rather than cached, so a Ping always carries the id of
            // whichever hero the model holds at that moment.
            get { return ManageObjectFacade.HeroModel.UserId; }            
        }

        /// <summary>
        /// The packet is logged before the null check, so with no socket the request still appears
        /// in the send log but nothing goes out, and no error is raised.
        /// </summary>
        private void Send<T>(WeltadorClientTableEnum protocol, T requestObject) where T : class
        {
            // The enum member is cast to its int value for both the log and the socket, so that
            // number, not the member name, identifies the packet in both places. Renumbering an
            // enum member changes what is sent.
            SaveFiles.AppendLog(PacketLogType.Send, (int)protocol, requestObject);

            if (Socket != null)
                Socket.Send((int)protocol, requestObject);
        }

        #region LoginTable

        /// <summary>
        /// The only request here that carries a token instead of table and user ids; the string is
        /// copied as given, including null or empty.
        /// </summary>
        public void LoginTable(string tokenId)
        {
            var request = new LoginTableRequest();

            request.TokenId = tokenId;

            Send(WeltadorClientTableEnum.LoginTable, request);
        }

        #endregion        

        #region EnterTable

        /// <summary>
        /// The isTourneyStart argument goes out as IsJoinBeforeTourneyStart.
        /// </summary>
        public void EnterTable(Guid tableId, Guid userId, bool isTourneyStart)
        {
            // Debug here resolves to Assets.Scripts.Util.Debug through the using alias, not
            // UnityEngine.Debug. EnterTable is the only method that writes a debug line in
            // addition to the packet log entry.
            Debug.Log("EnterTable : " + tableId + ", userId : " + userId + ", isTourneyStart : " + isTourneyStart);

            var request = new EnterTableRequest();

            request.TableId = tableId;
            request.UserId = userId;
            request.IsJoinBeforeTourneyStart = isTourneyStart;

            Send(WeltadorClientTableEnum.EnterTable, request);
        }

        #endregion

        #region LeaveTable

        public void LeaveTable(Guid tableId, Guid userId)
        {
            var request = new LeaveTableRequest();

            request.TableId = tableId;
            request.UserId = userId;
            // Every leave sent from here is marked silent; there is no parameter to change it.
            request.IsSilently = true;

            Send(WeltadorClientTableEnum.LeaveTable, request);
        }

        #endregion

        #region ReserveSeat

        /// <summary>
        /// seatIndex is sent exactly as given. No range check is done on this side, so a negative
        /// or out-of-range index still goes out.
        /// </summary>
        public void ReserveSeat(Guid tableId, Guid userId, int seatIndex)
        {
            var request = new ReserveSeatRequest();

            request.TableId = tableId;
            request.UserId = userId;
            request.SeatIndex = seatIndex;

            Send(WeltadorClientTableEnum.ReserveSeat, request);
        }

        /// <summary>
        /// Unlike ReserveSeat, the cancel carries no seat index, only the table and user ids.
        /// </summary>
        public void ReserveSeatCancel(Guid tableId, Guid userId)
        {
            var request = new ReserveSeatCancelRequest();

            request.TableId = tableId;
            request.UserId = userId;

            Send(WeltadorClientTableEnum.ReserveSeatCancel, request);
        }

        #endregion

        #region TakeSeat

        /// <summary>
        /// autoRebuyAmount is optional. When it is null the rebuy amount falls back to the buy-in,
        /// e.g. buyInAmount 2000 and no rebuy amount sends 2000 for both.
        /// </summary>
        public void TakeSeat(Guid tableId, Guid userId, int seatIndex, long buyInAmount, AutoActionFlag autoActionFlag,
            long? autoRebuyAmount = null)
        {
            var request = new TakeSeatRequest();

            request.TableId = tableId;
            request.UserId = userId;
            request.SeatIndex = seatIndex;
            request.BuyInAmount = buyInAmount;
            // The flags come from the caller here, unlike SitIn2, which always sends one fixed
            // value.
            request.AutoActionFlags = autoActionFlag;
            // Only a null triggers the fallback. An explicit 0 is sent as 0, so TakeSeat(...,
            // 2000, flags, 0) sends buy-in 2000 with rebuy 0.
            request.AutoRebuyAmount = autoRebuyAmount.HasValue ? autoRebuyAmount.Value : buyInAmount;

            Send(WeltadorClientTableEnum.TakeSeat, request);
        }

        #endregion

        #region LeaveSeat

        public void LeaveSeat(Guid tableId, Guid userId)
        {
            var request = new LeaveSeatRequest();
            // Marks this leave as coming from the client.
            request.FromClient = true;
            request.UserId = userId;
            request.TableId = tableId;

            Send(WeltadorClientTableEnum.LeaveSeat, request);
        }

        #endregion

        #region SitIn2

        /// <summary>
        /// The auto-action flags are fixed here; callers control only the upper auto-buy limit. The
        /// lower limit is always 0.
        /// </summary>
        public void SitIn2(Guid tableId, Guid userId, int buyinPercent)
        {
            var request = new SitInRequest2();
            request.UserId = userId;
            request.TableId = tableId;
            // A fixed flag value, sent whatever flags the player currently has set.
            request.AutoActionFlags = (AutoActionFlag)17;
            request.AutoBuyLowerLimit = 0;
            // buyinPercent is copied without clamping. For example, 100 sends an upper limit of
            // 100 with a lower limit of 0, and a negative value is passed on unchanged.
            request.AutoBuyUpperLimit = buyinPercent;

            Send(WeltadorClientTableEnum.SitIn2, request);
        }

        #endregion

        #region SitOut2

        /// <summary>
        /// The counterpart of SitIn2, but it sets no flags or limits, only the user and table ids.
        /// </summary>
        public void SitOut2(Guid tableId, Guid userId)
        {
            var request = new SitOutRequest2();
            request.UserId = userId;
            request.TableId = tableId;

            Send(WeltadorClientTableEnum.SitOut2, request);
        }

        #endregion

        #region WaitingQueuePlace

        /// <summary>
        /// No field is set on this request. The protocol code alone tells it apart, with no table
        /// or user id attached from this side.
        /// </summary>
        public void WaitingQueuePlace()
        {
            var request = new WaitingQueuePlaceRequest();

            Send(WeltadorClientTableEnum.WaitingQueuePlace, request);
        }

        #endregion

        #region WaitingQueueCancel

        /// <summary>
        /// Like WaitingQueuePlace, this sends a default-constructed request with nothing filled in.
        /// </summary>
        public void WaitingQueueCancel()
        {
            var request = new WaitingQueueCancelRequest();

            Send(WeltadorClientTableEnum.WaitingQueueCancel, request);
        }

        #endregion

        #region ReserveTimeBank

        /// <summary>
        /// Sent with no table, user or amount, so the request names no table from this side.
        /// </summary>
        public void ReserveTimeBank()
        {
            var request = new ReserveTimeBankRequest();

            Send(WeltadorClientTableEnum.ReserveTimeBank, request);
        }

        #endregion

        #region BuyInChangeRequest

        /// <summary>
        /// Sent as a BuyInRequest carrying the new amount for this table and user.
        /// </summary>
        public void BuyInChangeRequest(Guid tableId, Guid userId, long amount)
        {
            var request = new BuyInRequest ();
            request.TableId = tableId;
            request.UserId = userId;
            // The amount is a long and is passed through without checking it against the current
            // stack or any table limit.
            request.Amount = amount;

            Send(WeltadorClientTableEnum.BuyInChangeRequest, request);
        }

        #endregion

        #region AutoReBuyIn

        /// <summary>
        /// Another empty request. Nothing from the caller is attached.
        /// </summary>
        public void AutoReBuyIn()
        {
            var request = new AutoReBuyInRequest();

            Send(WeltadorClientTableEnum.AutoReBuyIn, request);
        }

        #endregion

        #region NormalTerminationTable

        /// <summary>
        /// The termination type is copied as given; the method makes no choice between termination
        /// kinds itself.
        /// </summary>
        public void NormalTerminationTable(Guid tableId, Guid userId,TableTerminationType tableTerminationType)
        {
            var request = new NormalTerminationTableRequest ();
            request.TableId = tableId;
            request.UserId = userId;
            request.TerminationType = tableTerminationType;

            Send(WeltadorClientTableEnum.NormalTerminationTable, request);
        }

        #endregion

        #region SendBubbleMessage

        /// <summary>
        /// gameId, category and index are copied as given, with no check against any list of bubble
        /// messages.
        /// </summary>
        public void SendBubbleMessage(uint gameId, Guid tableId, Guid userId, BubbleMessageType messageType, int category, int index)
        {
            var request = new BubbleMessageRequest();

            request.GameId = gameId;            
            request.TableId = tableId;
            request.UserId = userId;
            request.MessageType = messageType;
            request.Category = category;            
            request.Index = index;

            Send(WeltadorClientTableEnum.SendBubbleMessage, request);
        }

        #endregion

        #region Tourney

        /// <summary>
        /// Always requests exactly one rebuy without jackpot. Pass isCancel true to send the same
        /// request as a cancellation.
        /// </summary>
        public void TourneyRebuy(Guid tableId, Guid tourneyId, Guid userId, bool isCancel = false)
        {
            // Both the table id and the tourney id are sent, so callers need both even when only
            // the tourney matters to them.
            var request = new TourneyRebuyRequest();
            request.Cancel = isCancel;
            request.RebuyCount = 1;
            request.RebuyType = TourneyBuyInType.Cash;
            request.TableId = tableId;
            request.TourneyId = tourneyId;
            request.UserId = userId;

            Send(WeltadorClientTableEnum.TourneyRebuy, request);
        }

        /// <summary>
        /// The add-on type is always without jackpot.
        /// </summary>
        public void TourneyAddOn(Guid tableId, Guid tourneyId, Guid userId)
        {
            // Unlike TourneyRebuy, there is no count and no cancel flag to set.
            var request = new TourneyAddOnRequest();
            request.AddOnType = TourneyBuyInType.Cash;
            request.TableId = tableId;
            request.TourneyId = tourneyId;
            request.UserId = userId;

            Send(WeltadorClientTableEnum.TourneyAddOn, request);
        }

        #endregion

        #region ChangeSitOutState

        /// <summary>
        /// Toggles nothing locally. It only sends an empty request, and any state change has to
        /// come back from elsewhere.
        /// </summary>
        public void ChangeSitOutState()
        {
            var request = new ChangeSitOutStateRequest();

            Send(WeltadorClientTableEnum.ChangeSitOutState, request);
        }

        #endregion

        #region CashOutRequest

        /// <summary>
        /// Sends an empty request with no amount, table or user.
        /// </summary>
        public void CashOutRequest()
        {
            var request = new CashOutRequest();

            Send(WeltadorClientTableEnum.CashOutRequest, request);
        }

        #endregion

        #region SetMoveTable

        /// <summary>
        /// Sends an empty request; the method takes no arguments that could say which table to move
        /// to.
        /// </summary>
        public void SetMoveTable()
        {
            var reqeust = new SetMoveTableRequest();

            Send(WeltadorClientTableEnum.SetMoveTable, reqeust);
        }

        #endregion 

        #region DoAction

        /// <summary>
        /// All six values are copied unchanged. Any amount, including 0, is sent with any
        /// actionType, and actionId is not compared with earlier calls.
        /// </summary>
        public void DoAction(uint actionId, ActionType actionType, uint gameId, Guid tableId, Guid userId, long amount)
        {
            var request = new DoActionRequest();

            request.ActionId = actionId;
            request.ActionType = actionType;
            request.GameId = gameId;
            request.TableId = tableId;
            request.UserId = userId;
            request.Amount = amount;

            Send(WeltadorClientTableEnum.DoAction, request);
        }
        #endregion

        #region SetAutoActionFlags

        /// <summary>
        /// Returns without sending or logging when either id is empty, so a flag change made before
        /// table and user ids are known is dropped.
        /// </summary>
        public void SetAutoActionFlags(Guid tableId, Guid userId, AutoActionFlag flag, bool isAdd)
        {
            // The check compares by value, so a Guid field that was never assigned (default(Guid))
            // counts as empty and the change is dropped.
            if (tableId.Equals(Guid.Empty) || userId.Equals(Guid.Empty))
            {
                return;
            }

            var request = new SetPlayerAutoActionFlagsRequest();

            request.UserId = userId;
            request.TableId = tableId;
            // The request describes one flag change, not the full flag set. The flag and the isAdd
            // bool are sent as given, and the resulting set is not tracked here.
            request.ChangingFlag = flag;
            request.IsAdd = isAdd;

            Send(WeltadorClientTableEnum.SetAutoActionFlags, request);
        }

        #endregion

        #region ShowMuck

        /// <summary>
        /// Shows every hole card. The indices sent are 0 to holeCardCount - 1, e.g. 2 sends [0, 1];
        /// a count of 0 or less sends an empty list.
        /// </summary>
        public void ShowMuck(uint gameId, Guid tableId, Guid userId, int holeCardCount)
        {
            // A new list is made on every call, so no two requests share one.
            List<int> showCard = new List<int>();

            for (int i = 0; i < holeCardCount; i++)
            {
                showCard.Add(i);
            }

            var request = new ShowMuckRequest();
            request.GameId = gameId;
            request.TableId = tableId;
            request.UserId = userId;
            request.ShowCardsIndex = showCard;
           
            Send(WeltadorClientTableEnum.ShowMuck, request);
        }
        #endregion

                #region DecideRITT

        /// <summary>
        /// isAgreed is copied as given. The same method sends both the agreement and the refusal.
        /// </summary>
        public void DecideRITT(uint gameId, bool isAgreed, Guid tableId, Guid userId)
        {
            var request = new DecideRITTRequest();
            request.GameId = gameId;
            request.IsAgreed = isAgreed;
            request.TableId = tableId;
            request.UserId = userId;

            Send(WeltadorClientTableEnum.DecideRITT, request);
        } 
        #endregion

        #region GetJackpotAmount
        /// <summary>
        /// An empty request. Any jackpot value has to arrive through some other path.
        /// </summary>
        public void GetJackpotAmount()
        {
            var request = new GetJackpotAmountRequest();

            Send(WeltadorClientTableEnum.GetJackpotAmount, request);
        }

        #endregion

        #region VoiceChatData
        /// <summary>
        /// Sends the voice packets, then also feeds the same data to the local table's collector.
        /// If no table with this id is open locally, only the send happens.
        /// </summary>
        public void VoiceChatData(Guid tableId, Guid userId, VoicePacketState voicePacketState, List<VoiceChatPacket> compressedVoiceDataList)
        {
            var request = new VoiceChatRequest();
            request.TableId = tableId;
            request.UserId = userId;
            request.VoicePacketState = voicePacketState;
            request.CompressedVoiceDataList = compressedVoiceDataList;

            Send(WeltadorClientTableEnum.VoiceChat, request);

            // Runs after Send, so a missing table never stops the packet from going out.
            var table = ManageObjectFacade.MultiTableManager.FindTableByTableId(tableId);
            if (table == null)
                return;

            // The collector gets the same userId, state and list argument that were just sent, so
            // the local table handles the hero's own voice data the same way it was sent.
            table.VoiceChatColletor(userId, voicePacketState, compressedVoiceDataList);
        }
        #endregion

        #region TableChat
        public void SendTableChat(Guid tableId, Guid userId, string message)
        {
            var request = new TableChatRequest();
            request.TableId = tableId;
            request.UserId = userId;
            request.Message = message;

            Send(WeltadorClientTableEnum.TableChat, request);
        }
        #endregion

        #region GetDailyWinLoss
        /// <summary>
        /// The protocol code used here is GetDailyLoss. Both ids are Guid, so swapping them still
        /// compiles.
        /// </summary>
        public void GetDailyWinLoss(Guid userId, Guid tableId)
        {
            var request = new GetDailyWinLossRequest();
            request.UserId = userId;
            request.TableId = tableId;

            Send(WeltadorClientTableEnum.GetDailyLoss, request);
        }
        #endregion

        #region GetTableChatHistory
        /// <summary>
        /// chatSeq and count default to 0 when the caller does not page the history.
        /// </summary>
        public void GetTableChatHistory(Guid userId, Guid tableId, int chatSeq = 0, int count = 0)
        {
            var request = new TableChatHistoryRequest();
            request.UserId = userId;
            request.TableId = tableId;
            request.ChatSeq = chatSeq;
            request.Count = count;

            // A chatSeq or count of 0 is sent as 0; this method does not treat 0 as a special
            // case.
            Send(WeltadorClientTableEnum.TableChatHistory, request);
        }
        #endregion
        
        #region Ping
        /// <summary>
        /// Uses the hero's id from the model, so HeroModel must be set before pinging.
        /// </summary>
        public void Ping(int lastPing)
        {
            var request = new PingRequest();
            request.UserId = UserId;
            request.LastPing = lastPing;

            Send(WeltadorClientTableEnum.PingCheck, request);
        }
        #endregion

        #region GiveUpMatch
        /// <summary>
        /// Carries only the table and user ids, with no reason or match id.
        /// </summary>
        public void GiveUpMatch(Guid tableId, Guid userId)
        {
            var request = new GiveUpMatchRequest();

            request.TableId = tableId;
            request.UserId = userId;

            Send(WeltadorClientTableEnum.GiveUpMatch, request);
        }
        #endregion

        #region InviteDumpTable
        /// <summary>
        /// The invitee is named by nickname string, not by id, unlike InviteTableMember, which
        /// takes a list of user ids.
        /// </summary>
        public void InviteDumpTable(Guid tableId, Guid userId, string nickName)
        {
            var request = new InviteDumpTableRequest();

            request.TableId = tableId;
            request.UserId = userId;
            request.InviteeNickName = nickName;

            Send(WeltadorClientTableEnum.InviteDumpTable, request);
        }

        /// <summary>
        /// The cancel carries no nickname, only the table and user ids.
        /// </summary>
        public void CancelInviteDumpTable(Guid tableId, Guid userId)
        {
            var request = new CancelInviteDumpTableRequest();

            request.TableId = tableId;
            request.UserId = userId;

            Send(WeltadorClientTableEnum.CancelInviteDumpTable, request);
        }
        #endregion

        #region AddMemberChips
        /// <summary>
        /// Carries both a target member id and the sending user's id; keep them in this order when
        /// calling.
        /// </summary>
        public void AddMemberChips(Int64 amount, Guid tableId, Guid targetUserId, Guid userId)
        {
            var request = new AddMemberChipsRequest();

            request.Amount = amount;
            request.TableId = tableId;
            request.TargetUserId = targetUserId;
            request.UserId = userId;

            Send(WeltadorClientTableEnum.AddMemberChips, request);
        }
        #endregion

        #region RemoveMemberChips
        /// <summary>
        /// Removal has its own protocol code and request type. The amount is passed the same way as
        /// in AddMemberChips, with the same parameter order.
        /// </summary>
        public void RemoveMemberChips(Int64 amount, Guid tableId, Guid targetUserId, Guid userId)
        {
            var request = new RemoveMemberChipsRequest();

            request.Amount = amount;
            request.TableId = tableId;
            request.TargetUserId = targetUserId;
            request.UserId = userId;

            Send(WeltadorClientTableEnum.RemoveMemberChips, request);
        }
        #endregion

        #region LeaveSeatPrivateMember
        /// <summary>
        /// Takes two Guid user ids: userId fills UserId and leaveSeatUserId fills LeaveSeatUserId.
        /// Swapping them compiles and sends the roles reversed.
        /// </summary>
        public void LeaveSeatPrivateMember(Guid tableId, Guid userId, Guid leaveSeatUserId)
        {
            var request = new LeaveSeatPrivateMemberRequest();

            request.TableId = tableId;
            request.UserId = userId;
            request.LeaveSeatUserId = leaveSeatUserId;

            Send(WeltadorClientTableEnum.LeaveSeatPrivateMember, request);
        }
        #endregion

        #region
        /// <summary>
        /// The list of banned ids is sent as given. A null or empty list is not checked here.
        /// </summary>
        public void BanTableUser(Guid tableId, Guid userId, List<Guid> banUserIds)
        {
            var request = new BanTableUserRequest();

            request.TableId = tableId;
            request.UserId = userId;
            request.BanUserIds = banUserIds;

            Send(WeltadorClientTableEnum.BanTableUser, request);
        }
        #endregion

        #region InviteTableMember
        /// <summary>
        /// The message comes first and the sender's userId comes last, after the target list.
        /// </summary>
        public void InviteTableMember(string message, Guid tableId, List<Guid> targetUserIds, Guid userId)
        {
            var request = new InviteTableMemberRequest();

            request.Message = message;
            request.TableId = tableId;
            request.TargetUserIds = targetUserIds;
            request.UserId = userId;

            Send(WeltadorClientTableEnum.InviteTableMember, request);
        }
        #endregion
        
        #region CancelInviteTableMember
        /// <summary>
        /// Cancels for one target id at a time, while the invite itself takes a list.
        /// </summary>
        public void CancelInviteTableMember(Guid tableId, Guid targetUserId, Guid userId)
        {
            var request = new CancelInviteTableMemberRequest();

            request.TableId = tableId;
            request.TargetUserId = targetUserId;
            request.UserId = userId;

            Send(WeltadorClientTableEnum.CancelInviteTableMember, request);
        }
        #endregion

        #region DecideJoinTableMember
        /// <summary>
        /// accept leads the parameters. Both true and false go through this one request.
        /// </summary>
        public void DecideJoinTableMember(bool accept, Guid tableId, Guid targetUserId, Guid userId)
        {
            var request = new DecideJoinTableMemberRequest();

            request.Accept = accept;
            request.TableId = tableId;
            request.TargetUserId = targetUserId;
            request.UserId = userId;

            Send(WeltadorClientTableEnum.DecideJoinTableMember, request);
        }
        #endregion

        #region UnregisterTable
        /// <summary>
        /// Sent with the UnregisterTableMember code and request type.
        /// </summary>
        public void UnregisterTable(Guid tableId, Guid userId)
        {
            var request = new UnregisterTableMemberRequest();

            request.TableId = tableId;
            request.UserId = userId;

            Send(WeltadorClientTableEnum.UnregisterTableMember, request);
        }
        #endregion

        #region ChangePrivateTableSettings
        /// <summary>
        /// The image format is always declared as PNG, so coverImage bytes must already be
        /// PNG-encoded.
        /// </summary>
        public void ChangePrivateTableSettings(Guid tableId, Guid userId, int coverImageId, byte[] coverImage, string tableTopic, bool isAuto)
        {
            var request = new ChangePrivateTableSettingsRequest();

            request.TableId = tableId;
            request.UserId = userId;
            request.CoverImageId = coverImageId;
            request.CustomCoverImageFormat = CustomImageFormat.PNG;
            request.CustomCoverImage = coverImage;
            request.Topic = tableTopic;
            // isAuto is sent as IsAutoRegister. A null topic or image is not checked here.
            request.IsAutoRegister = isAuto;

            Send(WeltadorClientTableEnum.ChangePrivateTableSettings, request);
        }
        #endregion
        
        #region GetTableMembers
        /// <summary>
        /// Requests the member list for one table; nothing here stores the answer.
        /// </summary>
        public void GetTableMembers(Guid tableId, Guid userId)
        {
            var request = new GetTableMembersRequest();

            request.TableId = tableId;
            request.UserId = userId;

            Send(WeltadorClientTableEnum.GetTableMembers, request);
        }
        #endregion

        #region ReleaseBanTableUser
        public void ReleaseBanTableUser(Guid userId, Guid tableId, Guid bannedUserId)
        {
            var request = new ReleaseBanTableUserRequest();

            request.UserId = userId;
            request.TableId = tableId;
            // The banned id is the third argument, after userId and tableId, an order different
            // from most methods here.
            request.BannedUserId = bannedUserId;

            Send(WeltadorClientTableEnum.ReleaseBanTableUser, request);
        }
        #endregion

        #region PausePrivateTable
        /// <summary>
        /// Pauses by table id and requester only. ResumePrivateTable sends the same pair under its
        /// own code.
        /// </summary>
        public void PausePrivateTable(Guid tableId, Guid userId)
        {
            var request = new PausePrivateTableRequest();

            request.TableId = tableId;
            request.UserId = userId;

            Send(WeltadorClientTableEnum.PausePrivateTable, request);
        }
        #endregion

        #region ResumePrivateTable
        /// <summary>
        /// The counterpart of PausePrivateTable, with the same two ids.
        /// </summary>
        public void ResumePrivateTable(Guid tableId, Guid userId)
        {
            var request = new ResumePrivateTableRequest();

            request.TableId = tableId;
            request.UserId = userId;

            Send(WeltadorClientTableEnum.ResumePrivateTable, request);
        }
        #endregion

        #region ClearMemberChipsHistory
        /// <summary>
        /// Here userId comes before targetUserId, the reverse of AddMemberChips and
        /// RemoveMemberChips, so check the order at each call.
        /// </summary>
        public void ClearMemberChipsHistory(Guid tableId, Guid userId, Guid targetUserId)
        {
            var request = new ClearMemberChipsHistoryRequest();

            request.TableId = tableId;
            request.UserId = userId;
            request.TargetUserId = targetUserId;

            Send(WeltadorClientTableEnum.ClearMemberChipsHistory, request);
        }
        #endregion

    }
}
