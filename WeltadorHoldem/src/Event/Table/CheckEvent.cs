/*
 * Table event recording a player's check by id and name, delivered through OnCheck on the table
 * listener.
 */
using System;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Table
{
    public class CheckEvent : HoldemTableEvent
    {
        private readonly PlayerId _playerId;
        private readonly String _playerName;

        public CheckEvent(Guid tableId, PlayerId playerId, String playerName)
        {
            TableId = tableId;
            _playerId = playerId;
            _playerName = playerName;
        }

        /// <summary>
        /// Sets only the player to null; the name is also null by default.
        /// </summary>
        protected CheckEvent() : base()
        {
            _playerId = null;
        }

        public PlayerId PlayerId { get { return _playerId; } }
        public String PlayerName { get { return _playerName; } }

        public override String ToString()
        {
            // The text uses the id; the name is only exposed through PlayerName.
            return PlayerId + " checks.";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnCheck(this);
        }
    }
}
