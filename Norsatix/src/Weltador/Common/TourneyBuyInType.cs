/*
 * Flag set of ways to pay a tourney buy-in with one bit each, so several can be combined in one
 * value.
 */
#pragma warning disable
namespace Weltador.Common
{
	 
    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    [global::System.Flags]
    public enum TourneyBuyInType
    {
        None = 0,
        Cash = 1 << 0,
        Satellite = 1 << 1,
        Ticket = 1 << 2,
        TourneyMoney = 1 << 3,
        GGPoint = 1 << 4,
        Ruby = 1 << 5,
    }

}
