/*
 * Immutable player identity made of an id and a name, and the base of SeatedPlayer and
 * ShowdownPlayer; equality and hashing depend only on the id.
 */
using System;

namespace Weltador.Holdem.Elements.Player
{
    public class Player
    {
        private readonly PlayerId _id;

        private readonly string _name;

        public Player(PlayerId id, string name)
        {
            _id = id;
            _name = name;
        }

        public Player(Player player)
            : this(player.Id, player.Name)
        {
        }

        /// <summary>
        /// Leaves id and name null for subclasses that use their own parameterless constructors.
        /// </summary>
        protected Player()
        {
        }

        public PlayerId Id
        {
            get { return _id; }
        }

        public string Name
        {
            get { return _name; }
        }

        public override string ToString()
        {
            return Name + " (" + Id + ")";
        }

        public override int GetHashCode()
        {
            int prime = 31;
            int result = 1;
            // Gives 31 plus the id's hash, or 31 alone when the id is null.
            result = prime * result + ((_id == null) ? 0 : _id.GetHashCode());
            return result;
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }
            if (obj == null)
            {
                return false;
            }
            // The type test accepts any subclass, so a SeatedPlayer, a ShowdownPlayer and a plain
            // Player with the same id all equal one another.
            if (!(obj is Player))
            {
                return false;
            }
            Player other = (Player)obj;
            if (_id == null)
            {
                if (other._id != null)
                {
                    return false;
                }
            }
            else if (!_id.Equals(other._id))
            {
                return false;
            }
            return true;
        }
    }
}
