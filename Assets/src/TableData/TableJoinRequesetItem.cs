/*
 * Carries what the client needs to join or observe a table: the lobby table entry, join type and
 * seat, tournament flags, and connection details.
 */
using System;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using TableForLobby = Norsatix.Services.Protocol.GameTable.TableForLobby;

namespace Assets.TableData
{
    public class TableJoinRequesetItem
    {
		public string TableName { get; set; }
		public JoinGameType JoinGameType;
		public int SeatIndex; //< Only for CashGame.

		public TableForLobby TableForLobby { get; set; }
	    /// <summary>
	    /// TableId, JoinTableType, IsTourney and ToString all read TableForLobby, so it must be set
	    /// before any of them is used.
	    /// </summary>
	    public Guid TableId
	    {
            get { return TableForLobby.Id; }
	    }
	    public TableType JoinTableType { get { return TableForLobby.TableType; } }

        public Guid TourneyId { get; set; } // 참가할 TorneyId

        public bool IsOpenBuyin { get; set; }

        public Guid FromTableId { get; set; }

        public bool IsTourney
	    {
	        // A table counts as a tourney by its type's Category alone, whatever TourneyId holds.
	        get { return TableForLobby.TableType.Category.Equals(TableInformationType.Tourney); }
	    }

        public bool IsTourneyStart { get; set; }

        public bool IsImmigration { get; set; }

        public bool IsTourneyObserver { get; set; }

        public bool IsRecovery { get; set; }
		public string IpAddress;
		public int Port;

		public string Token;

        public override string ToString() {
		    return TableId.ToString();
        }
    }
}
