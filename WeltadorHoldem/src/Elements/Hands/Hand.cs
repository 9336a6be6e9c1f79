using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Utility;

namespace Weltador.Holdem.Elements.Hands
{
    [Serializable]
    public class Hand : IComparable<Hand>
    {
        private const int HoleCardCountInBestFive = 2;

        private readonly ICollection<Card> _cards;
        public static readonly int MAX_CARDS = 9;
        public readonly int HandHash;

        private readonly int _holeCardCount;

        /// <summary>
        /// Same shape as a Java-style hash of (bool, int): 31*(31+1231)+product for a flush, 1237
        /// otherwise. Card order does not matter because the product is order-free.
        /// </summary>
        public static int GetHandHashCode(int product, bool isFlush)
        {
            var result = 1;
            result = 31*result + (isFlush ? 1231 : 1237);
            result = 31*result + product;
            return result;
        }

        /// <summary>
        /// Multiplies each card's rank prime, so the product identifies the multiset of ranks
        /// regardless of order or suit; null gives 0. Large hands can overflow int and wrap
        /// silently.
        /// </summary>
        public static int GetProduct(ICollection<Card> cards)
        {
            return cards != null
                ? cards.Aggregate(1, (current, card) => current*card.Rank.Prime)
                : 0;
        }

        /// <summary>
        /// Throws on an empty collection because First() needs at least one card.
        /// </summary>
        public static bool TryGetSameSuite(ICollection<Card> cards, out Suit outSuit)
        {
            var firstCard = cards.First();
            if (cards.All(e => e.SuitOrdinal == firstCard.SuitOrdinal))
            {
                outSuit = firstCard.Suit;
                return true;
            }
            outSuit = null;
            return false;
        }

        /// <summary>
        /// An empty collection counts as same-suited.
        /// </summary>
        public static bool IsAllSameSuite(ICollection<Card> cards)
        {
            Suit suiteCheck = null;
            foreach (var card in cards)
            {
                if (suiteCheck == null)
                {
                    suiteCheck = card.Suit;
                }
                else
                {
                    if (!suiteCheck.Equals(card.Suit))
                        return false;
                }
            }
            return true;
        }

        public Hand(int holeCardCount)
        {
            _cards = new List<Card>();
            HandHash = GetHandHashCode(1, false);
            _holeCardCount = holeCardCount;
        }

        public Hand(ICollection<Card> cardCollection, int holeCardCount)
        {
            if (cardCollection == null)
            {
                throw new NullReferenceException("cardCollection_is_null");
            }
            if (MAX_CARDS < cardCollection.Count)
            {
                throw new ArgumentException(string.Format("Max number of cards reached : {0} ({1})",
                                                          cardCollection.Count,
                                                          string.Join(" ", cardCollection.Select(e => e.ToString()).ToArray())));
            }
            _cards = new List<Card>(cardCollection);
            // Flush only counts with five or more cards, so a short same-suited hand hashes as a
            // non-flush.
            HandHash = GetHandHashCode(Product, cardCollection.Count >= 5 && IsAllSameSuite());
            _holeCardCount = holeCardCount;
        }

        private int Product
        {
            get { return GetProduct(_cards); }
        }

        public int Rank
        {
            get { return HandRanks.GetInstance().GetHandRank(this); }
        }

        public string Description
        {
            get { return HandRanks.GetInstance().GetLongDescription(this); }
        }

        public string ShortDescription
        {
            get { return HandRanks.GetInstance().GetShortDescription(this); }
        }

        /// <summary>
        /// The category code of the best five cards (RF, SF, 4K, FH, F, S, 3K, 2P, 1P, HC), or of
        /// the hole cards alone; a string-table key.
        /// </summary>
        public string RankString()
        {
            return (_cards.Count > 5 ? GetBestFive() : this).ShortDescription;
        }

        public bool IsFull
        {
            get { return (_cards.Count == MAX_CARDS); }
        }

