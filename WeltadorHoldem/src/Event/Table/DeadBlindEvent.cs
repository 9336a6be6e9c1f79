/*
 * Table event recording the dead blind one player posts, holding the table id, the player and the
 * amount, and delivered through OnDeadBlind on the table listener.
 */
using System;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Table
{
    public class DeadBlindEvent : HoldemTableEvent
    {
        private readonly PlayerId _playerId;
        private readonly long _blindAmount;

        public DeadBlindEvent(Guid tableId, PlayerId playerId, long blindAmount)
        {
            TableId = tableId;
            _playerId = playerId;
            _blindAmount = blindAmount;
        }

        /// <summary>
        /// Leaves the player null and the amount 0.
        /// </summary>
        protected DeadBlindEvent() : base()
        {
            _playerId = null;
            _blindAmount = 0;
        }

        public PlayerId PlayerId
        {
            get { return _playerId; }
        }

        public long Amount
        {
            get { return _blindAmount; }
        }

        public override String ToString()
        {
            // Prints the raw chip amount after the player id.
            return PlayerId + " bets the dead blind of " + Amount + " chips.";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnDeadBlind(this);
        }
    }
}
