/*
 * Pairs a seated player with the best hand found for them at showdown, or null when there is none.
 * CompareTo orders these pairs so that a sort puts the strongest hand first.
 * GetSavedShowdownPlayer turns a pair into an immutable ShowdownPlayer.
 */
using System;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Hands;

namespace Weltador.Holdem.Elements.Player
{
	public class MutableShowdownPlayer : IComparable<MutableShowdownPlayer>
	{
	    private readonly Hand _bestHand;
	    private readonly MutableSeatedPlayer _player;

	    public MutableShowdownPlayer(MutableSeatedPlayer player, Hand bestHand)
		{
			_player = player;
			_bestHand = bestHand;
		}

		public MutableSeatedPlayer Player
		{
			get { return _player; }
		}

		public Hand BestHand
		{
			get { return _bestHand; }
		}

		/// <summary>
		/// The Hand comparison has its operands swapped so an ascending sort runs from best to
		/// worst. A null hand counts as worse than any hand, so players holding a hand and null
		/// sort as hand, then null.
		/// </summary>
		public int CompareTo(MutableShowdownPlayer o)
		{
			if (BestHand == null && o.BestHand == null)
			{
				return 0;
			}
			else if (BestHand == null)
			{
				return 1;
			}
			else if (o.BestHand == null)
			{
				return -1;
			}
			else
			{
				return o.BestHand.CompareTo(BestHand);
			}
		}

		public ShowdownPlayer GetSavedShowdownPlayer()
		{
			if (BestHand != null)
			{
				return new ShowdownPlayer(_player.Snapshot, BestHand.GetCards(), _player.PocketCards, BestHand.Description);
			}
			// With null cards the ShowdownPlayer constructor stores no cards or description, and
			// its ToString reports a muck.
			return new ShowdownPlayer(_player.Snapshot, null, null, null);
		}

		public override string ToString()
		{
			if (BestHand != null)
			{
				return _player + " has a " + BestHand;
			}
			else
			{
				return _player + " mucks";
			}
		}

		/// <summary>
		/// Hash and Equals look only at the best hand, so two different players with equal hands
		/// are equal.
		/// </summary>
		public override int GetHashCode()
		{
			int prime = 31;
			int result = 1;
			result = prime * result + ((BestHand == null) ? 0 : BestHand.GetHashCode());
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
			if (GetType() != obj.GetType())
			{
				return false;
			}
			MutableShowdownPlayer other = (MutableShowdownPlayer)obj;
			if (_bestHand == null)
			{
				if (other._bestHand != null)
				{
					return false;
				}
			}
			else if (!this.BestHand.Equals(other.BestHand))
			{
				return false;
			}
			return true;
		}
	}
}
