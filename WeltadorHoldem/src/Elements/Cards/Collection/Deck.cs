using System.Collections.Generic;
using System.Security.Cryptography;

namespace Weltador.Holdem.Elements.Cards.Collection
{
    /// <summary>
    /// The 52 cards in a fixed array; positions before the top card index are taken out, the
    /// rest are left in the deck.
    /// </summary>
    public class Deck
    {
        private readonly Card[] _cards = new Card[52];
        private int _top;

        private Deck()
        {
            for (var i = 0; i < _cards.Length; i++)
                _cards[i] = Card.FromOrdinal(i);
        }

        /// <summary>
        /// A deck shuffled (Fisher-Yates) with the cryptographic random number generator.
        /// </summary>
        public static Deck CreateTruelyRandomDeck()
        {
            var deck = new Deck();
            for (var i = deck._cards.Length - 1; i > 0; i--)
                deck.Swap(i, RandomNumberGenerator.GetInt32(i + 1));
            return deck;
        }

        /// <summary>
        /// Moves each given card still in the deck to the top card index and steps past it.
        /// </summary>
        public void RemoveCards(List<Card> cards)
        {
            foreach (var card in cards)
            {
                var position = System.Array.IndexOf(_cards, card, _top);
                if (position >= 0)
                    Swap(position, _top++);
            }
        }

        public int CardsLeft()
        {
            return _cards.Length - _top;
        }

        public int GetTopCardIndex()
        {
            return _top;
        }

        public Card GetCard(int absolutePosition)
        {
            return _cards[absolutePosition];
        }

        private void Swap(int a, int b)
        {
            var card = _cards[a];
            _cards[a] = _cards[b];
            _cards[b] = card;
        }
    }
}