        /// <summary>
        /// Qualifies only if the best five ranks at or better than minJackpotRank (lower is better)
        /// and exactly two of the player's hole cards, the last cards in the list, appear in that
        /// best five.
        /// </summary>
        public bool IsJackpotHand(int minJackpotRank, out Hand bestHand)
        {
            bestHand = GetBestFive();
            if (minJackpotRank < bestHand.Rank) 
                return false;

            var bestCards = bestHand.GetCards();
            var intersection = GetCards()
                .Reverse()
                .Take(_holeCardCount)
                .ToList();

            // Requires exactly two matches, so in a four-hole game a best five using two hole
            // cards qualifies while other counts do not.
            return (2 == intersection.Count(playerCard => bestCards.Any(c => c.Equals(playerCard))));
        }

        /// <summary>
        /// Reversed comparison: a lower best-five rank means a stronger hand, so the stronger hand
        /// sorts as greater. Needs at least five cards.
        /// </summary>
        public int CompareTo(Hand other)
        {
            var compare = GetBestFiveRank();
            return other.GetBestFiveRank().CompareTo(compare);
        }

        public Hand Add(Card card)
        {
            var cards = GetCards();
            // GetCards returns a copy, so the check and Add never change this hand; a new Hand is
            // returned.
            if (cards.Count >= MAX_CARDS)
            {
                throw new ArgumentException("Max number of cards reached.");
            }
            cards.Add(card);
            return new Hand(cards, _holeCardCount);
        }

        public bool Contains(Card card)
        {
            return _cards.Contains(card);
        }

        public bool Contains(Card[] array)
        {
            return array.Any(card => _cards.Contains(card));
        }

        public Card GetHighestRankCard()
        {
            Card highest = null;
            foreach (var card in _cards)
            {
                // Only a strictly greater card replaces the current one, so the first of
                // equal-ranked cards is kept.
                if (highest == null || (card.CompareTo(highest) == 1))
                {
                    highest = card;
                }
            }
            return highest;
        }

        public ICollection<Card> GetCards()
        {
            return new List<Card>(_cards);
        }

        private bool IsAllSameSuite()
        {
            return IsAllSameSuite(_cards);
        }

        public IEnumerator<Card> GetEnumerator()
        {
            return _cards.GetEnumerator();
        }

        public Hand RemoveCard(Card card)
        {
            var cards = GetCards();
            if (cards.Remove(card))
            {
                return new Hand(cards, _holeCardCount);
            }
            throw new ArgumentException("Unknown card");
        }

        public int Size()
        {
            return _cards.Count;
        }

        public override string ToString()
        {
            var result = "";
            // Below five cards GetBestFive would throw, so the description is only added for five
            // or more.
            if (_cards.Count >= 5)
            {
                var bestHand = GetBestFive();
                result = bestHand.Description;
                result += ": ";
            }

            return _cards.Aggregate(result, (current, card) => current + card.ToString() + " ");
        }

        public override int GetHashCode()
        {
            var result = 1;
            result = 31*result + HandHash;
            return result;
        }

        /// <summary>
        /// Equality uses HandHash only, so hands with the same ranks and flush state are equal even
        /// with different suits or card order.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            if (obj == null)
                return false;
            if (GetType() != obj.GetType())
                return false;
            var other = (Hand) obj;
            return HandHash == other.HandHash;
        }

        public Hand GetBestFive()
        {
            var pairResult = GetBestFiveWithRank();
            return pairResult.Left;
        }

        public int GetBestFiveRank()
        {
            var pairResult = GetBestFiveWithRank();
            return pairResult.Right;
        }

