/*
 * Causes for a table pause, serialized by protobuf-net as integers; None (zero) means no cause is
 * set.
 */
#pragma warning disable
namespace Weltador.Common
{

    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TablePauseType
    {
        None = 0,
        Admin = 1,
        WaitForRunning = 2,
        HandForHand = 3,
        Break = 4,
        WaitForNewRound = 5,
        Owner = 6,
    }

}
