/*
 * Records that a player posted the small blind at a table, with the chip amount held as a long.
 * Dispatch forwards the event to OnSmallBlind, and ToString renders a one-line description from
 * the id and the amount.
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
    [ProtoContract(Name = "SmallBlindEvent")]
    public class SmallBlindEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoMember(1)]
        private readonly long _amount;
        [DataMember(Order = 3)]
        [ProtoMember(2), global::System.ComponentModel.DefaultValue(null)]
        private readonly PlayerId _playerId;

        public SmallBlindEvent(Guid tableId, PlayerId playerId, long amount)
        {
            _playerId = playerId;
            _amount = amount;
            TableId = tableId;
        }

        //For serialisation purposes only
        protected SmallBlindEvent()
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
            // For PlayerId P2 and Amount 5 this returns "P2 bets the small blind of 5 chips.".
            return PlayerId + " bets the small blind of " + Amount + " chips.";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnSmallBlind(this);
        }
    }
}
