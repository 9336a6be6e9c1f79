/*
 * Pairs a player's id and name with a mutable chip stack. Equality and hashing depend on the id
 * alone, never on the chips. Snapshot hands out an immutable Player holding only the id and name.
 */
using System.Collections.Generic;
using Weltador.Holdem.Elements.Chips;

namespace Weltador.Holdem.Elements.Player
{
	public class MutablePlayer
	{
		private readonly PlayerId _id;
		private readonly string _name;
		private readonly Chips.Chips _stack;

		public MutablePlayer(PlayerId id, string name, long initialNbChips)
		{
			_id = id;
			_name = name;

			_stack = new Chips.Chips(initialNbChips);
		}

		/// <summary>
		/// Built from a plain Player, the stack starts at zero chips; built from a SeatedPlayer, it
		/// starts at that snapshot's StackValue.
		/// </summary>
		public MutablePlayer(Player player)
			: this(player.Id, player.Name, 0)
		{
		}

		public MutablePlayer(SeatedPlayer player)
			: this(player.Id, player.Name, player.StackValue)
		{
		}

		public PlayerId Id { get { return _id; } }
		public string Name { get { return _name; } }
		public Chips.Chips Stack { get { return _stack; } }
		/// <summary>
		/// Builds a new Player on every read, and it carries no chip information.
		/// </summary>
		public Player Snapshot { get { return new Player(Id, Name); } }

		public override string ToString()
		{
			return Name + " (" + Id + ")";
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
			if (GetType() != obj.GetType())
			{
				return false;
			}
			MutablePlayer other = (MutablePlayer)obj;
			// Only the id is compared; name and stack play no part.
			return _id == other._id;
		}

		public override int GetHashCode()
		{
			return _id == null ? 0 : _id.GetHashCode();
		}
	}
}
