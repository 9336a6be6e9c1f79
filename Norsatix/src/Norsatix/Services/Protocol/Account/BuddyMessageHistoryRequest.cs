/*
 * Asks for chat history between UserId and BuddyId, positioned by ChatSeq, with Count giving the
 * number of messages wanted.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class BuddyMessageHistoryRequest
    {
        [UserIdProperty]
        public Guid UserId;
        [UserIdProperty]
        public Guid BuddyId;
        public int ChatSeq;
        public int Count;
    }
}
