/*
 * Announces a promotion by name with an int amount and count; PromotionReceivedMessage has the
 * same three fields.
 */
using Weltador.Common.Attributes;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class NotifyPromotionParameter
     {
         public string PromotionName;
         public int PromotionAmount;
         public int PromotionCount;
     }
}
