/*
 * Three block states, which protobuf-net serializes as their integer values 0, 1 and 2.
 */
#pragma warning disable
namespace Weltador.Common
{

    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum SecurityBlockState
    {
        Unblock = 0,
        Blocked = 1,
        Investigating = 2,
    }

}
