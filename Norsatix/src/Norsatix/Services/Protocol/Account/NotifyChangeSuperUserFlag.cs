/*
 * Tells listeners that the user with this UserId Guid gained or lost the super user flag.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyChangeSuperUserFlag
    {
        [UserIdProperty]
        public Guid UserId;
        public bool IsSuperUser;
    }
}
