/*
 * Declares the notification payloads the table service pushes to clients, each a
 * NotifyTableParameter subclass serialized by protobuf-net with tags assigned from alphabetically
 * sorted public field names. The events follow a hand: dealer and game state changes, hole and
 * community cards, action prompts and the actions taken, blinds, uncalled bets and winners.
 * HoldemGame, GamePot, PostedBlind and GameWinner serve as shared nested records. Players are
 * identified by Guid throughout, chip amounts are long and hand identifiers (GameId) are uint, the
 * same types the table request messages use.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Norsatix.Services.Protocol.Config;
using Weltador.Common;
using Weltador.Common.Attributes;
using Weltador.Holdem.Elements.Cards;

namespace Norsatix.Services.Protocol.GameTable
{
    /// <summary>Table notifications (WeltadorClientTableCallbackEnum 40xx), sent by the table service.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableDisconnectParameter : NotifyTableParameter { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableEnterTableParameter : NotifyTableParameter
    {
        [UserIdProperty] public Guid UserId;
        public string NickName;
        public int AvatarId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableInitialPlayersParameter : NotifyTableParameter
    {
        /// <summary>
        /// Because protobuf-net runs the parameterless constructor and then appends received items,
        /// this initializer leaves an empty list rather than null when no players were written.
        /// </summary>
        public List<TablePlayer> Players = new List<TablePlayer>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableLeaveTableParameter : NotifyTableParameter
    {
        public Guid PlayerId;
        /// <summary>
        /// Enums are written as their underlying integer, so renumbering or reordering
        /// LeaveTableReason members changes what peers built earlier read from the same value.
        /// </summary>
        public LeaveTableReason Reason;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableTakeSeatParameter : NotifyTableParameter
    {
        public TablePlayer Player;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableLeaveSeatParameter : NotifyTableParameter
    {
        public Guid PlayerId;
        public LeaveSeatReason Reason;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableReserveSeatParameter : NotifyTableParameter
    {
        public int SeatIndex;
        public Guid ReservedPlayerId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableReserveSeatCanceledParameter : NotifyTableParameter
    {
        public int SeatIndex;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableSitInParameter : NotifyTableParameter
    {
        public TablePlayer Player;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableSitOutParameter : NotifyTableParameter
    {
        public Guid PlayerId;
        public DateTime KickOutTime;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableDealerNewStateParameter : NotifyTableParameter
    {
        public DealerState NewState;
        public int RemainingPrivateHands;
        /// <summary>
        /// DealerState, RemainingPrivateHands and PrivateTableDecayTime travel in one message, so
        /// each dealer state change also carries the current private-table hand count and decay
        /// time.
        /// </summary>
        public DateTime PrivateTableDecayTime;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableGameHoldemNewStateParameter : NotifyTableParameter
    {
        /// <summary>
        /// Sorted tags here are Game 1, GameHoldemState 2 and Players 3, since a name that is a
        /// prefix of another sorts first.
        /// </summary>
        public GameHoldemState GameHoldemState;
        public List<TablePlayer> Players;
        public HoldemGame Game;
    }

    /// <summary>The hand being played.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class HoldemGame
    {
        public uint GameId;
        public long HandHistoryId;
        public int ButtonPosition;
        public TourneyBountyType BountyType;
        /// <summary>
        /// GamePot has no identifier, so a pot is known only by its position in this list. With no
        /// initializer, a hand without pots arrives as null.
        /// </summary>
        public List<GamePot> Pots;
        public bool IsOnRITT;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GamePot
    {
        public long Amount;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableHoleCardsParameter : NotifyTableParameter
    {
        /// <summary>Set for the player the cards belong to; the others get DealtPlayers only.</summary>
        public TablePlayer Player;
        public List<Card> Cards;
        /// <summary>
        /// For the recipients who get only DealtPlayers, Player and Cards stay unset and nothing is
        /// written for them, so Cards deserializes as null on their side.
        /// </summary>
        public List<Guid> DealtPlayers;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableShowMuckParameter : NotifyTableParameter { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableAskActionParameter : NotifyTableParameter
    {
        /// <summary>
        /// ActionId and GameId have the same names and uint types as the fields DoActionRequest
        /// sends. Under the AvailableActionTypes rule, a value of 34 sets bits 1 and 5 (2 + 32),
        /// which means check and fold are offered.
        /// </summary>
        public uint GameId;
        public uint ActionId;
        public uint SeatIndex;
        public DateTime AskedTime;
        public int BettingTime;
        public int SandGlassTime;
        /// <summary>Bit n is set when ActionType n is offered (1 check, 2 call, 3 bet, 4 raise, 5 fold).</summary>
        public int AvailableActionTypes;
        public long CallAmount;
        public long CommittedAmount;
        public long MinBetAmount;
        public long MaxBetAmount;
        public long SmallBlind;
        public long BigBlind;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableActionParameter : NotifyTableParameter
    {
        [UserIdProperty] public Guid UserId;
        public ActionType ActionType;
        public long ActionAmount;
        /// <summary>
        /// Balance accompanies every action, so a client can take the player's remaining stack from
        /// this message without deriving it from ActionAmount.
        /// </summary>
        public long Balance;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableCommunityCardsParameter : NotifyTableParameter
    {
        public List<Card> Cards;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableRabbitCardParameter : NotifyTableParameter
    {
        public List<Card> Cards;
        /// <summary>
        /// Unlike NotifyTableCommunityCardsParameter, this message carries a GameHoldemState
        /// alongside its cards.
        /// </summary>
        public GameHoldemState State;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableBlindsPostedParameter : NotifyTableParameter
    {
        public List<PostedBlind> Blinds;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PostedBlind
    {
        [UserIdProperty] public Guid UserId;
        public BlindType BlindType;
        public long BlindAmount;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableWaitForBlindPlayersParameter : NotifyTableParameter
    {
        /// <summary>
        /// Keys are player Guids, so each waiting player appears at most once with a single
        /// BlindType. protobuf-net sends the map as repeated key and value entries.
        /// </summary>
        public Dictionary<Guid, BlindType> WaitingForPostBlindPlayers;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableUncalledBetParameter : NotifyTableParameter
    {
        public Guid PlayerId;
        public long Amount;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableWinnersParameter : NotifyTableParameter
    {
        /// <summary>
        /// Each GameWinner carries its own PotIndex and RunStage, so the type does not stop one
        /// UserId from appearing in several entries.
        /// </summary>
        public List<GameWinner> Winners;
        public List<JackpotRecipientInfo> JackpotRecipients = new List<JackpotRecipientInfo>();   // none on the wire when empty
        public List<GamePot> Pots;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GameWinner
    {
        [UserIdProperty] public Guid UserId;
        public string NickName;
        public long EarnedAmount;
        public long Balance;
        /// <summary>
        /// PotIndex is a plain int with no pot id beside it. Because GamePot has no id either, any
        /// match against the Pots lists can only be made by list position.
        /// </summary>
        public int PotIndex;
        public int RunStage;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableShowSelectedCardsParameter : NotifyTableParameter
    {
        /// <summary>
        /// Sorted tags run FromClient 1, IsLoserCards 2, IsShowMuck 3, OpponentNickName 4,
        /// OpponentSelectedCards 5, OpponentUserId 6, Pots 7 and ShowCardsIndex 8. OpponentUserId
        /// is declared first yet sits sixth on the wire.
        /// </summary>
        public Guid OpponentUserId;
        public string OpponentNickName;
        public List<Card> OpponentSelectedCards;
        public List<GamePot> Pots;
        public bool IsLoserCards;
        public bool IsShowMuck;
        public bool FromClient;
        public List<int> ShowCardsIndex;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableTimeBankParameter : NotifyTableParameter { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableCatchUpEventParameter : NotifyTableParameter
    {
        public bool IsCatchUpStart;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableStartCardRunParameter : NotifyTableParameter { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableWaitingListCountChangedParameter : NotifyTableParameter { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableChangeBuyInParameter : NotifyTableParameter
    {
        public TablePlayer Player;
        public TransactionTag TransactionTag;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableChatParameter : NotifyTableParameter
    {
        public Guid SenderUserId;
        public string SenderNickName;
        public string Message;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableStakeChangedParameter : NotifyTableParameter
    {
        public Stake Stake;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTablePausedParameter : NotifyTableParameter
    {
        public Guid TableId;
        public bool IsPaused;
        public TablePauseType PauseType;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableAlertParameter : NotifyTableParameter { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTableClientsRequest : NotifyTableParameter
    {
        /// <summary>
        /// Despite its Request suffix, this type derives from NotifyTableParameter, not Request,
        /// and carries a single text field.
        /// </summary>
        public string Message;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyBubbleMessageParameter : NotifyTableParameter
    {
        [UserIdProperty] public Guid UserId;
        /// <summary>
        /// Category and Index match BubbleMessageRequest's fields of the same names and int types,
        /// sent here together with a UserId.
        /// </summary>
        public int Category;
        public int Index;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyWaitingCancelParameter : NotifyTableParameter { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneyRebuyConfirmParameter : NotifyTableParameter
    {
        [UserIdProperty] public Guid UserId;
        public Guid TourneyId;
        public int RebuyWaitTime;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyTourneySitOutParameter : NotifyTableParameter
    {
        public Guid PlayerId;
        public bool IsSitOut;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyChangeSitOutStateParameter : NotifyTableParameter { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyAskingForRITTParameter : NotifyTableParameter
    {
        /// <summary>
        /// There is no initializer here, so a prompt with an empty participant list reaches the
        /// reader as null.
        /// </summary>
        public List<Guid> ParticipantsId;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyRITTDecidedParameter : NotifyTableParameter
    {
        public Guid DecidedUserId;
        public bool IsOnRITT;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifySitoutBankGrowUp : NotifyTableParameter
    {
        public TimeSpan CurrentSitoutBankRemaining;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyAskingForBlindPostParameter : NotifyTableParameter { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyCreateHandHistoryParameter : NotifyTableParameter
    {
        public HandHistory.HandHistoryInformation HandHistory;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyChangeMemberChips : NotifyTableParameter
    {
        [UserIdProperty] public Guid UserId;
        public long Amount;
        /// <summary>
        /// Amount, TotalGivenChips and DiffAmount are three separate longs, so the change arrives
        /// directly rather than having to be computed from an earlier value.
        /// </summary>
        public long TotalGivenChips;
        public long DiffAmount;
        public bool ByOwner;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyUpdateTableMemberParameter : NotifyTableParameter
    {
        public TableMember TableMember;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyPrivateHandRechargedParameter : NotifyTableParameter
    {
        public Guid TableId;
        public int RemainingHands;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyAskingForGiveUpParameter : NotifyTableParameter { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyDumpGaveUp : NotifyTableParameter { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyDecideDumpTableInvitationParameter : NotifyTableParameter
    {
        public bool IsAccept;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyAskingForAIIParameter : NotifyTableParameter { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyAIIDecidedParameter : NotifyTableParameter { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyVoiceChat : NotifyTableParameter
    {
        [UserIdProperty] public Guid UserId;
        public VoicePacketState VoicePacketState;
        /// <summary>
        /// VoicePacketState and CompressedVoiceDataList have the same names and types as in
        /// VoiceChatRequest, so a request's packet list fits this notification as it is.
        /// </summary>
        public List<VoiceChatPacket> CompressedVoiceDataList;
    }
}
