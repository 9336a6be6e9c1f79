/*
 * Alert kinds for leaving a table, serialized by protobuf-net as integers; plain LeaveTable is
 * zero and the others name a cause in their suffix.
 */
#pragma warning disable
namespace Weltador.Common
{

    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TableAlertMessageType
    {
        LeaveTable = 0,
        LeaveTableByAllIn = 1,
        LeaveTableByLess2BB = 2,
        LeaveTableByReject = 3,
        LeaveTableByOneNotAnswer = 4,
        LeaveTableByAllNotAnswer = 5,
    }

}
