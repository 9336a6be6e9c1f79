/*
 * Per-buddy chat summary: the buddy's Guid, the latest message as a BuddyMessageInfo, and the last
 * read chat sequence number, an int like LastChat.ChatSeq.
 */
using System;
using Weltador.Common.Attributes;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class BuddyChatInformation
    {
        [UserIdProperty]
        public Guid UserId;
        public BuddyMessageInfo LastChat;
        public int LastReadChatSeq;
    }
}
