/*
 * Promotion notice with name, int amount and count; it mirrors NotifyPromotionParameter field for
 * field.
 */
using Weltador.Common.Attributes;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class PromotionReceivedMessage
    {
        public string PromotionName;
        public int PromotionAmount;
        public int PromotionCount;
    }
}
