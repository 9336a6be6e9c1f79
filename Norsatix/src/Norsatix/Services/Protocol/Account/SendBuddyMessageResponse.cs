/*
 * Reply to a sent buddy message, with the receiver's Guid and the message's chat sequence number.
 */
using System;
using Weltador.Common;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class SendBuddyMessageResponse : Response
    {
        [UserIdProperty]
        public Guid ReceiveUserId;
        public int ChatSeq;
    }
}
