/*
 * Records that a player gave up a seat at a specific table, pairing the seat id and the player id
 * with the table's Guid. Dispatch routes the event to OnLeaveSeat on the listener. Readers then
 * use the SeatId and PlayerId getters, which return the stored references as they are.
 */
using System;
using System.Runtime.Serialization;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Elements.Table;
using Weltador.Holdem.Listener;
using ProtoBuf;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [DataContract]
    [ProtoContract(Name = "LeaveSeatEvent")]
    public class LeaveSeatEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoMember(1)]
        private readonly PlayerId _playerId;
        [DataMember(Order = 3)]
        [ProtoMember(2)]
        private readonly SeatId _seatId;

        public LeaveSeatEvent(Guid tableId, SeatId seatId, PlayerId playerId)
        {
            _seatId = seatId;
            _playerId = playerId;
            TableId = tableId;
        }

        //For serialisation purposes only
        protected LeaveSeatEvent()
        {
            // Leaves both ids null and does not touch TableId, unlike the public constructor.
            _seatId = null;
            _playerId = null;
        }

        public SeatId SeatId
        {
            get
            {
                return _seatId;
            }
        }

        public PlayerId PlayerId
        {
            get
            {
                return _playerId;
            }
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnLeaveSeat(this);
        }
    }
}
