/*
 * Holds the stakes and options of a table. One constructor family takes a small bet and derives
 * the blinds and big bet from it. The other takes the blinds directly, sets the small bet to the
 * big blind and can scale play-money amounts down by 100. Every constructor path checks an amount
 * with CanHaveAsSmallBet, fixes the seat limit at 10 and turns ReturnUncalledBet on.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Weltador.Holdem.Elements.Table
{
    [Serializable]
    public class TableConfiguration
    {
        private readonly int _bigBet;
        private readonly int _bigBlind;
        private readonly long _delay;
        private readonly int _maxNbPlayers;
        private readonly bool _playMoneyTable;
        private readonly int _smallBet;
        private readonly int _smallBlind;
        private readonly bool _stratifiedCards;

        /// <summary>
        /// Chains to a small bet of 10 with no delay and no stratified cards.
        /// </summary>
        public TableConfiguration()
            : this(10)
        {
        }

        /// <summary>
        /// No constructor sets this, so it starts at 0.
        /// </summary>
        public int AutoRebuyin { get; set; }
        public bool ReturnUncalledBet { get; set; }
        /// <param name="smallBet"> Small Bet value to play </param>
        public TableConfiguration(int smallBet)
            : this(smallBet, 0)
        {
        }

        /// <param name="smallBet"> Small Bet value to play </param>
        /// <param name="delay"> the delay between player actions (in seconds) </param>
        public TableConfiguration(int smallBet, long delay)
            : this(smallBet, delay, false)
        {
        }

        /// <param name="smallBet"> Small Bet value to play </param>
        /// <param name="delay"> the delay between player actions (in seconds) </param>
        public TableConfiguration(int smallBet, long delay, bool stratifiedCards)
        {
            // Zero or negative small bets throw ArgumentException before any field is set.
            if (!CanHaveAsSmallBet(smallBet))
            {
                throw new ArgumentException();
            }
            _smallBet = smallBet;
            // Example: a small bet of 10 gives blinds of 5 and 10 and a big bet of 20; an odd
            // small bet of 5 gives a small blind of 2 by integer division.
            _smallBlind = SmallBet/2;
            _bigBlind = SmallBet;
            _bigBet = SmallBet*2;
            _delay = delay;
            _maxNbPlayers = 10;
            _stratifiedCards = stratifiedCards;
            ReturnUncalledBet = true;
        }

        public TableConfiguration(int smallBlind, int bigBlind, bool playMoneyTable)
        {
            // The check runs on the big blind before the play-money division, so it sees the
            // unscaled value.
            if (!CanHaveAsSmallBet(bigBlind))
            {
                throw new ArgumentException();
            }
            if ( playMoneyTable )
            {
                // Example: blinds of 100 and 200 on a play-money table become 1 and 2, giving a
                // small bet of 2 and a big bet of 4.
                smallBlind /= 100;
                bigBlind /= 100;
            }
            _smallBet = bigBlind;
            _smallBlind = smallBlind;
            _bigBlind = bigBlind;
            _bigBet = SmallBet * 2;
            _delay = 0;
            _maxNbPlayers = 10;
            _stratifiedCards = false;
            _playMoneyTable = playMoneyTable;
            ReturnUncalledBet = true;
        }

        public TableConfiguration(int smallBlind, int bigBlind)
            : this(smallBlind, bigBlind, false)
        {
        }

        public int SmallBet
        {
            get { return _smallBet; }
        }

        public int BigBet
        {
            get { return _bigBet; }
        }

        public int SmallBlind
        {
            get { return _smallBlind; }
        }

        public int BigBlind
        {
            get { return _bigBlind; }
        }

        /// <summary>
        /// Fixed to false for every configuration.
        /// </summary>
        public bool IsClosedGame
        {
            get
            {
                return false;
            }
        }

        public bool IsStratifiedCards
        {
            get
            {
                return _stratifiedCards;
            }
        }

        public int MaxNbPlayers
        {
            get { return _maxNbPlayers; }
        }

        public bool IsPlayMoneyTable
        {
            get { return _playMoneyTable; }
        }

        public static bool CanHaveAsSmallBet(int smallBet)
        {
            return smallBet > 0;
        }

        /// <summary>
        /// True only for the ratios the small-bet constructor produces; blinds of 3 and 10 from the
        /// other constructor give a small bet of 10 and a small blind of 3, which fails because 3
        /// differs from 10/2.
        /// </summary>
        public bool HasValidParameters()
        {
            return CanHaveAsSmallBet(SmallBet) && SmallBlind == SmallBet/2 && BigBlind == SmallBet &&
                   BigBet == 2*SmallBet;
        }

        /// <summary>
        /// Accepts two or more players; the constructors do not call it and always use 10.
        /// </summary>
        public static bool CanHaveAsMaxNbPlayers(int nbPlayers)
        {
            return nbPlayers >= 2;
        }

        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public long GetDelay()
        {
            return _delay;
        }
    }
}
