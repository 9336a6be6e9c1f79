/*
 * Asks to remove the user with the given UserId, tagged with an RBCommandType and a KickOutReason
 * enum value.
 */
using System;
using ProtoBuf;
using Weltador.Common;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class KickOutPlayerRequest
    {
        [UserIdProperty]
        public Guid UserId;
        public RBCommandType CommandType;
        public KickOutReason Reason;
    }
}
