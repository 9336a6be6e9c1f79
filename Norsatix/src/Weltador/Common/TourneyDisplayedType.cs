/*
 * Flag set for tourney display tags. None is 1 rather than zero, so it is a bit of its own and can
 * combine with the others.
 */
#pragma warning disable
namespace Weltador.Common
{

    [global::System.Flags]
    public enum TourneyDisplayedType
    {
        None = 1 << 0,
        [global::Weltador.Common.Utilities.StringTableKeyName("BigCategoryShootoutGame")]
        Shootout = 1 << 1,
        [global::Weltador.Common.Utilities.StringTableKeyName("TourneyEntryNameBounty")]
        Bounty = 1 << 2,
    }

}
