using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltador.Common;
using Weltador.Holdem.Elements.Cards;

namespace Norsatix.Services.Protocol.HandHistory
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class HandHistory { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class HandHistoryInformation
    {
        public long HandId;
        public Guid TableId;
        public Guid TourneyId;
        public string TourneyBrandName;
        public TableInformationType TableType;
        public GameType GameType;
        public int MaxPlayer;
        public long SmallBlind;
        public long BigBlind;
        public List<Player> Players;
        public List<HandHistoryPot> Pots;
        public HandSummary Summary;
        public HandInformation HandInformation;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class Player
    {
        public Guid Id;
        public string NickName;
        public int SeatIndex;
        public int AvatarId;
        public string AvatarType;
        public string ImageUrl;
        public string CountryCode;
        public int Rank;
        public int RebuyAmount;
        public long InitialBalance;
        public long TotalEarnedAmount;
        public long PostedAnte;
        public long PostedSmallBlind;
        public long PostedBigBlind;
        public long PostedStraddle;
        public Card[] HoleCards;
        public int[] ShowCardsIndex;
        public PlayerPositionType PositionType;
        public bool IsWinner;
        public bool IsShowCard;
        public bool? IsAIIOn;
        public bool IsDealtPlayer;
        public bool IsSittingOut;
        public bool IsFolded;
    }

    /// <summary>A pot and the Players indexes of its winners, who split it evenly.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class HandHistoryPot
    {
        public long Amount;
        public List<int> WinnerIndex;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class HandSummary
    {
        public long TotalPot;
        public List<HandBoard> Board;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class HandBoard
    {
        public List<Card> Cards = new List<Card>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class HandInformation
    {
        public List<HandSequence> Sequences;
    }

    /// <summary>The actions of one game state (street) of the hand.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class HandSequence
    {
        public GameHoldemState State;
        public List<HandAction> Actions;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class HandAction
    {
        public int PlayerIndex;
        public Guid PlayerId;
        public ActionType TurnActionType;
        public AfterAction AfterAction;
        public TableActionType TableActionType;
        public long ActionAmount;
        public bool IsAllIn;
    }
}
