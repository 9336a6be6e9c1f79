using System;
using System.Linq;
using ProtoBuf;

namespace Weltador.Holdem.Elements.Cards
{
    /// <summary>
    /// A playing card, known by its ordinal rank * 4 + suit (0 = two of clubs … 51 = ace of
    /// spades), which is also its sprite index; Back (-1) is the face-down card. Only the
    /// ordinal is serialized, and cards are equal when their ordinals are.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class Card : IComparable<Card>
    {
        private static readonly Card[] All = Enumerable.Range(0, 52).Select(i => new Card(i)).ToArray();
        public static readonly Card Back = new Card(-1);

        [ProtoMember(1)]
        private int _ordinal;

        private Card() { }

        private Card(int ordinal)
        {
            _ordinal = ordinal;
        }

        public static Card FromOrdinal(int ordinal)
        {
            return ordinal < 0 ? Back : All[ordinal];
        }

        public int Ordinal { get { return _ordinal; } }
        public int RankOrdinal { get { return _ordinal < 0 ? -1 : _ordinal / 4; } }
        public int SuitOrdinal { get { return _ordinal < 0 ? -1 : _ordinal % 4; } }
        public Rank Rank { get { return _ordinal < 0 ? null : Rank.Values[RankOrdinal]; } }
        public Suit Suit { get { return _ordinal < 0 ? null : Suit.Values[SuitOrdinal]; } }

        /// <summary>
        /// Orders by ordinal (rank first, then suit): -1, 0 or exactly 1.
        /// </summary>
        public int CompareTo(Card other)
        {
            return _ordinal < other._ordinal ? -1 : _ordinal > other._ordinal ? 1 : 0;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Card;
            return other != null && other._ordinal == _ordinal;
        }

        public override int GetHashCode()
        {
            return _ordinal;
        }

        public override string ToString()
        {
            return _ordinal < 0 ? "??" : Rank.ShortDescription + Suit.ShortDescription;
        }
    }
}
