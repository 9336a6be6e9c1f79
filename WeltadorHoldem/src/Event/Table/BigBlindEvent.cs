/*
 * Table event recording the big blind one player posts, holding the table id, the player and the
 * amount, and delivered through OnBigBlind on the table listener.
 */
using System;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Table
{
    public class BigBlindEvent : HoldemTableEvent
    {
        private readonly long _amount;
        private readonly PlayerId _playerId;

        public BigBlindEvent(Guid tableId, PlayerId playerId, long amount)
        {
            TableId = tableId;
            _playerId = playerId;
            _amount = amount;
        }

        /// <summary>
        /// Leaves the player null and the amount 0.
        /// </summary>
        protected BigBlindEvent() : base()
        {
            _playerId = null;
            _amount = 0;
        }

        public PlayerId PlayerId
        {
            get { return _playerId; }
        }

        public long Amount
        {
            get { return _amount; }
        }

        public override String ToString()
        {
            // Prints the raw chip amount after the player id.
            return PlayerId + " bets the big blind of " + Amount + " chips.";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnBigBlind(this);
        }
    }
}
