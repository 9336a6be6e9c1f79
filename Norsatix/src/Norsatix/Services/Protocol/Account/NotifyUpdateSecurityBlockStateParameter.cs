/*
 * Sets the security block state of the user with this Guid, sent as a plain int rather than an
 * enum.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyUpdateSecurityBlockStateParameter
    {
        [UserIdProperty]
        public Guid UserId;
        public int State;
    }
}
