/*
 * Table event recording a fold by one player's id and name, delivered through OnFold on the table
 * listener.
 */
using System;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Table
{
    public class FoldEvent : HoldemTableEvent
    {
        private readonly PlayerId _playerId;
        private readonly String _playerName;

        public FoldEvent(Guid tableId, PlayerId playerId, String playerName)
        {
            TableId = tableId;
            _playerId = playerId;
            _playerName = playerName;
        }

        /// <summary>
        /// Sets only the player to null; the name is also null by default.
        /// </summary>
        protected FoldEvent() : base()
        {
            _playerId = null;
        }

        public PlayerId PlayerId { get { return _playerId; } }

        public String PlayerName { get { return _playerName; } }

        public override String ToString()
        {
            // The text uses the id, not the name.
            return _playerId + " folds.";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnFold(this);
        }
    }

   
}
