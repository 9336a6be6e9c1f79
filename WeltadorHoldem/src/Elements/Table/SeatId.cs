using System;

namespace Weltador.Holdem.Elements.Table
{
    [Serializable]
    public class SeatId
    {
        private readonly int _seatId;

        /// <summary>
        ///   Default constructor (a SeatId with id -1).
        /// </summary>
        public SeatId() : this(-1)
        {
        }

        /// <summary>
        ///   Constructor for setting the id.
        /// </summary>
        /// <param name="seatId"> the seat identifier </param>
        public SeatId(int seatId)
        {
            _seatId = seatId;
        }

        /// <returns> the id. </returns>
        public int GetId()
        {
            return _seatId;
        }

        /// <summary>
        /// Example: seat 3 prints as "#3".
        /// </summary>
        public override String ToString()
        {
            return "#" + _seatId;
        }

        /// <summary>
        /// Equality and hash use only the id, so two default seats (-1) are equal.
        /// </summary>
        public override int GetHashCode()
        {
            return _seatId;
        }

        public override bool Equals(Object obj)
        {
            return (obj != null) && (obj is SeatId) && (((SeatId) obj)._seatId == _seatId);
        }
    }
}
