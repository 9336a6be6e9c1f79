/*
 * Immutable record of one payout: the player, the chips gained, the balance afterwards, the pot
 * index, the run stage and any jackpot amount. Equality and hashing use only the player, so
 * records for the same player from different pots or runs are equal.
 */
using System;

namespace Weltador.Holdem.Elements.Player
{
	[Serializable]
	public class Winner
	{
		private readonly long _gainedAmount;

		private readonly long _finalBalance;

		private readonly Player _player;

	    private readonly int _potIndex;
		
	    private readonly long _jackpotAmount;

        private readonly int _runStage;

	    public Winner(Player player, long gainedAmount, long finalBalance, int potIndex, int runStage, long jackpotAmount)
		{
			_player = player;
			_gainedAmount = gainedAmount;
			_finalBalance = finalBalance;
		    _potIndex = potIndex;
			_runStage = runStage;
		    _jackpotAmount = jackpotAmount;
		}

        /// <summary>
        /// Leaves all fields at their defaults for subclasses.
        /// </summary>
        protected Winner() { }

		public long GainedAmount { get { return _gainedAmount; } }

        public long FinalBalance { get { return _finalBalance; } }

        public long JackpotAmount { get { return _jackpotAmount; } }

        public Player Player { get { return _player; } }

        public override string ToString()
		{
			return _player + " has gained " + _gainedAmount + " chips.";
		}

		/// <summary>
		/// Gives 31 plus the player's hash; Player hashes by id, so the value is the same for one
		/// player across all records.
		/// </summary>
		public override int GetHashCode()
		{
			int prime = 31;
			int result = 1;
			result = prime * result + ((_player == null) ? 0 : _player.GetHashCode());
			return result;
		}

		public int PotIndex { get { return _potIndex; } }

        public int RunStage { get { return _runStage; } }
		
		public override bool Equals(object obj)
		{
			if (this == obj)
				return true;
			if (obj == null)
				return false;
			if (!(obj is Winner))
				return false;
			Winner other = (Winner)obj;
			if (_player == null) {
				if (other._player != null)
					return false;
			} else if (!_player.Equals(other._player))
				return false;
			return true;
		}
	}
}
