/*
 * Exercises Hand and HandDraws on fixed deals written as two-character card codes: the best five
 * of seven and its text, the Omaha rule of two hole and three board cards, comparison between
 * hands, hole cards with no board, and draw detection. Each Hand is built from a card list plus
 * the number of hole cards at its end.
 */
using System.Collections.Generic;
using System.Linq;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Hands;
using Xunit;

namespace Tests.Holdem
{
    public class HandTests
    {
        // "As Td 2c" -> cards; community cards first, hole cards last, as Hand expects.
        private static List<Card> Cards(string text)
        {
            // Ordinal is the rank's place in the rank string times four plus the suit's place:
            // "As" gives 12 * 4 + 3 = 51 and "2c" gives 0. A character outside those strings gives
            // IndexOf -1 and so a wrong ordinal.
            return text.Split(' ').Select(s => Card.FromOrdinal("23456789TJQKA".IndexOf(s[0]) * 4 + "cdhs".IndexOf(s[1]))).ToList();
        }

        [Fact]
        public void BestFiveOfSevenAndItsRankText()
        {
            // The last two cards, Jh and Th, are the hole cards; with the board's Ah Kh Qh they
            // complete the royal flush.
            var royal = new Hand(Cards("Ah Kh Qh 2c 7d Jh Th"), 2);
            Assert.Equal(1, royal.GetBestFiveRank());
            Assert.Equal("Royal Flush", royal.GetBestFive().Description);
            Assert.Equal("RF", royal.RankString());

            // Three sevens (one on the board, two in the hole) plus the board's two kings; the 2d
            // and 3c are left out.
            var fullHouse = new Hand(Cards("Ks Kd 7c 2d 3c 7h 7s"), 2);
            var best = fullHouse.GetBestFive();
            Assert.Equal(Cards("Ks Kd 7c 7h 7s").OrderBy(c => c.Ordinal), best.GetCards().OrderBy(c => c.Ordinal));
            Assert.Equal("Sevens Full of Kings", best.Description);
            Assert.Equal("FH", fullHouse.RankString());
        }

        [Fact]
        public void OmahaUsesExactlyTwoHoleAndThreeBoardCards()
        {
            // Hold'em rules would make a royal flush with the ten alone; Omaha can't.
            var board = "Ah Kh Qh Jh 2c";
            Assert.Equal("RF", new Hand(Cards(board + " 3d Th"), 2).RankString());
            // Th is the only heart among the four hole cards, and the board gives only A and 2
            // toward a low straight, so no two-plus-three split makes anything above high card.
            var omaha = new Hand(Cards(board + " Th 3d 4s 5c"), 4);
            var best = omaha.GetBestFive();
            Assert.Equal("HC", best.ShortDescription);
            Assert.Equal(2, best.GetCards().Count(c => Cards("Th 3d 4s 5c").Contains(c)));
            Assert.Equal("Ace-High", best.Description);
        }

        [Fact]
        public void HigherClassBeatsLowerAndEqualHandsTie()
        {
            var flush = new Hand(Cards("2h 9h Kh 3c 8d 5h 6h"), 2);
            var straight = new Hand(Cards("2h 9h Kh 3c 8d 7c 6s"), 2);
            Assert.True(flush.CompareTo(straight) > 0);
            Assert.True(straight.CompareTo(flush) < 0);
            // Same seven ranks as straight, in other suits with only three diamonds, so the two
            // compare as equal.
            var sameRanks = new Hand(Cards("2d 9c Ks 3h 8s 7d 6d"), 2);
            Assert.Equal(0, straight.CompareTo(sameRanks));
        }

        [Fact]
        public void HoleCardsWithoutBoardUseTheHoleCardTable()
        {
            // With no board the Rank values come from a fixed table; the test pins pocket aces and
            // offsuit two-seven.
            var aces = new Hand(Cards("As Ad"), 2);
            Assert.Equal(10001, aces.Rank);
            Assert.Equal("Pair of Aces", aces.Description);
            Assert.Equal("1P", aces.RankString());
            var sevenTwo = new Hand(Cards("2d 7c"), 2);
            Assert.Equal(10081, sevenTwo.Rank);
            Assert.Equal("HC", sevenTwo.ShortDescription);
        }

        [Fact]
        public void HandDrawsFindFlushAndStraightDraws()
        {
            var draws = new HandDraws();
            Assert.Equal(HandValue.FlushDraw, draws.GetHandDraw(Cards("Ah 8h 3h 2h Kc")));
            Assert.Equal(HandValue.OpenEndedStraightDraw, draws.GetHandDraw(Cards("5c 6d 7h 8s Kc")));
            Assert.Equal(HandValue.GutshotStraightDraw, draws.GetHandDraw(Cards("5c 6d 8h 9s Kc")));
            Assert.Equal(HandValue.None, draws.GetHandDraw(Cards("2c 6d 9h Js Kc")));
        }

        [Fact]
        public void AStraightFlushDrawIsFoundWhenOneOfItsRanksIsAlsoHeldInAnotherSuit()
        {
            // Four hearts in sequence, 5h to 8h; the extra 6c must not hide the straight flush
            // draw.
            Assert.Equal(HandValue.StraightFlushDraw, new HandDraws().GetHandDraw(Cards("6c 5h 6h 7h 8h")));
        }
    }
}
