/*
 * Reports a jackpot award from one hand at one table: table and hand ids, blinds, table name, game
 * type and total amount, plus the cash and ticket recipients.
 */
using System;
using System.Collections.Generic;
using Norsatix.Services.Protocol.Config;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using Weltador.Common.Attributes;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GiveJackpotAmountRequest  
    {
        public Guid TableId;
        public long HandHistoryId;
        
        public long SmallBlind;
        public long BigBlind;
        
        public TableName TableName;
        public GameType GameType;

        public long TotalJackpotAmount;
        /// <summary>
        /// Initialised empty, like TicketRecipients, so a new request can be filled by Add without
        /// a null check.
        /// </summary>
        public List<JackpotRecipientInfo> RecipientInfos=new List<JackpotRecipientInfo>();
        
        public List<JackpotTicketRecipientInfo> TicketRecipients = new List<JackpotTicketRecipientInfo>();
        
        
        
    }
}
