/*
 * Prize kinds for a tourney, each tied by StringTableKeyName to its label key.
 */
#pragma warning disable
namespace Weltador.Common
{

    public enum TourneyPrizeType
    {
        [global::Weltador.Common.Utilities.StringTableKeyName("TourneyRegisterMoney")]
        Cash = 0,
        [global::Weltador.Common.Utilities.StringTableKeyName("TourneyTicket")]
        Ticket = 1,
    }
}
