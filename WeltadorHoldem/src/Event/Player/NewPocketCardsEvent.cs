/*
 * Player event announcing the pocket cards dealt to one player, holding the table id and the
 * player's id and name, and delivered through OnNewPocketCards on the player listener.
 */
using System;
using System.Collections.Generic;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Player
{
    [Serializable]
    public class NewPocketCardsEvent : HoldemPlayerEvent
    {
        private readonly string _playerName;
        private readonly HashSet<Card> _pocketCards;
        /// <summary>
        /// The -1 id remains only when the protected constructor runs; the public one overwrites
        /// it.
        /// </summary>
        private readonly PlayerId _playerId = new PlayerId(-1);

        public NewPocketCardsEvent(Guid tableId, PlayerId playerId, string playerName, IEnumerable<Card> pocketCards)
        {
            TableId = tableId;
            _playerId = playerId;
            _playerName = playerName;
            // Copying into a HashSet detaches the event from the caller's sequence and keeps one
            // copy of equal cards.
            _pocketCards = new HashSet<Card>(pocketCards);
        }

        protected NewPocketCardsEvent()
        {
            _pocketCards = null;
        }

        public PlayerId PlayerId
        {
            get { return _playerId; }
        }

        public string PlayerName
        {
            get { return _playerName; }
        }

        /// <summary>
        /// Returns a new set on each call, so callers cannot change the stored cards.
        /// </summary>
        public HashSet<Card> GetPocketCards()
        {
            return new HashSet<Card>(_pocketCards);
        }

        public override String ToString()
        {
            var result = _playerId + "received new pocket cards: ";

            foreach (Card card in GetPocketCards())
            {
                result += card;
                result += ", ";
            }

            // Trims the trailing ", " and ends with a period; cards A and B give "...A, B." in the
            // set's enumeration order.
            return result.Substring(0, result.Length - 2) + ".";
        }

        public override void Dispatch(IHoldemPlayerListener holdemPlayerListener)
        {
            holdemPlayerListener.OnNewPocketCards(this);
        }
    }
}
