/*
 * Asks for jackpot prize payouts for one table and game, with a ticket template id, cashback
 * recipients and per-player jackpot entries; both lists start empty. The tuple type is fully
 * qualified because both System and Weltador.Holdem are imported and System also declares Tuple.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltador.Common;
using Weltador.Common.Attributes;
using Weltador.Holdem;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetJackpotPrizeRequest
    {
        public Guid TableId;
        public string GameName;
        public PlatformGameType GameType;
        public int TicketTemplateId;

        // Player Id, the money which should pay back to him as cashback
        public List<Weltador.Holdem.Tuple<Guid, long>> TicketRecipients = new List<Weltador.Holdem.Tuple<Guid, long>>();
        
        public List<JackpotPrizeInfo> JackpotPlayerLists = new List<JackpotPrizeInfo>();
    }
}
