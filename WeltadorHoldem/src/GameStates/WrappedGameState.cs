/*
 * Base for states that each record one event over the previous state: each query here forwards to
 * the wrapped state, and subclasses override only what their event changes. The wrapped state is
 * also the previous state, which the history visitor and ToString in BaseGameState follow back to
 * the root.
 */
using System.Collections.Generic;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Elements.Table;
using Weltador.Holdem.PlayerStates;
using Weltador.Holdem.Utility;

namespace Weltador.Holdem.GameStates {
	public abstract class WrappedGameState : BaseGameState {
		/// <summary>
		/// The state before this event; subclasses read it directly when delegating.
		/// </summary>
		protected readonly GameState _gameState;

		protected WrappedGameState(GameState gameState) {
			_gameState = gameState;
		}

		public override long GetLargestBet() {
			return _gameState.GetLargestBet();
		}

		public override long GetMinNextRaise() {
			return _gameState.GetMinNextRaise();
		}

		public override long GetPreviousRoundsPotSize() {
			return _gameState.GetPreviousRoundsPotSize();
		}

		public override long GetRoundPotSize() {
			return _gameState.GetRoundPotSize();
		}

		public override Round GetRound() {
			return _gameState.GetRound();
		}

		public override HashSet<Card> GetCommunityCards() {
			return _gameState.GetCommunityCards();
		}

		public override PlayerId GetDealer() {
			return _gameState.GetDealer();
		}

		public override GameState GetPreviousGameState() {
			return _gameState;
		}

		public override PlayerId GetLastBettor() {
			return _gameState.GetLastBettor();
		}

		public override PlayerId GetNextToAct() {
			return _gameState.GetNextToAct();
		}

		public override PlayerState GetPlayer(PlayerId playerId) {
			return _gameState.GetPlayer(playerId);
		}

		public override ReadOnlyDictionary<SeatId, PlayerId> GetSeatMap() {
			return _gameState.GetSeatMap();
		}

		public override TableConfiguration GetTableConfiguration() {
			return _gameState.GetTableConfiguration();
		}

		public override int GetNbRaises() {
			return _gameState.GetNbRaises();
		}

		public override int GetNbPlayers() {
			return _gameState.GetNbPlayers();
		}
	}
}
