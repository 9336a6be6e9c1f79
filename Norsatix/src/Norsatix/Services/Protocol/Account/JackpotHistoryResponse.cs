/*
 * Jackpot history paging: JackpotHistoryRequest gives a page number and a count, and
 * JackpotHistoryResponse returns item and page totals, weekly top players, history rows and the
 * prize table, each row a JackpotHistoryResult.
 */
using System;
using ProtoBuf;
using Norsatix.Services.Protocol.Config;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using Weltador.Common.Attributes;
using System.Collections.Generic;

namespace Norsatix.Services.Protocol.Account
{
    /// <summary>
    /// One jackpot hit with table, hand, stakes, winner identity and avatar, amounts as decimal,
    /// ticket recipients, and card arrays stored as ints.
    /// </summary>
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class JackpotHistoryResult
    {
        public Guid JackpotHistoryId;
        public DateTime CreatedDate;
        public Guid TableId;
        public long HandHistoryId;
        public Stake Stakes;        
        public GameType GameType;
        public string NickName;
        public decimal JackpotAmount;
        public decimal TotalEarnedAmountIncludedRake;
        [UserIdProperty]public Guid UserId;
        [SetByServer]public int AvatarId;
        [SetByServer]public string AvatarType;
        [SetByServer]public string ImageUrl;

        /// <summary>
        /// Card arrays start as empty int arrays built from an empty list, so they are not null on
        /// a new instance.
        /// </summary>
        public int[] JackpotHand=new List<int>().ToArray();        
        public int[] PlayerHands=new List<int>().ToArray();
        public int[] CommunityCards=new List<int>().ToArray();

        public List<JackpotTicketRecipientInfo> TicketRecipients = new List<JackpotTicketRecipientInfo>();
        public int[] NextTopRankOpponentPlayerHands=new List<int>().ToArray();
    }
    
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class JackpotHistoryRequest
    {
        /// <summary>
        /// Page and GetHistoryCount come straight from the caller; this type fixes no range and no
        /// zero- or one-based page start.
        /// </summary>
        public int Page;
        public int GetHistoryCount;
    }
    
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class JackpotHistoryResponse : Response
    {
        public int TotalItems;
        public int TotalPages;        
        public List<JackpotHistoryResult> WeeklyTopPlayers = new List<JackpotHistoryResult>();
        public List<JackpotHistoryResult> JackpotHistoryResult = new List<JackpotHistoryResult>();
        public List<JackpotPrize> JackpotPrizeTable = new List<JackpotPrize>();
    }
}
