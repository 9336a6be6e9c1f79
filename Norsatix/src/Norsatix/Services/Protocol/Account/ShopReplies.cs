using System.Collections.Generic;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Account
{
    /// <summary>Session replies of the gift box, the free chips and the in-game shop; each carries the hero's chips and ruby after it.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetGiftBoxItemListResponse : Response
    {
        public List<GiftBoxItem> GiftBoxItems;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TakeGiftBoxItemResponse : Response
    {
        public long[] ItemIds;
        public long Balance;
        public long Ruby;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetDailyBonusResponse : Response
    {
        /// <summary>Bonuses taken today, and the chips this one gave.</summary>
        public int RedeemedCount;
        public long Amount;
        public int RemainPromotionCount;
        public long Balance;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ItemExchangeResponse : Response
    {
        public long Balance;
        public long Ruby;
    }
}
