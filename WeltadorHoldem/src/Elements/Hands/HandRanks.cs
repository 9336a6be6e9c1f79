/*
 * Maps hand hash codes to a numeric rank and to short and long descriptions, kept in two separate
 * sets of tables: one for hands that include community cards and one for hole cards alone. The
 * private constructor runs both load steps, and callers reach the shared instance through
 * GetInstance. Lookups choose a table set by whether the hand has any community cards, and return
 * 0 or "0" when a hash is not found. Reverse lookups search the full-hand description tables for
 * matching text and then read that hash's rank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltador.Holdem.Elements.Cards;

namespace Weltador.Holdem.Elements.Hands
{
    [Serializable]
    public sealed partial class HandRanks
    {
        /// <summary>
        /// Full-hand tables, all keyed by the same hand hash; AddHandRank writes all three
        /// together, so they hold the same keys.
        /// </summary>
        private readonly Dictionary<int, string> _shortDescriptionMap = new Dictionary<int, string>();
        private readonly Dictionary<int, string> _longDescriptionMap = new Dictionary<int, string>();
        private readonly Dictionary<int, int> _rankMap = new Dictionary<int, int>();

        /// <summary>
        /// Hole-card counterparts of the tables above, written only by AddHoleCardRank.
        /// </summary>
        private readonly Dictionary<int, string> _shortDescMapHoleCard = new Dictionary<int, string>();
        private readonly Dictionary<int, string> _longDescMapHoleCard = new Dictionary<int, string>();
        private readonly Dictionary<int, int> _rankMapHoleCard = new Dictionary<int, int>();

        private HandRanks()
        {
            // Both table sets are filled before any lookup, since this constructor is the only
            // place they are loaded.
            LoadHandRanks();
            LoadHoleCardHandRanks();
        }

        public static HandRanks GetInstance()
        {
            return _instance;
        }

        public int GetHandRank(Hand hand)
        {
            // A hand with no community cards is ranked from the hole-card table, not the full-hand
            // table.
            if (hand.GetCommunityCardCount() == 0)
            {
                int hole;
                return _rankMapHoleCard.TryGetValue(hand.HandHash, out hole) ? hole : 0;
            }

            int rank;
            return _rankMap.TryGetValue(hand.HandHash, out rank) ? rank : 0;
        }

        public int GetHandRank(ICollection<Card> cards)
        {
            // This overload always uses the full-hand table, whatever the card count; the suit
            // flag comes from whether every card shares a suit.
            int product = Weltador.Holdem.Elements.Hands.Hand.GetProduct(cards);
            int hashCode = Weltador.Holdem.Elements.Hands.Hand.GetHandHashCode(product, Weltador.Holdem.Elements.Hands.Hand.IsAllSameSuite(cards));
            int rank;
            return _rankMap.TryGetValue(hashCode, out rank) ? rank : 0;
        }

        public int GetHoleCardRank(ICollection<Card> cards)
        {
            int product = Weltador.Holdem.Elements.Hands.Hand.GetProduct(cards);
            // The suit flag is always false here, so the hash depends on the card product alone.
            int handHashCode = Weltador.Holdem.Elements.Hands.Hand.GetHandHashCode(product, false);
            int rank;
            return _rankMapHoleCard.TryGetValue(handHashCode, out rank) ? rank : 0;
        }

        public string GetShortDescription(Hand hand)
        {
            if (hand.GetCommunityCardCount() == 0)
            {
                string hole;
                // An unknown hash yields the text "0" rather than null.
                return _shortDescMapHoleCard.TryGetValue(hand.HandHash, out hole) ? _shortDescMapHoleCard[hand.HandHash] : "0";
            }

            string code;
            return _shortDescriptionMap.TryGetValue(hand.HandHash, out code) ? _shortDescriptionMap[hand.HandHash] : "0";
        }

        public string GetLongDescription(Hand hand)
        {
            if (hand.GetCommunityCardCount() == 0)
            {
                string hole;
                return _longDescMapHoleCard.TryGetValue(hand.HandHash, out hole) ? _longDescMapHoleCard[hand.HandHash] : "0";
            }

            string code;
            return _longDescriptionMap.TryGetValue(hand.HandHash, out code) ? _longDescriptionMap[hand.HandHash] : "0";
        }

        public int GetRankByShortDescription(string shortDescription)
        {
            // With no match, LastOrDefault gives a default pair whose key is 0, so the indexer
            // below throws unless hash 0 is loaded; with several matches, the last one in
            // enumeration order wins.
            int key = _shortDescriptionMap.ToList().LastOrDefault(s => s.Value == shortDescription).Key;
            return _rankMap[key];
        }

        public int GetRankByLongDescription(string longDescription)
        {
            int key = _longDescriptionMap.ToList().LastOrDefault(s => s.Value == longDescription).Key;
            return _rankMap[key];
        }

        private void AddHandRank(int handHash, int rank, string shortDescription, string longDescription)
        {
            // The indexer overwrites an existing entry, so a repeated hash keeps the last rank and
            // descriptions added.
            _rankMap[handHash] = rank;
            _shortDescriptionMap[handHash] = shortDescription;
            _longDescriptionMap[handHash] = longDescription;
        }

        private void AddHoleCardRank(int handHash, int rank, string shortDescription, string longDescription)
        {
            _rankMapHoleCard[handHash] = rank;
            _shortDescMapHoleCard[handHash] = shortDescription;
            _longDescMapHoleCard[handHash] = longDescription;
        }

        public int MinJackpotRank { get; set; }
        public int OmahaJackpotSecondConditionRank { get; set; }
    }
}
