/*
 * Immutable showdown result for one player: the cards of the best hand, the pocket cards and the
 * hand description, or none of these when the player mucked.
 */
using System;
using System.Collections.Generic;
using Weltador.Holdem.Elements.Cards;

namespace Weltador.Holdem.Elements.Player
{
	[Serializable]
	public class ShowdownPlayer : Player
	{
		private readonly List<Card> _cards;
		private readonly string _description;
        private readonly List<Card> _handCards;

	    public ShowdownPlayer(Player player, IEnumerable<Card> cards, IEnumerable<Card> handCards, string description)
			: base(player)
		{
			// Null cards mean a muck and leave all three fields null. When cards is not null,
			// handCards must not be null either, because the List constructor throws on null.
			if (cards == null)
			{
				return;
			}
			_handCards = new List<Card>(handCards);
			_cards = new List<Card>(cards);
			_description = description;
		}

		protected ShowdownPlayer() { }
		
		public ICollection<Card> AllCards
		{
			get
			{
				// Returns a copy, so callers cannot change the stored cards; after a muck it is an
				// empty list.
				return _cards == null ? new List<Card>() : new List<Card>(_cards);
			}
		}

		public HashSet<Card> HandCards
		{
			get
			{
				var hands = new HashSet<Card>();
				if (_handCards != null)
					foreach (var card in _handCards)
						hands.Add(card);

				return hands;
			}
		}

		public string HandDescription
		{
			get
			{
				return _description;
			}
		}

		public override string ToString()
		{
			if (_cards == null)
			{
				return Id + " mucks";
			}
			else
			{
				return Id + " has a " + _description;
			}
		}
	}
}
