using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Util;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Hands;
using Weltador.Holdem.Utility;

namespace Assets.TableData
{
    /// <summary>
    /// Hand판 정보관리 클래스
    /// </summary>
    public class HandManager
    {
        private readonly HandDraws _handDraws = new HandDraws();
        /// <summary>
        /// Null until SetCard runs; every member that reads it needs SetCard called first.
        /// </summary>
        private Hand _hand;
        /// <summary>
        /// Cached best five and its rank; null means not yet computed for the current cards.
        /// </summary>
        private Pair<Hand, int> _bestFiveWithRank;
        /// <summary>
        /// Best Five Hand Getter
        /// </summary>
        public Hand BestFiveHand
        {
            get { return GetBestFiveWithRank().Left; }
        }

        /// <summary>
        /// Best Five Hand Rank Getter
        /// </summary>
        public int BestFiveRank
        {
            get { return GetBestFiveWithRank().Right; }
        }

        /// <summary>
        /// 숫자층 가독성 Hand Getter
        /// </summary>
        public Card[] BestFiveHandOrdered
        {

            get
            {
                var description = GetDescription();
                return description == null ? new Card[0] : description.OrderedCards;
            }
        }

        /// <summary>
        /// Best Card기준 Best Hand Getter
        /// </summary>
        public Hand BestHand
        {
            get { return _hand.GetBestHand(); }
        }

        private Pair<Hand, int> GetBestFiveWithRank()
        {
            // Computed on first use and reused until SetCard replaces the hand.
            return _bestFiveWithRank ?? (_bestFiveWithRank = _hand.GetBestFiveWithRank());
        }

        /// <summary>
        /// 핸드 내 카드 세팅
        /// </summary>
        /// <param name="commCards">Community Card</param>
        /// <param name="holeCards">Hole Card</param>
        public void SetCard(List<Card> commCards, List<Card> holeCards)
        {
            // Community cards go first, then hole cards; Equals compares in this same order.
            var cards = new List<Card>(commCards);
            cards.AddRange(holeCards);
            _hand = new Hand(cards, holeCards.Count);
            // Clear the cache so the best five of the previous cards is never returned.
            _bestFiveWithRank = null;
        }

        /// <summary>
        /// Check for Equality Card List
        /// </summary>
        /// <param name="communityCards"></param>
        /// <param name="holeCards"></param>
        /// <returns></returns>
        public bool Equals(List<Card> communityCards, List<Card> holeCards)
        {
            var handCards = _hand.GetCards().Select(card => card.Ordinal).ToList();
            var totalHandSize = _hand.GetCards().Count;
            var communityCardsSize = communityCards.Count();
            var holeCardsSize = holeCards.Count();

            //check for size first, next, check for same elements
            if (totalHandSize != communityCardsSize + holeCardsSize)
            {
                return false;
            }

            var refCards = new List<int>();
            refCards.AddRange(communityCards.Select(card => card.Ordinal).ToList());
            refCards.AddRange(holeCards.Select(card => card.Ordinal).ToList());

            // Order-sensitive: the same cards in a different order compare as not equal.
            return handCards.SequenceEqual(refCards);
        }

        /// <summary>
        /// 핸드 정보 Desc취득
        /// </summary>
        /// <returns></returns>
        public HandDescriptor GetDescription()
        {
            // Yields HandDescriptor.Empty, initialised to null, when the best hand holds fewer
            // than five cards.
            return BestFiveHand.GetDescriptor();
        }
        public HandDescriptor GetMadeDescription()
        {
            // Built from BestHand, not the best five; fewer than two cards yields
            // HandDescriptor.Empty.
            return BestHand.GetMadeDescriptor();
        }

        /// <summary>
        /// Get hand draw
        /// </summary>
        /// <returns>hand value struct</returns>
        public HandValue GetHandDraws()
        {
            // Draws are judged on every card in the hand, not just the best five.
            return _handDraws.GetHandDraw(_hand.GetCards().ToList());
        }

    }
}
