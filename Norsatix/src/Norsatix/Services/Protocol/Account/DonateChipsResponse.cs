/*
 * Response to a chip donation, echoing the receiving user's Guid and the donated Amount on top of
 * Response.
 */
using System;
using Weltador.Common;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class DonateChipsResponse : Response
    {
        [UserIdProperty]
        public Guid ReceiveUserId;
        public long Amount;
    }
}
