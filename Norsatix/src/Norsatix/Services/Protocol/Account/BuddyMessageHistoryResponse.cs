/*
 * Response carrying buddy chat history: the channel id and a list of BuddyMessageInfo entries,
 * which starts empty rather than null.
 */
using ProtoBuf;
using Weltador.Common;
using Weltador.Common.Attributes;
using System.Collections.Generic;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class BuddyMessageHistoryResponse : Response
    {
        public long ChannelId;
        public List<BuddyMessageInfo> ChatHistory = new List<BuddyMessageInfo>();
    }
}