        /// <summary>
        /// Reduces a five-card hand to only the cards that make its pair, two pair, trips or quads;
        /// other categories return the hand unchanged. A two-card hand returns itself.
        /// </summary>
        public Hand GetRankHand()
        {
            if (_cards.Count == HoleCardCountInBestFive)
            {
                return this;
            }
            if (_cards.Count != 5)
            {
                throw new ArgumentException("Invalid card count");
            }
            var shortDescription = HandRanks.GetInstance().GetShortDescription(this);
            ICollection<Card> arr = new Collection<Card>();
            ICollection<Card> restCards = new Collection<Card>();

            if (shortDescription.Equals("1P"))
            {
                foreach (var card in _cards)
                {
                    // restCards holds cards already seen, so a match means this card completes a
                    // same-rank group.
                    var dupe = restCards.FirstOrDefault(e => e.RankOrdinal == card.RankOrdinal);
                    if (dupe != null)
                    {
                        arr.Add(dupe);
                        arr.Add(card);
                        return new Hand(arr.ToList(), _holeCardCount);
                    }
                    restCards.Add(card);
                }
            }
            else if (shortDescription.Equals("2P"))
            {
                foreach (var card in _cards)
                {
                    var dupe = restCards.FirstOrDefault(e => e.RankOrdinal == card.RankOrdinal);
                    if (dupe != null)
                    {
                        arr.Add(dupe);
                        arr.Add(card);
                        if (arr.Count == 4)
                        {
                            return new Hand(arr.ToList(), _holeCardCount);
                        }
                    }
                    restCards.Add(card);
                }
            }
            else if (shortDescription.Equals("3K"))
            {
                foreach (var card in _cards)
                {
                    var dupe = restCards.FirstOrDefault(e => e.RankOrdinal == card.RankOrdinal);
                    if (dupe != null)
                    {
                        // The first match adds both cards; later matches of that rank add only the
                        // new card, giving 3 for trips or 4 for quads.
                        if (arr.Count == 0)
                        {
                            arr.Add(dupe);
                        }
                        arr.Add(card);
                        if (arr.Count == 3)
                        {
                            return new Hand(arr.ToList(), _holeCardCount);
                        }
                    }
                    restCards.Add(card);
                }
            }
            else if (shortDescription.Equals("4K"))
            {
                foreach (var card in _cards)
                {
                    var dupe = restCards.FirstOrDefault(e => e.RankOrdinal == card.RankOrdinal);
                    if (dupe != null)
                    {
                        if (arr.Count == 0)
                        {
                            arr.Add(dupe);
                        }
                        arr.Add(card);
                        if (arr.Count == 4)
                        {
                            return new Hand(arr.ToList(), _holeCardCount);
                        }
                    }
                    restCards.Add(card);
                }
            }
            return this;
        }

        /// <summary>
        /// Two or five cards return as is, more than five returns the best five; four cards are
        /// only allowed as four hole cards, where the strongest two-card starting pair is chosen.
        /// </summary>
        public Hand GetBestHand()
        {
            if ((_cards.Count == 5) ||
                (_cards.Count == HoleCardCountInBestFive))
            {
                return this;
            }
            if ((_cards.Count > 5))
            {
                return GetBestFiveWithRank().Left;
            }

            var minRank = int.MaxValue;
            ICollection<Card> minCards = null;

            if (_holeCardCount != 4 ||
                _cards.Count != 4) {
                throw new ArgumentException("Invalid card count");
            }

            // For Omaha64 AKQQ selection
            var list = GetCards().ToList();
            ICollection<Card> cards = new Collection<Card>();
            foreach (var a in list)
            {
                foreach (var b in list)
                {
                    if (a.CompareTo(b) < 0)
                    {
                        cards.Clear();
                        cards.Add(a);
                        cards.Add(b);

                        // As with hand ranks, lower hole-card rank values are stronger.
                        var rank = HandRanks.GetInstance().GetHoleCardRank(cards);
                        if (rank < minRank)
                        {
                            minRank = rank;
                            minCards = cards.ToList();
                        }
                    }
                }
            }

            return new Hand(minCards, HoleCardCountInBestFive); ;
        }

        /// <summary>
        /// Assumes every hole card is already in the hand; otherwise the count is too low or
        /// negative.
        /// </summary>
        public int GetCommunityCardCount()
        {
            return _cards.Count - _holeCardCount;
        }

