/*
 * Identifies a table by id and name; ordering, equality and hashing depend only on the id, never
 * on the name.
 */
using System;

namespace Weltador.Holdem.Elements.Table
{
	public class Table : IComparable<Table>
	{
		protected readonly TableId _id;

		protected String _name;

		public Table(TableId id, String name)
		{
			_id = id;
			_name = name;
		}

	    /// <summary>
	    /// Leaves id and name null.
	    /// </summary>
	    public Table()
	    {
	    }

	    public TableId Id { get { return _id; } }

        public string Name { get { return _name; } }

		/// <summary>
		/// Reduces the difference of the two ids to its sign, so callers only ever get -1, 0 or 1.
		/// </summary>
		public int CompareTo(Table o)
		{
			long diff = (_id.Id - o._id.Id);
			if (diff > 0)
			{
				return 1;
			}
			else if (diff < 0)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}

        public override string ToString()
		{
            return Name + " (" + Id + ")";
		}

		public override int GetHashCode()
		{
			int prime = 31;
			int result = 1;
			result = prime * result + ((_id == null) ? 0 : _id.GetHashCode());
			return result;
		}

		public override bool Equals(Object obj)
		{
			if (this == obj)
			{
				return true;
			}
			if (obj == null)
			{
				return false;
			}
			if (!(obj is Table))
			{
				return false;
			}
			Table other = (Table)obj;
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
