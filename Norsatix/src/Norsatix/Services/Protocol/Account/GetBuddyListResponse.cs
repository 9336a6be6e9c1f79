/*
 * Returns the buddy list, a maximum buddy count, and per-buddy chat summaries; neither list is
 * initialised, so both are null until assigned.
 */
using ProtoBuf;
using Weltador.Common;
using Weltador.Common.Attributes;
using System.Collections.Generic;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class GetBuddyListResponse : Response
    {
        public int MaxBuddyCount;
        public List<BuddyInformation> BuddyList;
        public List<BuddyChatInformation> BuddyChatList;
    }
}
