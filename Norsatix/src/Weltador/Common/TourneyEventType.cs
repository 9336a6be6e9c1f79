/*
 * Flag set of tourney event kinds, each owning one bit from 1 to 32, and every member carries a
 * StringTableKeyName for its label.
 */
#pragma warning disable
namespace Weltador.Common
{
	
    /// <summary>
    /// No member is zero, so default(TourneyEventType) matches none of them.
    /// </summary>
    [global::System.Flags]
    public enum TourneyEventType
    {
        [global::Weltador.Common.Utilities.StringTableKeyName("BuyInNormal")]
        Normal = 1 << 0,
        [global::Weltador.Common.Utilities.StringTableKeyName("TourneyEntryNameBuyInType1R1A")]
        OneRebuyAndOneAddon = 1 << 1,
        [global::Weltador.Common.Utilities.StringTableKeyName("TourneyEntryNameBuyInTypeRebuy")]
        Rebuy = 1 << 2,
        /// <summary>
        /// Bounty and Shootout share their string keys with the same-named TourneyDisplayedType
        /// members, though their bit values differ.
        /// </summary>
        [global::Weltador.Common.Utilities.StringTableKeyName("TourneyEntryNameBounty")]
        Bounty = 1 << 3,
        [global::Weltador.Common.Utilities.StringTableKeyName("QuickJoinBuyInJumpGame")]
        Jump = 1 << 4,
        [global::Weltador.Common.Utilities.StringTableKeyName("BigCategoryShootoutGame")]
        Shootout = 1 << 5,
    }
}
