/*
 * Records that a player posted a straddle at a table, with the amount in chips held as a long. It
 * is built like the small-blind event, with the same fields and data-member order. Only its
 * listener callback, OnStraddle, and its text differ.
 */
using System;
using System.Runtime.Serialization;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;
using ProtoBuf;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [DataContract]
    [ProtoContract(Name = "StraddleEvent")]
    public class StraddleEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoMember(1)]
        private readonly long _amount;
        [DataMember(Order = 3)]
        [ProtoMember(2), global::System.ComponentModel.DefaultValue(null)]
        private readonly PlayerId _playerId;

        public StraddleEvent(Guid tableId, PlayerId playerId, long amount)
        {
            TableId = tableId;
            _playerId = playerId;
            _amount = amount;
        }

        //For serialisation purposes only
        protected StraddleEvent()
        {
            // Does not touch TableId; only the public constructor sets it.
            _playerId = null;
            _amount = 0;
        }

        public PlayerId PlayerId
        {
            get
            {
                return _playerId;
            }
        }

        public long Amount
        {
            get
            {
                return _amount;
            }
        }

        public override string ToString()
        {
            // For PlayerId P3 and Amount 20 this returns "P3 bets the straddle of 20 chips.".
            return PlayerId + " bets the straddle of " + Amount + " chips.";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnStraddle(this);
        }
    }
}
