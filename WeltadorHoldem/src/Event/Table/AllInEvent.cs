using System;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Table
{
    /// <summary>
    /// A player going all-in.
    /// </summary>
    public class AllInEvent : HoldemTableEvent
    {
        private readonly AllInBetType _betType;
        private readonly int _movedAmount;
        private readonly PlayerId _playerId;
        private readonly int _totalAmount;

        /// <summary>
        ///   Constructor for creating Aall-in event
        /// </summary>
        /// <param name="player"> Player List That is the Target of this event </param>
        /// <param name="movedAmount"> addition amount to call, if not call MovedAmount is 0 </param>
        /// <param name="totalAmount"> totalAmount in this phase (same as bet amount when bet!! not raise )  </param>
        /// <param name="betType"> All-In bet type </param>
        public AllInEvent(PlayerId player, int movedAmount, int totalAmount, AllInBetType betType)
        {
            _playerId = player;
            // Per the parameter notes, MovedAmount is the extra amount to call (0 when not a
            // call), and TotalAmount is the phase total.
            _movedAmount = movedAmount;
            _totalAmount = totalAmount;
            _betType = betType;
        }

        /// <summary>
        /// TotalAmount stays 0 and the bet type falls back to Bet.
        /// </summary>
        protected AllInEvent() : base()
        {
            _playerId = null;
            _movedAmount = 0;
            _betType = AllInBetType.Bet;
        }

        public PlayerId PlayerId
        {
            get { return _playerId; }
        }

        public AllInBetType BetType { get { return _betType; }}

        public int MovedAmount { get { return _movedAmount; } }
        public int TotalAmount { get { return _totalAmount; }}

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnAllIn(this);
        }

        public override String ToString()
        {
            // Shows only the moved amount, not the total.
            return _playerId + " is all-in with " + _movedAmount + ". (" + _betType + ")";
        }
    }
}
