/*
 * Collects the chips a seated player wins in a pile that starts empty and moves them into the
 * player's stack on request. SavedWinner reads the stack at the moment it is called, so reading it
 * before or after TransferGainedChipsToPlayer gives different final balances. It also sets pot
 * index, run stage and jackpot to 0.
 */
namespace Weltador.Holdem.Elements.Player
{
	public class MutableWinner
	{
		private readonly MutableSeatedPlayer _winner;
		private readonly Chips.Chips _chips = new Chips.Chips();

        public MutableWinner(MutableSeatedPlayer winner)
		{
			_winner = winner;
		}

		public bool HasGainedChips
		{
			get { return _chips.Value > 0; }
		}

		public Winner SavedWinner
		{
			get { return new Winner(_winner.Snapshot, _chips.Value, _winner.Snapshot.StackValue, 0, 0, 0); }
		}

		public Chips.Chips GainedChipsPile
		{
			get { return _chips; }
		}

		public void TransferGainedChipsToPlayer()
		{
            _chips.TransferAllChipsTo(_winner.Stack);
		}

		public override string ToString()
		{
			return _winner + " has gained " + _chips + ".";
		}
	}
}
