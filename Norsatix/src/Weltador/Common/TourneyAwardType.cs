/*
 * Kinds of tourney award, serialized by protobuf-net as integers 0 to 5, with None as zero.
 */
#pragma warning disable
namespace Weltador.Common
{


    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TourneyAwardType
    {
        None = 0,
        Money = 1,
        Satellite = 2,
        Ticket = 3,
        GGPoint = 4,
        Ruby = 5,
    }

}
