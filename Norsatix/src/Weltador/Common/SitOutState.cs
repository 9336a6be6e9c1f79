/*
 * Flag set of sit-out reasons, one bit each; StandUp is zero, so it is the value when no reason
 * bit is set.
 */
#pragma warning disable
namespace Weltador.Common
{
    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    [global::System.Flags]
    public enum SitOutState
    {
        //SitOut reason
        StandUp = 0,
        Smoking = 1 << 0,
        Toilet = 1 << 1,
        Drink = 1 << 2,
        Charge = 1 << 3,
    }

}
