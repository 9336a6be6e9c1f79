/*
 * Returns the searched Keyword with the matches as BuddyInformation entries in a list that starts
 * empty.
 */
using Weltador.Common;
using Weltador.Common.Attributes;
using ProtoBuf;
using System.Collections.Generic;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class SearchBuddyResponse : Response
    {
        public string Keyword;
        public List<BuddyInformation> SearchList = new List<BuddyInformation>();
    }
}
