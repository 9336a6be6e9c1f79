/*
 * Reports a purchase outcome for a user Guid: the paid item id, an error text and, unlike
 * PurchaseResultMessage, a ResultCode enum.
 */
using System;
using Weltador.Common;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class NotifyPurchaseResultParameter
    {
        [UserIdProperty]
        public Guid UserId;
        public long BrandPaidItemId;
        public string ErrorMsg;
        public ResultCode Result;
    }
}
