/*
 * Table event recording one player's ante, holding the table id, the player, the amount and an
 * EndEvent flag. Dispatch calls OnAnte on the table listener that HoldemTableEvent takes from the
 * tree.
 */
using System;
using Weltador.Holdem.Elements.Chips;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Table
{
    public class AnteEvent : HoldemTableEvent
    {
        private readonly PlayerId _playerId;
        private readonly long _blindAmount;
        private readonly bool _endEvent;

        /// <summary>
        /// endEvent defaults to false when omitted.
        /// </summary>
        public AnteEvent(Guid tableId, PlayerId playerId, long blindAmount, bool endEvent = false)
        {
            TableId = tableId;
            _playerId = playerId;
            _blindAmount = blindAmount;
            _endEvent = endEvent;
        }

        /// <summary>
        /// Leaves the player null, the amount 0 and EndEvent false.
        /// </summary>
        protected AnteEvent() : base()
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

        public bool EndEvent
        {
            get { return _endEvent; }
        }

        /// <summary>
        /// Prints the raw chip amount after the player id.
        /// </summary>
        public override String ToString()
        {
            return PlayerId + " bets the ante of " + Amount + " chips.";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnAnte(this);
        }
    }
}
