/*
 * Tracks one player at a table: the chip stack shared with the wrapped MutablePlayer, a separate
 * pile of bet chips, pocket cards, and the folded, sitting-in and waiting flags. Transfers to the
 * bet pile and Snapshot lock on the instance, so a snapshot never sees half of a transfer made
 * through these methods. Dealing cards and the flag setters take no lock. Snapshot produces an
 * immutable SeatedPlayer, and the SeatedPlayer constructor rebuilds a mutable one from it.
 */
using System;
using System.Collections.Generic;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Elements.Table;

namespace Weltador.Holdem.Elements.Player
{
	public class MutableSeatedPlayer
	{
		private readonly Chips.Chips _betChips;
		private readonly MutablePlayer _player;
		private readonly IList<Card> _pocketCards;
		private bool _folded = false;
		private bool _sittingIn = false;
		private bool _isWaitForJoin = false;
		private int _rank;
		private string _countryCode;

		/// <summary>
		/// The stack belongs to the passed MutablePlayer, so this changes the caller's player too:
		/// its stack is discarded and then filled from a fresh pile of buyIn chips.
		/// </summary>
		public MutableSeatedPlayer(MutablePlayer player, int buyIn)
		{
			_player = player;
			
			player.Stack.Discard();
			
			Chips.Chips buyInChips = new Chips.Chips(buyIn);

			// Set the player's stack to the buy-in amount
			buyInChips.TransferAllChipsTo(player.Stack);

			_betChips = new Chips.Chips(0);
			_pocketCards = new List<Card>();
			_sittingIn = false;
			_folded = false;
			SeatId = new SeatId();
		}

		public MutableSeatedPlayer(SeatedPlayer seatedPlayer)
		{
			// Rebuilding from a snapshot creates a new MutablePlayer whose stack is StackValue and
			// restores the bet pile. Folded is reset, pocket cards start empty and a new SeatId is
			// used instead of the snapshot's.
			_player = new MutablePlayer(seatedPlayer);
			_betChips = new Chips.Chips(seatedPlayer.BetChipsValue);
			_pocketCards = new List<Card>();
			_sittingIn = seatedPlayer.IsSittingIn;
			_folded = false;
			SeatId = new SeatId();
			_isWaitForJoin = seatedPlayer.IsWaitForJoin;
			_rank = seatedPlayer.Rank;
			_countryCode = seatedPlayer.CountryCode;
		}

		public MutableSeatedPlayer(MutablePlayer player, int buyIn, bool sittingIn)
			: this(player, buyIn)
		{
			// Runs after the chained constructor, which had already set sittingIn to false.
			_sittingIn = sittingIn;
		}

		public PlayerId Id { get { return _player.Id; } }
		public SeatId SeatId { get; set; }
		public Chips.Chips Stack { get { return _player.Stack; } }
		public Chips.Chips BetChips { get { return _betChips; } }
		public bool IsFolded { get { return _folded; } }

		public bool IsBroke
		{
			get
			{
				lock (this)
				{
					return _player.Stack.Value <= 0;
				}
			}
		}

		public bool IsSittingIn { get { return _sittingIn; } }
		public bool IsWaitForJoin { get { return _isWaitForJoin; } }

		public SeatedPlayer Snapshot
		{
			get
			{
				lock (this)
				{
					// Avatar, rebuy, add-on, tourney and bounty values are not set here, so the
					// snapshot carries their defaults.
					var param = new SeatedPlayerParameters
					{
						Id = Id,
						Name = _player.Name,
						SeatId = SeatId,
						StackValue = Stack.Value,
						BetChipsValue = BetChips.Value,
						Rank = _rank,
						SittingIn = _sittingIn,
						Folded = _folded,
						IsWaitForJoin = _isWaitForJoin,
						CountryCode = _countryCode
					};
					return new SeatedPlayer(param);
				}
			}
		}

		public IList<Card> PocketCards { get { return _pocketCards; } }

		public void TransferAmountToBetPile(int amount)
		{
			lock (this)
			{
				Stack.TransferAmountTo(amount, BetChips);
			}
		}

		public void TransferAllChipsToBetPile()
		{
			lock (this)
			{
				Stack.TransferAllChipsTo(BetChips);
			}
		}

		public void DealPocketCard(params Card[] cards)
		{
			foreach (Card card in cards)
			{
				_pocketCards.Add(card);
			}
		}

		public void ClearPocketCards()
		{
			_pocketCards.Clear();
		}

		public void SetFolded()
		{
			_folded = true;
		}

		public override string ToString()
		{
			return Id + ": (" + Stack + " in chips)";
		}

		public override int GetHashCode()
		{
			int prime = 31;
			int result = 1;
			// The hash is 31 plus the player's id cast to int, which keeps it consistent with
			// Equals, which compares the wrapped players by id.
			result = (int) (prime * result + ((_player == null) ? 0 : _player.Id.Id));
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
			MutableSeatedPlayer other = (MutableSeatedPlayer)obj;
			if (_player == null || other._player == null)
			{
				return false;
			}
			return _player.Equals(other._player);
		}

		public void SetSittingIn(bool sittingIn)
		{
			_sittingIn = sittingIn;
		}
	}
}
