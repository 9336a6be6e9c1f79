/*
 * One balance reading for a user at a table, with the time it was recorded; only UserId is marked
 * UserIdProperty, not TableId.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TableBalanceSnapshot
    {
        public Guid TableId;
        [UserIdProperty]
        public Guid UserId;
        public long Balance;
        public DateTime RecordDateTime;
    }
}
