/*
 * Holds two table events. BountyInTheMoneyEvent lists the player Guids for a bounty in-the-money
 * moment, with a flag for a waiting animation. CallEvent records a player's call with the chips
 * moved and an all-in flag, and reaches the table listener through OnCall.
 */
using Weltador.Holdem.Listener;
using Weltador.Holdem.Elements.Player;
using System;
using System.Collections.Generic;

namespace Weltador.Holdem.Event.Table
{
    public class BountyInTheMoneyEvent : HoldemTableEvent
    {
        private List<Guid> _playerIds = null;
        public List<Guid> PlayerIds { get { return _playerIds; } }
        public bool NeedWaitingInTheMoneyAnimation { set; get; }

        public BountyInTheMoneyEvent(Guid tableId, IEnumerable<Guid> playerIds, bool needWaitingInTheMoneyAnimation)
        {
            this.TableId = tableId;
            // Copying the ids lets the caller's sequence change afterwards without affecting the
            // event; a null sequence throws ArgumentNullException.
            this._playerIds = new List<Guid>(playerIds);
            this.NeedWaitingInTheMoneyAnimation = needWaitingInTheMoneyAnimation;
        }

        /// <summary>
        /// Leaves the id list null and the animation flag false.
        /// </summary>
        protected BountyInTheMoneyEvent()
        {
            this._playerIds = null;
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
        }

        public override string ToString()
        {
            return "";
        }
    }

    public class CallEvent : HoldemTableEvent
    {
        private readonly long _movedAmount;
        private readonly PlayerId _playerId;
        private readonly String _playerName;
        /// <summary>
        /// The false initializer is overwritten by the public constructor and kept by the protected
        /// one.
        /// </summary>
        private readonly bool _isAllIn = false;

        public CallEvent(Guid tableId, PlayerId playerId, String playerName, long movedAmount, bool isAllIn)
        {
            TableId = tableId;
            _playerId = playerId;
            _playerName = playerName;
            _movedAmount = movedAmount;
            _isAllIn = isAllIn;
        }

        /// <summary>
        /// Leaves the player and name null, the amount 0 and the all-in flag false.
        /// </summary>
        protected CallEvent() : base()
        {
            _playerId = null;
            _movedAmount = 0;
        }

        public PlayerId PlayerId
        {
            get { return _playerId; }
        }

        public String PlayerName
        {
            get { return _playerName; }
        }

        public long MovedAmount
        {
            get { return _movedAmount; }
        }

        public bool IsAllIn
        {
            get { return _isAllIn; }
        }
     
        public override String ToString()
        {
            // Shows the player id and the moved amount, for example "... calls. (50)".
            return _playerId + " calls. (" + _movedAmount + ")";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnCall(this);
        }
    }
}
