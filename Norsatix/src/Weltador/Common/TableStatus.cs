/*
 * Lifecycle states of a table, numbered 0 to 4 from Creating to Closed and serialized as those
 * integers.
 */
#pragma warning disable
namespace Weltador.Common
{

	
    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TableStatus
    {
        Creating = 0,
        Created = 1,
        ReadyToClose = 2,
        Closing = 3,
        Closed = 4,
    }

}
