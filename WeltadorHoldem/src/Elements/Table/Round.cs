/*
 * Models the betting rounds of a hand as a fixed set of named instances, with ordinals from 0 for
 * waiting to 5 for showdown. No other instances can be made because the constructor is private.
 * NextRound walks the sequence by using the ordinal as an index into Values, so each ordinal must
 * equal that round's position in Values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltador.Holdem.Elements.Table
{
    [Serializable]
    public class Round
    {
        public static readonly Round SHOWDOWN = new Round(5, "showdown");
        public static readonly Round RIVER = new Round(4, "river");
        public static readonly Round FLOP = new Round(2, "flop");
        public static readonly Round PREFLOP = new Round(1, "pre-flop");
        public static readonly Round TURN = new Round(3, "turn");
        public static readonly Round WAITING = new Round(0, "waiting");

        private readonly String _name;
        private readonly int _ordinal;

        private Round(int ordinal, String name)
        {
            _ordinal = ordinal;
            _name = name;
        }

        /// <summary>
        /// Builds a fresh iterator on each read, yielding the rounds in play order whatever the
        /// declaration order of the fields above.
        /// </summary>
        public IEnumerable<Round> Values
        {
            get
            {
                yield return WAITING;
                yield return PREFLOP;
                yield return FLOP;
                yield return TURN;
                yield return RIVER;
                yield return SHOWDOWN;
            }
        }

        public int Ordinal
        {
            get { return _ordinal; }
        }

        public String Name
        {
            get { return _name; }
        }

        public Round NextRound
        {
            get
            {
                // Example: TURN has ordinal 3, so index 4 gives RIVER; SHOWDOWN gives 6, equal to
                // the six-element length, so the result is null.
                var roundNth = Ordinal + 1;
                var rounds = Values.ToArray();
                if ( roundNth == rounds.Length )
                    return null;

                return rounds[roundNth];
            }
        }

        public override string ToString()
        {
            return _name + " round";
        }
    }
}
