/*
 * Table event recording a fee charged to one player, holding the table id, the player and the
 * amount, and delivered through OnFee on the table listener.
 */
using System;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Table
{
    public class FeeEvent : HoldemTableEvent
    {
        private readonly long _amount;
        private readonly PlayerId _playerId;

        public FeeEvent(Guid tableId, PlayerId playerId, long amount)
        {
            TableId = tableId;
            _playerId = playerId;
            _amount = amount;
        }

        /// <summary>
        /// Leaves the player null and the amount 0.
        /// </summary>
        protected FeeEvent() : base()
        {
            _playerId = null;
            _amount = 0;
        }

        public PlayerId PlayerId { get { return _playerId; } }

        public long Amount
        {
            get { return _amount; }
        }

        public override String ToString()
        {
            return PlayerId + " pays a fee of " + Amount + " chips.";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnFee(this);
        }
    }
}
