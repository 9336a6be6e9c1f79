/*
 * Purchase outcome keyed by the int WeltadorId, with item id, error message and an error code as a
 * string.
 */
using Weltador.Common.Attributes;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class PurchaseResultMessage
    {
        public int WeltadorId;
        public long BrandPaidItemId;
        public string ErrorMsg;
        public string ErrorCode;
    }
}
