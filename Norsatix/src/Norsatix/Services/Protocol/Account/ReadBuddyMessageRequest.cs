/*
 * Marks chat from BuddyId as read by UserId at the given ChatSeq.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ReadBuddyMessageRequest
    {
        [UserIdProperty]
        public Guid UserId;
        [UserIdProperty]
        public Guid BuddyId;
        public int ChatSeq;
    }
}
