/*
 * Holds a picture of one hold'em table: its seated players, whether a hand is playing, its
 * configuration, and, when known, the pots, dealer, community cards and current round. Players and
 * community cards are copied into lists the snapshot creates. The other values are kept as the
 * references passed in. The short constructor chains into the full one with nulls, which leaves no
 * pots, dealer or round and an empty card list.
 */
using System.Collections.Generic;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Chips;
using Weltador.Holdem.Elements.Player;

namespace Weltador.Holdem.Elements.Table {
    public class HoldemTableSnapshot : Table {

        private readonly List<Card> _communityCards;
        private readonly SeatedPlayer _dealer;
        private readonly List<SeatedPlayer> _players;
        private readonly bool _playing;
        private readonly Pots _pots;
        private readonly TableConfiguration _property;
        private readonly Round _round;

        public HoldemTableSnapshot(TableId id, string name, IEnumerable<SeatedPlayer> players, bool playing, TableConfiguration property, Pots pots, SeatedPlayer dealer, IEnumerable<Card> communityCards, Round round) : base(id, name)
        {
            // Copying into a new list means later changes to the caller's sequence do not reach
            // the snapshot; a null players sequence makes AddRange throw ArgumentNullException.
            _players = new List<SeatedPlayer>();
            _players.AddRange(players);
            _playing = playing;
            _property = property;
            _pots = pots;
            _dealer = dealer;
            _communityCards = new List<Card>();
            // Null community cards, as passed by the short constructor, leave the list empty
            // rather than null.
            if (communityCards != null) 
            {
				_communityCards.AddRange(communityCards);
            }
            _round = round;
        }

	    public HoldemTableSnapshot(TableId id, string name, IEnumerable<SeatedPlayer> players, bool playing, TableConfiguration property)
	        : this(id, name, players, playing, property, null, null, null, null)
	    {
	         
	    }

        public IList<SeatedPlayer> Players { get { return _players; } }

        public int NbPlayers { get { return _players.Count; } }

        public bool IsPlaying { get { return _playing; } }

        public TableConfiguration TableConfiguration { get { return _property; } }

        public Pots Pots { get { return _pots; } }

        public SeatedPlayer Dealer { get { return _dealer; } }

        public IList<Card> CommunityCards { get { return _communityCards; } }
        public Round Round  { get { return _round; } }

        /// <summary>
        /// Leaves every field null and IsPlaying false; with _players null, reading NbPlayers
        /// throws NullReferenceException.
        /// </summary>
        protected HoldemTableSnapshot()
        {
            _players = null;
            _playing = false;
            _property = null;
            _pots = null;
            _dealer = null;
            _communityCards = null;
            _round = null;
        }

    }
}
