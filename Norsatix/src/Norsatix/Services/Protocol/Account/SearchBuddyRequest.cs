/*
 * Searches for users by a Keyword string on behalf of the user with the given UserId.
 */
using System;
using ProtoBuf;
using Weltador.Common;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SearchBuddyRequest
    {
        [UserIdProperty]
        public Guid UserId;
        public string Keyword;
    }
}
