/*
 * Pause states of a table, including wait states between Unpaused and Paused while synchronization
 * is pending.
 */
#pragma warning disable
namespace Weltador.Common
{
    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TablePauseState
    {
        Unpaused = 0,
        WaitForUnpauseSynchronization = 1,
        Paused = 2,
        WaitForPauseSynchronization = 3,
    }

}
