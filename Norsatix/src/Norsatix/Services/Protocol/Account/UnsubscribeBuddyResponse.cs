/*
 * Reply to a buddy removal, echoing the Guid of the user that was unsubscribed.
 */
using System;
using Weltador.Common;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class UnsubscribeBuddyResponse : Response
    {
        [UserIdProperty]
        public Guid TargetUserId;
    }
}
