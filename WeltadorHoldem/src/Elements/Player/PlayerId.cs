using System;
using ProtoBuf;

namespace Weltador.Holdem.Elements.Player
{
    /// <summary>
    /// A player's id; equal ids are the same player, also under == and !=.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class PlayerId
    {
        [ProtoMember(1)]
        private readonly long _id;

        private PlayerId() { }

        public PlayerId(long id)
        {
            _id = id;
        }

        public long Id { get { return _id; } }

        public override bool Equals(object obj)
        {
            var other = obj as PlayerId;
            return !ReferenceEquals(other, null) && other._id == _id;
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        public static bool operator ==(PlayerId a, PlayerId b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(PlayerId a, PlayerId b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return "#" + _id;
        }
    }
}