        public Pair<Hand, int> GetBestFiveWithRank()
        {
            if (_cards.Count < 5)
            {
                throw new ArgumentException("Not enough card");
            }

            if (_cards.Count == 5)
            {
                return new Pair<Hand, int>(this, Rank);
            }

            var minRank = int.MaxValue;
            ICollection<Card> minCards = null;

            // With four hole cards the best five must use exactly two hole and three community
            // cards, so every 2-of-hole times 3-of-community combination is ranked: 6 x 10 = 60
            // hands for a full board.
            if (_holeCardCount == 4)
            {
                // Omaha64 = HoleCard 4 ( Two hole + three community )
                var cardsCount = GetCommunityCardCount();
                // Hole cards are taken from the end of the card list, so cards must be added
                // community first and hole cards last; reversing makes the last card added the
                // first hole card.
                var holeCards = GetCards().Reverse().Take(_holeCardCount).ToList();
                // Community cards are the first (count - holeCardCount) cards; with 9 cards and 4
                // hole cards that is 5 community cards.
                var commCards = GetCards().Take(cardsCount).ToList();

                ICollection<Card> twin = new Collection<Card>();
                foreach (var p1 in holeCards)
                {
                    twin.Clear();
                    foreach (var p2 in holeCards)
                    {
                        // CompareTo < 0 picks each unordered pair once; if two cards compare equal
                        // they are never paired together.
                        if (p1.CompareTo(p2) < 0)
                        {
                            twin.Add(p1);
                            twin.Add(p2);
                            foreach (var c1 in commCards)
                            {
                                foreach (var c2 in commCards)
                                {
                                    if (c1.CompareTo(c2) < 0)
                                    {
                                        foreach (var c3 in commCards)
                                        {
                                            if (c2.CompareTo(c3) < 0)
                                            {
                                                twin.Add(c1);
                                                twin.Add(c2);
                                                twin.Add(c3);
                                                var rank = HandRanks.GetInstance().GetHandRank(twin);

                                                // Lower rank values are better hands; the first
                                                // combination reaching the lowest value wins ties.
                                                if (rank < minRank)
                                                {
                                                    minRank = rank;
                                                    minCards = twin.ToList();
                                                }

                                                // The three community cards are removed after each
                                                // trial so twin always returns to holding just the
                                                // two hole cards before the next triple.
                                                twin.Remove(c1);
                                                twin.Remove(c2);
                                                twin.Remove(c3);
                                            }
                                        }
                                    }
                                }
                            }
                            twin.Remove(p1);
                            twin.Remove(p2);
                        }
                    }
                }

                return new Pair<Hand, int>(new Hand(minCards, _holeCardCount), minRank);
            }

            // Seven cards: dropping every pair of two cards leaves each 5-card subset, 21 in all.
            if (_cards.Count == 7)
            {
                // If this is a HoldEm Hand of seven cards, prepare by removing the necessary cards
                foreach (var removeCard1 in _cards)
                {
                    foreach (var removeCard2 in _cards)
                    {
                        // Skips self-pairs and mirrored pairs so each removal pair is tried once.
                        if (removeCard1.CompareTo(removeCard2) >= 0)
                            continue;

                        var holdEmHand = GetCards();
                        holdEmHand.Remove(removeCard1);
                        holdEmHand.Remove(removeCard2);
                        var rank = HandRanks.GetInstance().GetHandRank(holdEmHand);
                        if (rank < minRank)
                        {
                            minRank = rank;
                            minCards = holdEmHand;
                        }
                    }
                }
            }
            else if (_cards.Count == 6)
            {
                // If this is a Hand of six cards, prepare through removing the necessary card
                foreach (var removeCard in _cards)
                {
                    var omahaHand = GetCards();
                    omahaHand.Remove(removeCard);
                    var rank = HandRanks.GetInstance().GetHandRank(omahaHand);
                    if (rank < minRank)
                    {
                        minRank = rank;
                        minCards = omahaHand;
                    }
                }
            }

            // With 8 or 9 cards and a hole count other than 4, neither branch runs, minCards stays
            // null and the Hand constructor throws.
            return new Pair<Hand, int>(new Hand(minCards, _holeCardCount), minRank);
        }
    }
}
