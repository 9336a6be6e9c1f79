/*
 * Prize kind of a ticket, serialized by protobuf-net as integers, with None as zero.
 */
#pragma warning disable
namespace Weltador.Common
{
	 
    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TicketPrizeType
    {
        None = 0,
        Money = 1,
        GGPoint = 2,
    }

}
