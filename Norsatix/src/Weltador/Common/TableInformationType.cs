/*
 * Kinds of table, serialized by protobuf-net as integers 0 to 8; Ring is zero, so it is what an
 * unset field reads as.
 */
#pragma warning disable
namespace Weltador.Common
{
    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TableInformationType
    {
        Ring = 0,
        Jump = 1,
        Tourney = 2,
        SitAndGo = 3,
        TeamGame = 4,
        HomeGame = 5,
        Private = 6,
        Dump = 7,
        PrivateTourney = 8,
    }

}
