/*
 * Response to cancelling a buddy request, echoing back the Guid of the user the request was
 * addressed to.
 */
using System;
using ProtoBuf;
using Weltador.Common;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class CancelAddBuddyResponse : Response
    {
        [UserIdProperty]
        public Guid TargetUserId;
    }
}
