#pragma warning disable
namespace Weltador.Common
{
	  

    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TourneyBreakState
    {
        /// <summary>
        /// Zero means no break is in progress.
        /// </summary>
        None = 0,
        Paused = 1,
        WaitForPauseSynchronization = 2,
    }

}
