/*
 * Reports whether a seat at a table is currently reserved, and for which player Guid. The seat is
 * held as a plain integer index, not a SeatId object, and the SeatId property returns that
 * integer. The single public constructor sets every field. Dispatch sends the event to
 * OnReservedSeat.
 */
using System;
using System.Runtime.Serialization;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;
using Weltador.Holdem.Utility;
using ProtoBuf;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [ProtoContract(Name = "ReservedSeatEvent")]
    [DataContract]
    public class ReservedSeatEvent : HoldemTableEvent
    {
        /// <summary>
        /// The field initializers give Guid.Empty, seat -1 and reserved true, but the only
        /// constructor overwrites all three.
        /// </summary>
        [DataMember(Order = 2)]
        [ProtoMember(1)]
        private Guid _reservedPlayerId = System.Guid.Empty;
        [DataMember(Order = 3)]
        [ProtoMember(2)]
        int _SeatIndex = -1;
        [DataMember(Order = 4)]
        [ProtoMember(3)]
        bool _isReserved = true;
        public ReservedSeatEvent(Guid reservedPlayerId, Guid tableId, int SeatIndex, bool isReserved)
        {
            _reservedPlayerId = reservedPlayerId;
            _SeatIndex = SeatIndex;
            _isReserved = isReserved;
            TableId = tableId;

        }


        public override string ToString()
        {
            // With index 3, true yields "Seat #3 is reserved right now." and false yields "Seat #3
            // is not reserved right now.".
            if (_isReserved)
                return String.Format("Seat #{0} is reserved right now.", _SeatIndex);
            else
                return String.Format("Seat #{0} is not reserved right now.", _SeatIndex);
        }

        public Guid ReservedPlayerId
        {
            get
            {
                return _reservedPlayerId;
            }
        }

        public int SeatId
        {
            get
            {
                return _SeatIndex;
            }
        }

        public bool IsReserved
        {
            get
            {
                return _isReserved;
            }
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnReservedSeat(this);
        }
    }
}
