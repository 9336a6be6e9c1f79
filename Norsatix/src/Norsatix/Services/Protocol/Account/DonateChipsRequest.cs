/*
 * Asks to give Amount chips, as a long, from the sender UserId to ReceiveUserId, both identified
 * by Guid.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class DonateChipsRequest
    {
        [UserIdProperty]
        public Guid UserId;
        [UserIdProperty]
        public Guid ReceiveUserId;
        public long Amount;
    }
}
