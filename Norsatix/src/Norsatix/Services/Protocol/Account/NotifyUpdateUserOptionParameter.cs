/*
 * Pushes a user's option settings as a single UserOptionFlag value keyed by the user's Guid.
 */
using System;
using Weltador.Common;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyUpdateUserOptionParameter
    {
        [UserIdProperty]
        public Guid UserId;
        public UserOptionFlag UserOptionFlag;
    }
}
