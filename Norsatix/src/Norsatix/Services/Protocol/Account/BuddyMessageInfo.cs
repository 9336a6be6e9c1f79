/*
 * One buddy chat message: channel id, sequence number, sender Guid, text and timestamp; its
 * ChatSeq is the same kind of value that history and read requests carry.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class BuddyMessageInfo
    {
        public long ChannelId;
        public int ChatSeq;
        [UserIdProperty]
        public Guid SenderUserId;
        public string Message;
        public DateTime ChatTime;
    }
}
