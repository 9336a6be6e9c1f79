/*
 * Tourney formats, implicitly numbered 0 to 2 in listed order.
 */
#pragma warning disable
namespace Weltador.Common
{

    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TourneyType
    {
        Normal = 0,
        Shootout,
        MegaSpin,
    }

}
