/*
 * Tourney win/loss entry kinds, implicitly numbered 0 to 7 in listed order, with TourneyBuyIn as
 * zero.
 */
#pragma warning disable
namespace Weltador.Common
{


    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TourneyWinLossType
    {
        TourneyBuyIn = 0,
        TourneyFee,
        TourneyPayOut,
        TourneyRebuy,
        TourneyAddOn,
        TourneyPayOutBounty,
        TourneyRebuyFee,
        TourneyAddOnFee
    }

}
