/*
 * Seating stages of a tourney with implicit values 0 to 7 in listed order, so adding a member
 * mid-list renumbers the members after it.
 */
#pragma warning disable
namespace Weltador.Common
{
	  

	
    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TourneySeatingStatus
    {
        None,
        Waiting,
        CreatingTable,
        SeatingNewPlayers,
        SeatingComplete,
        ImmigratingTable,
        AwardingTable,
        ClosingTable,
    }
}
