/*
 * Builds HandDescriptor objects from a Hand and adds small card helpers. GetDescriptor works on a
 * best five-card hand: it picks the rank code, sorts the cards by Ordinal from high to low, and
 * regroups them so the cards that make the rank come first. It also stores one or two rank texts
 * as string-table arguments. GetMadeDescriptor keeps only the rank string and the cards of the
 * ranked part. Both methods swallow any exception and return whatever the descriptor held at that
 * point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Util;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Hands;
using Rank = Weltador.Holdem.Elements.Cards.Rank;

namespace Assets.TableData
{
    /// <summary>
    /// 핸드 생성 Extension
    /// </summary>
    public static class HandExtension
    {
        /// <summary>
        /// Needs at least two cards, or returns the null Empty. ShortDescriptions stay the two
        /// empty strings set by the constructor.
        /// </summary>
        public static HandDescriptor GetMadeDescriptor(this Hand hand)
        {
            var paramDesc = new HandDescriptor();
            try
            {
                if (hand.GetCards().Count < 2)
                {
                    return HandDescriptor.Empty;
                }

                // A high-card hand gets no highlighted cards, and any other rank takes the cards
                // of its ranked part.
                paramDesc.OrderedCards = hand.ShortDescription.Equals("HC") ?
                    new List<Card>().ToArray() :
                    hand.GetRankHand().GetCards().ToArray();

                paramDesc.HandDescription = hand.RankString();
                return paramDesc;
            }
            catch (Exception)
            {
            }
            return paramDesc;
        }

        /// <summary>
        /// Needs at least five cards, or returns the null Empty. The descriptor is filled only at
        /// the end, so a caught exception leaves an empty code, two empty arguments and null
        /// OrderedCards.
        /// </summary>
        public static HandDescriptor GetDescriptor(this Hand hand)
        {
            var paramDesc = new HandDescriptor();
            try
            {
                if (hand.GetCards().Count < 5)
                {
                    return HandDescriptor.Empty;
                }

                var pDesc = hand.ShortDescription;
                if (hand.Rank == 1)
                    pDesc = HandDescriptor.HandRankStrings[0];

                // Every branch below relies on this high-to-low order, so First is the top card
                // and Last the bottom one.
                var bestFiveCards = hand.GetCards().OrderByDescending(card => card.Ordinal).ToList();
                Card[] orderedCards;
                var descriptions = new string[2] { string.Empty, string.Empty };
                List<Card> ordedCardList;
                switch (pDesc)
                {
                    case "HC":
                    case "F":
                        descriptions[0] = bestFiveCards.First().Rank.ShortDescription;
                        orderedCards = bestFiveCards.ToArray();
                        break;
                    case "1P":
                        // Keeps the cards whose rank occurs exactly twice, then appends the rest
                        // in sorted order, so sorted K,9,9,5,2 becomes 9,9,K,5,2 with argument 9.
                        ordedCardList = bestFiveCards.Where(card => bestFiveCards.Count(e => e.RankOrdinal == card.RankOrdinal) == 2).ToList();
                        descriptions[0] = ordedCardList.First().Rank.ShortDescription;
                        ordedCardList.AddRange(bestFiveCards.FindAll(card => !ordedCardList.Contains(card)));
                        orderedCards = ordedCardList.ToArray();
                        break;
                    case "2P":
                        // Both pairs stay in sorted order, so the first argument comes from the
                        // pair found first and the second from the pair found last. Find then adds
                        // the one card outside them.
                        ordedCardList = bestFiveCards.Where(card => bestFiveCards.Count(e => e.RankOrdinal == card.RankOrdinal) == 2).ToList();
                        descriptions[0] = ordedCardList.First().Rank.ShortDescription;
                        descriptions[1] = ordedCardList.Last().Rank.ShortDescription;
                        ordedCardList.Add(bestFiveCards.Find(card => !ordedCardList.Contains(card)));
                        orderedCards = ordedCardList.ToArray();
                        break;
                    case "3K":
                        // The cards of the rank seen three times lead, followed by the two others
                        // in sorted order.
                        ordedCardList = bestFiveCards.Where(card => bestFiveCards.Count(e => e.RankOrdinal == card.RankOrdinal) == 3).ToList();
                        descriptions[0] = ordedCardList.First().Rank.ShortDescription;
                        ordedCardList.AddRange(bestFiveCards.FindAll(card => !ordedCardList.Contains(card)));
                        orderedCards = ordedCardList.ToArray();
                        break;
                    case "S":
                    case "SF":
                    case "RF":
                        // For cards sorted as A,5,4,3,2, the ace moves from the front to the end,
                        // giving 5,4,3,2,A, and the arguments become ACE and FIVE.
                        if (bestFiveCards.Last().Rank == Rank.TWO && bestFiveCards.First().Rank == Rank.ACE)
                        {
                            //Aces down to 5 straight draw handling
                            //RF, SF 에서 5 ~A 스트레이트플러쉬(로얄플러쉬) 일대는 경우는 A의 개수가 1개이므로
                            //hand draw에서는 Rank.TWO 부터 Rank.ACE로 설정됨. 
                            descriptions[0] = Rank.ACE.ShortDescription;
                            descriptions[1] = Rank.FIVE.ShortDescription;
                            ordedCardList = bestFiveCards.Skip(1).ToList();
                            ordedCardList.Add(bestFiveCards.First());
                        }
                        else
                        {
                            // Otherwise the arguments are the bottom and top ranks, for example 9
                            // and K for K,Q,J,10,9.
                            descriptions[0] = bestFiveCards.Last().Rank.ShortDescription;
                            descriptions[1] = bestFiveCards.First().Rank.ShortDescription;
                            ordedCardList = bestFiveCards.ToList();
                        }
                        // Reversing makes the list run low to high, so K..9 shows as 9,10,J,Q,K
                        // and the ace-low case as A,2,3,4,5.
                        ordedCardList.Reverse();
                        orderedCards = ordedCardList.ToArray();
                        break;
                    case "FH":
                        // The three-card group goes first and the pair after it, so the first
                        // argument is the triple's rank and the second the pair's.
                        ordedCardList = bestFiveCards.Where(card => bestFiveCards.Count(e => e.RankOrdinal == card.RankOrdinal) == 3).ToList();
                        ordedCardList.AddRange(bestFiveCards.Where(card => bestFiveCards.Count(e => e.RankOrdinal == card.RankOrdinal) == 2));
                        descriptions[0] = ordedCardList.First().Rank.ShortDescription;
                        descriptions[1] = ordedCardList.Last().Rank.ShortDescription;
                        orderedCards = ordedCardList.ToArray();
                        break;
                    case "4K":
                        ordedCardList = bestFiveCards.Where(card => bestFiveCards.Count(e => e.RankOrdinal == card.RankOrdinal) == 4).ToList();
                        descriptions[0] = ordedCardList.First().Rank.ShortDescription;
                        // FirstOrDefault adds the single card outside the group of four.
                        ordedCardList.Add(bestFiveCards.FirstOrDefault(card => !ordedCardList.Contains(card)));
                        orderedCards = ordedCardList.ToArray();
                        break;
                    default:
                        // Codes not matched above keep an empty argument and the plain sorted
                        // order.
                        descriptions[0] = string.Empty;
                        orderedCards = bestFiveCards.ToArray();
                        break;
                }

                paramDesc.OrderedCards = orderedCards;
                paramDesc.HandDescription = pDesc;
                paramDesc.ShortDescriptions = descriptions;
                return paramDesc;
            }
            catch (Exception)
            {
            }
            return paramDesc;
        }

        /// <summary>
        /// A null card counts as a back, so IsValid is true only for a non-null card that differs
        /// from Card.Back.
        /// </summary>
        public static bool IsBack(this Card card)
        {
            return card == null || card.Equals(Card.Back);
        }
        public static bool IsValid(this Card card)
        {
            return card != null && card.IsBack() == false;
        }

        /// <summary>
        /// Reads the ints as card ordinals. Returns true only for exactly four cards split two and
        /// two over two suits, and false for any other count or split.
        /// </summary>
        public static bool IsDoubleSuitPattern(IEnumerable<int> handCards)
        {
            // An int[] input is used as it is, and other sequences are copied once so they are not
            // enumerated twice.
            var hands = handCards as int[] ?? handCards.ToArray();
            if (hands.Count() != 4)
            {
                return false;
            }

            var suitGroup = from newGroup in
                                (from card in hands.Select(Card.FromOrdinal)
                                 group card by card.Suit.Ordinal into newGroup
                                 select newGroup)
                            select newGroup;
            var doubleSuitCount = suitGroup.Count(group => group.Count() == 2);
            return doubleSuitCount == 2;
        }
    }
}
