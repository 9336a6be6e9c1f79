using System;
using System.Collections.Generic;

namespace Weltador.Holdem.Elements.Cards
{
    /// <summary>
    /// Card suits, one instance each (compare by reference).
    /// </summary>
    [Serializable]
    public sealed class Suit
    {
        public static readonly Suit CLUBS = new Suit(0, "Clubs", "c");
        public static readonly Suit DIAMONDS = new Suit(1, "Diamonds", "d");
        public static readonly Suit HEARTS = new Suit(2, "Hearts", "h");
        public static readonly Suit SPADES = new Suit(3, "Spades", "s");

        public static readonly IList<Suit> Values = Array.AsReadOnly(new[] { CLUBS, DIAMONDS, HEARTS, SPADES });

        private Suit(int ordinal, string longDescription, string shortDescription)
        {
            Ordinal = ordinal;
            LongDescription = longDescription;
            ShortDescription = shortDescription;
        }

        public int Ordinal { get; private set; }
        public string LongDescription { get; private set; }
        public string ShortDescription { get; private set; }

        public override string ToString()
        {
            return LongDescription;
        }
    }
}
