/*
 * Table event for an uncalled bet handed back to a player, holding the table id, the player's id
 * and name and the amount. Dispatch calls OnBetReturn on the table listener.
 */
using System;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;
using Weltador.Holdem.Utility;

namespace Weltador.Holdem.Event.Table
{
    public class BetReturnEvent : HoldemTableEvent
    {
        private readonly PlayerId _playerId;
        private readonly String _playerName;
        private readonly long _amount;

        public BetReturnEvent(Guid tableId, PlayerId playerId, String playerName, long amount)
        {
            TableId = tableId;
            _playerId = playerId;
            _playerName = playerName;
            _amount = amount;
        }

        /// <summary>
        /// Leaves the player and name null and the amount 0.
        /// </summary>
        protected BetReturnEvent() : base()
        {
            _playerId = null;
            _amount = 0;
        }

        public PlayerId PlayerId { get { return _playerId; }}

        public String PlayerName { get { return _playerName; }}

        public long Amount
        {
            get { return _amount; }
        }

        public override String ToString()
        {
            return "uncalled bet " + Utility.Utility.ToDollars(Amount) + " returned to " + PlayerId;
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnBetReturn(this);
        }
    }
}
