using System;
using System.Collections.Generic;

namespace Weltador.Holdem.Elements.Cards
{
    /// <summary>
    /// Card ranks, one instance each (compare by reference). The primes are chosen so that
    /// Hand.GetHandHashCode(product, isFlush) differs for every one of the 7,462 five-card hand
    /// classes (plain primes 2..41 let a flush meet a non-flush whose product is 186 lower).
    /// </summary>
    [Serializable]
    public sealed class Rank
    {
        public static readonly Rank TWO = new Rank(0, 2, "Two", "2");
        public static readonly Rank THREE = new Rank(1, 3, "Three", "3");
        public static readonly Rank FOUR = new Rank(2, 5, "Four", "4");
        public static readonly Rank FIVE = new Rank(3, 7, "Five", "5");
        public static readonly Rank SIX = new Rank(4, 11, "Six", "6");
        public static readonly Rank SEVEN = new Rank(5, 13, "Seven", "7");
        public static readonly Rank EIGHT = new Rank(6, 17, "Eight", "8");
        public static readonly Rank NINE = new Rank(7, 19, "Nine", "9");
        public static readonly Rank TEN = new Rank(8, 23, "Ten", "T");
        public static readonly Rank JACK = new Rank(9, 29, "Jack", "J");
        public static readonly Rank QUEEN = new Rank(10, 37, "Queen", "Q");
        public static readonly Rank KING = new Rank(11, 43, "King", "K");
        public static readonly Rank ACE = new Rank(12, 47, "Ace", "A");

        public static readonly IList<Rank> Values = Array.AsReadOnly(new[] { TWO, THREE, FOUR, FIVE, SIX, SEVEN, EIGHT, NINE, TEN, JACK, QUEEN, KING, ACE });

        private Rank(int ordinal, int prime, string longDescription, string shortDescription)
        {
            Ordinal = ordinal;
            Prime = prime;
            LongDescription = longDescription;
            ShortDescription = shortDescription;
        }

        public int Ordinal { get; private set; }
        public int Prime { get; private set; }
        public string LongDescription { get; private set; }
        public string ShortDescription { get; private set; }

        public override string ToString()
        {
            return LongDescription;
        }
    }
}
