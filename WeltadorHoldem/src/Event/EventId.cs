/*
 * Holds an event number as an immutable value, with the same equality, hashing and '#'-prefixed
 * text as the table id.
 */
namespace Weltador.Holdem.Event
{
    /// <summary>
    /// EventID
    /// </summary>
    public class EventId
    {
        private readonly long _id;
        /// <summary>
        /// The parameterless constructor gives id 0.
        /// </summary>
        public EventId() : this(0L) { }

        public EventId(long eventId)
        {
            _id = eventId;
        }

        public long Id
        {
            get { return _id; }
        }

        public override string ToString()
        {
            return "#" + _id;
        }

        public override int GetHashCode()
        {
            int prime = 31;
            int result = 1;
            result = prime * result + (int)(_id ^ (_id >> 32));

            return result;
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            if (obj == null)
                return false;
            // An exact type match is required, so an instance of a derived class never equals a
            // plain EventId, even with the same number.
            if (GetType() != obj.GetType())
                return false;
            EventId other = (EventId)obj;
            return _id == other.Id;
        }
    }
}
