/*
 * Immutable record of which player, in which seat, receives how large a jackpot amount.
 */
namespace Weltador.Holdem.Elements.Player
{
    public class JackpotRecipient
    {
        private readonly int _seatIndex;
        private readonly long _jackPotAmount;
        private readonly Player _player;

        /// <summary>
        /// Seat index and amount are stored as given; nothing here checks them against the player.
        /// </summary>
        public JackpotRecipient(Player player, int seatIndex, long jackpotAmount)
        {
            _player = player;
            _seatIndex = seatIndex;
            _jackPotAmount = jackpotAmount;
        }

        public Player Player { get { return _player; } }
        public int SeatIndex { get { return _seatIndex; } }
        public long JackpotAmount { get { return _jackPotAmount; } }
    }
}
