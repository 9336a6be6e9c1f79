/*
 * Classifies a list of cards into a draw category (flush, straight, both combined, or
 * straight-flush draws) by combining a suit count with a rank bit board. GetHandDraw first counts
 * suits with DecisionFlush. DecisionStraight then lays the ranks onto the 14-slot _deployBoard
 * and, through CheckStraight, slides fixed bit patterns across it; a match may set
 * _isStraightFlushDraw via CheckStraightFlushDraw. The board and that flag are instance fields
 * reset at the start of each DecisionStraight, so each call overwrites the previous call's state.
 * DecisionFlush must run first because its result decides whether suits are checked at all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Weltador.Holdem.Elements.Cards;

namespace Weltador.Holdem.Elements.Hands
{
    /// <summary>
    /// 核
    /// </summary>
    [Serializable]
    public sealed class HandDraws
    {
        /// <summary>
        /// Pairs a rank pattern with the width of the window it occupies, including any empty
        /// border bits; CheckStraight uses Length to decide how many shifted positions fit in the
        /// board.
        /// </summary>
        private class DecisionMask
        {
            public BitArray Mask { get; private set; }
            public int Length { get; private set; }

            public DecisionMask(BitArray mask, int length)
            {
                Mask = mask;
                Length = length;
            }
        }

        /// <summary>
        /// Slots 0 and 13 both hold the ace, so it can sit below the lowest rank and above the
        /// highest; every other rank sits at its ordinal plus one.
        /// </summary>
        private const int _maxLength = 14;

        /// <summary>
        /// Set by CheckStraight when a matched window also holds four same-suit cards; read at the
        /// end of DecisionStraight to upgrade the result.
        /// </summary>
        private bool _isStraightFlushDraw;
        private readonly BitArray _deployBoard;
        private readonly BitArray _maskRoyalStraightFlushDraw;
        private readonly DecisionMask _maskStraightMade;
        private readonly DecisionMask _maskOpenEndedDraw;
        private readonly DecisionMask[] _maskDoubleGutshotDraw;
        private readonly DecisionMask[] _maskGutshotDraw;

        /// <summary>
        /// Each pattern is built at the lowest bits and only shifted later. For example, 31 sets
        /// slots 0 through 4 with Length 5, so it is tried at ten positions, the last covering
        /// slots 9 through 13. The pattern 30 with Length 6 leaves slot 0 clear, so its four set
        /// bits never reach either ace slot.
        /// </summary>
        public HandDraws()
        {
            // 数字をビット配列にしたやつ
            _deployBoard = new BitArray(_maxLength, false);

            // ロイヤルストレートフラッシュ
            _maskRoyalStraightFlushDraw = this.ToBinary(15872);
            // ストレート完成
            _maskStraightMade = new DecisionMask(this.ToBinary(31), 5);
            // オープンエンドストレート
            _maskOpenEndedDraw = new DecisionMask(this.ToBinary(30), 6);
            // ダブルガットショット
            _maskDoubleGutshotDraw = new DecisionMask[] {
                new DecisionMask(this.ToBinary(93), 7), new DecisionMask(this.ToBinary(219), 8) };
            // ガットショット
            _maskGutshotDraw = new DecisionMask[] {
                new DecisionMask(this.ToBinary(23), 5),
                new DecisionMask(this.ToBinary(27), 5),
                new DecisionMask(this.ToBinary(29), 5),
                new DecisionMask(this.ToBinary(15), 4),
                new DecisionMask(this.ToBinary(15360), 4),
            };
        }

        /// <summary>
        /// BitArray(int[]) puts bit k of the integer at index k, and cutting Length to 14 drops the
        /// upper bits, so 30 becomes slots 1 to 4 set.
        /// </summary>
        private BitArray ToBinary(int numeral)
        {
            BitArray bitArray = new BitArray(new int[] { numeral });
            bitArray.Length = _maxLength;

            return bitArray;
        }

        /// <summary>
        /// Reads the bits back as one integer so two patterns can be compared with ==; only 32 bits
        /// fit in it, hence the length guard.
        /// </summary>
        private int ToNumeral(BitArray bitArray)
        {
            if (bitArray == null)
            {
                throw new ArgumentNullException("bitArray");
            }

            if (32 < bitArray.Length)
            {
                throw new ArgumentException("must be at most 32 bits long");
            }

            int[] array = new int[1];
            bitArray.CopyTo(array, 0);

            return array[0];
        }

        /// <summary>
        /// Moves every bit one slot toward the higher index, discarding the top slot. Bit 0 keeps
        /// its old value after the copy loop and must be cleared. On iteration i the pattern has
        /// been shifted i+1 times, so clearing slots 0 through i touches no pattern bits.
        /// </summary>
        private void ShiftRight(ref BitArray bitArray, int shift)
        {
            for (int i = bitArray.Count - 2; 0 <= i; i--)
            {
                bitArray[i + 1] = bitArray[i];
            }

            for (int i = 0; i < shift + 1; i++)
            {
                bitArray[i] = false;
            }
        }

        /// <summary>
        /// Groups by suit in order of first appearance and returns on the first suit with exactly
        /// five cards (made) or exactly four (draw); an empty list gives None.
        /// </summary>
        private HandValue DecisionFlush(List<Card> list)
        {
            var query = from e in list
                        group e by e.Suit;

            foreach (var group in query)
            {
                if (group.Count() == 5)
                {
                    return HandValue.FlushMade;
                }
                else if (group.Count() == 4)
                {
                    return HandValue.FlushDraw;
                }
            }

            return HandValue.None;
        }

        /// <summary>
        /// Walks the set slots from low to high and maps each back to a rank ordinal, with both ace
        /// slots mapping to the ace. For each, it picks a card of that rank, preferring one whose
        /// suit has four or more cards. Consecutive picks of the same suit are counted and a new
        /// suit restarts at one. A slot with no card is skipped without a reset, and four in a row
        /// returns true. The starting CLUBS with count 0 still works: a first club simply counts to
        /// one.
        /// </summary>
        private bool CheckStraightFlushDraw(List<Card> list, BitArray bitArray)
        {
            Suit suit = Suit.CLUBS;
            int count = 0;

            for (int i = 0; i < bitArray.Length; i++)
            {
                if (bitArray[i])
                {
                    int ordinal = i != 0 && i != 13 ? i - 1 : Rank.ACE.Ordinal;
                    Card card = list.FirstOrDefault(e => e.Rank.Ordinal == ordinal && list.Count(x => x.Suit == e.Suit) >= 4)
                        ?? list.FirstOrDefault(e => e.Rank.Ordinal == ordinal);
                    if (card != null)
                    {
                        if (suit != card.Suit)
                        {
                            suit = card.Suit;
                            count = 1;
                        }
                        else
                        {
                            count++;

                            if (count == 4)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        private bool CheckStraight(List<Card> list, DecisionMask decisionMask, bool checkStraightFlushDraw = false, bool needToShift = true)
        {
            // Cloned so shifting never alters the stored pattern.
            BitArray maskClone = (BitArray)decisionMask.Mask.Clone();

            for (int i = 0; i < _maxLength - decisionMask.Length + 1; i++)
            {
                // And changes the array it is called on, so each position needs a fresh copy;
                // afterwards the copy holds only the board slots inside the pattern.
                BitArray deployBoardClone = (BitArray)_deployBoard.Clone();
                // Every pattern bit is on the board when the masked board equals the pattern;
                // board bits outside the pattern don't matter.
                if (ToNumeral(deployBoardClone.And(maskClone)) == ToNumeral(maskClone))
                {
                    // Only the matched window's slots reach the suit check, so suits of cards
                    // outside it are ignored.
                    if (checkStraightFlushDraw && CheckStraightFlushDraw(list, deployBoardClone))
                    {
                        _isStraightFlushDraw = true;
                    }

                    return true;
                }


                // Patterns built for one fixed place are tested only there.
                if (!needToShift)
                {
                    break;
                }

                ShiftRight(ref maskClone, i);
            }

            return false;
        }

        private HandValue DecisionStraight(List<Card> list, bool checkStraightFlushDraw)
        {
            _isStraightFlushDraw = false;
            _deployBoard.SetAll(false);

            HandValue handValue = HandValue.None;

            foreach (Card card in list)
            {
                // The ace is set at both ends so wheel and broadway patterns can both match it.
                if (card.Rank == Rank.ACE)
                {
                    _deployBoard.Set(0, true);
                    _deployBoard.Set(13, true);
                }
                else
                {
                    _deployBoard.Set(card.Rank.Ordinal + 1, true);
                }
            }


            // Strongest first, and || short-circuits, so only the first matching pattern can set
            // the straight-flush flag; the made-straight check never sets it.
            if (CheckStraight(list, _maskStraightMade))
            {
                handValue = HandValue.StraightMade;
            }
            else if (CheckStraight(list, _maskOpenEndedDraw, checkStraightFlushDraw))
            {
                handValue = HandValue.OpenEndedStraightDraw;
            }
            else if (CheckStraight(list, _maskDoubleGutshotDraw[0], checkStraightFlushDraw) || CheckStraight(list, _maskDoubleGutshotDraw[1], checkStraightFlushDraw))
            {
                handValue = HandValue.DoubleGutshotStraightDraw;
            }
            else if (CheckStraight(list, _maskGutshotDraw[0], checkStraightFlushDraw) ||
                CheckStraight(list, _maskGutshotDraw[1], checkStraightFlushDraw) ||
                CheckStraight(list, _maskGutshotDraw[2], checkStraightFlushDraw) ||
                CheckStraight(list, _maskGutshotDraw[3], checkStraightFlushDraw, false) ||
                CheckStraight(list, _maskGutshotDraw[4], checkStraightFlushDraw, false))
            {
                handValue = HandValue.GutshotStraightDraw;
            }

            if (_isStraightFlushDraw)
            {
                // Passes the raw royal pattern rather than the board; the ranks it covers are
                // looked up directly in the list, and any that are absent are skipped.
                if (CheckStraightFlushDraw(list, _maskRoyalStraightFlushDraw))
                {
                    handValue = HandValue.RoyalStraightFlushDraw;
                }
                else
                {
                    handValue = HandValue.StraightFlushDraw;
                }
            }

            return handValue;
        }

        public HandValue GetHandDraw(List<Card> list)
        {
            // The flush result must exist first because it decides whether DecisionStraight runs
            // the suit check.
            HandValue flushValue = DecisionFlush(list);
            bool checkStraightFlushDraw = flushValue == HandValue.FlushMade || flushValue == HandValue.FlushDraw;

            HandValue straightValue = DecisionStraight(list, checkStraightFlushDraw);

            HandValue retValue = flushValue;

            switch (flushValue)
            {
                case HandValue.None:
                    // Without four or five of a suit, a made straight is not a draw, so it reports
                    // None.
                    retValue = straightValue == HandValue.StraightMade ? HandValue.None : straightValue;
                    break;

                case HandValue.FlushMade:
                    // With a made flush, only straight-flush draws are worth reporting; anything
                    // else becomes None.
                    retValue = straightValue == HandValue.StraightFlushDraw || straightValue == HandValue.RoyalStraightFlushDraw ? straightValue : HandValue.None;
                    break;

                case HandValue.FlushDraw:
                    switch (straightValue)
                    {
                        // Keeps FlushDraw as the result; a flush draw with no straight value also
                        // stays FlushDraw.
                        case HandValue.StraightMade:
                            break;

                        case HandValue.OpenEndedStraightDraw:
                            retValue = HandValue.FlushDrawOpenEndedStraightDraw;
                            break;

                        case HandValue.DoubleGutshotStraightDraw:
                            retValue = HandValue.FlushDrawDoubleGutshotStraightDraw;
                            break;

                        case HandValue.GutshotStraightDraw:
                            retValue = HandValue.FlushDrawGutshotStraightDraw;
                            break;

                        case HandValue.StraightFlushDraw:
                        case HandValue.RoyalStraightFlushDraw:
                            retValue = straightValue;
                            break;
                    }

                    break;
            }

            return retValue;
        }
    }
}
