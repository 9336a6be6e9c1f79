/*
 * Pushes a user's chip balance, ruby count and current and maximum level, with the user named by a
 * Guid marked UserIdProperty.
 */
using System;
using ProtoBuf;
using Weltador.Common;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyBalanceParameter
    {
        [UserIdProperty]
        public Guid UserId;
        public long Balance;
        public long Ruby;
        public int CurrentLevel;
        public int MaxLevel;
    }
}
