/*
 * Table event for a bet, holding the acting player's id and name, the amount and whether the bet
 * puts the player all-in. It is delivered through OnBet on the table listener.
 */
using System;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Table {
    public class BetEvent : HoldemTableEvent {
        private readonly PlayerId _playerId;
        private readonly String _playerName;
        private readonly long _amount;
        /// <summary>
        /// The false initializer is overwritten by the public constructor and kept by the protected
        /// one.
        /// </summary>
        private readonly bool _isAllIn = false;

        public BetEvent(Guid tableId, PlayerId playerId, String playerName, long amount, bool isAllIn) {
            TableId = tableId;
            _playerId = playerId;
            _playerName = playerName;
            _amount = amount;
            _isAllIn = isAllIn;
        }

        /// <summary>
        /// Leaves the player and name null and the amount 0.
        /// </summary>
        protected BetEvent() : base() {
            _playerId = null;
            _amount = 0;
        }

        public PlayerId PlayerId { get { return _playerId; } }

        public String PlayerName { get { return _playerName; } }

        public long Amount { get { return _amount; } }

        public bool IsAllIn { get { return _isAllIn; } }

        /// <summary>
        /// The text uses the id, not the name.
        /// </summary>
        public override String ToString() {
            return _playerId + " bets " + Amount + " chips.";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener) {
            holdemTableListener.OnBet(this);
        }
    }
}
