/*
 * Sends one chat Message from RequestUserId to ReceiveUserId, both Guids; the response echoes
 * ReceiveUserId with a ChatSeq.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SendBuddyMessageRequest
    {
        [UserIdProperty]
        public Guid RequestUserId;
        [UserIdProperty]
        public Guid ReceiveUserId;
        public string Message;
    }
}
