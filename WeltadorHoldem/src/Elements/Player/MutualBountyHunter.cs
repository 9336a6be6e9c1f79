/*
 * Plain settable holders that group a hunter MutualBountyPlayer with a list of hunted ones, each
 * recording player, seat index and values before and after the bounty.
 */
using System.Collections.Generic;

namespace Weltador.Holdem.Elements.Player
{
	public class MutualBountyHunter
	{
		public MutualBountyPlayer Hunter { get; set; }
		public List<MutualBountyPlayer> HuntedPlayers = new List<MutualBountyPlayer>();
	}

	public class MutualBountyPlayer
	{
		public Player Player { get; set; }
		public int SeatIndex { get; set; }
		public long BeforeBounty { get; set; }
		public long AfterBounty { get; set; }
	}
}
