/*
 * Defines the read-only queries a Hold'em game state must answer. These cover the table
 * configuration and seat map, the players and the dealer, pot sizes for the round, previous rounds
 * and whole game, and per-player betting limits. Each state also exposes its previous state and
 * its last event. Two visitor entry points, one of which also takes a starting GameState, accept
 * an IGameStateVisitor. Every member is abstract, so all behavior lives in subclasses.
 */
using System.Collections.Generic;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Elements.Table;
using Weltador.Holdem.Event.Table;
using Weltador.Holdem.PlayerStates;
using Weltador.Holdem.Utility;

namespace Weltador.Holdem.GameStates
{
    public abstract class GameState
    {
        public abstract TableConfiguration GetTableConfiguration();
        public abstract ReadOnlyDictionary<SeatId, PlayerId> GetSeatMap();
        public abstract PlayerState GetPlayer(PlayerId playerId);
        public abstract HashSet<PlayerState> GetAllSeatedPlayers();
        public abstract PlayerId GetDealer();

        /// <summary>
        ///     Gets the player who was the last to bet, if any.
        /// </summary>
        public abstract PlayerId GetLastBettor();
        public abstract PlayerId GetNextToAct();
        public abstract long GetPreviousRoundsPotSize();
        public abstract long GetRoundPotSize();
        public abstract long GetGamePotSize();
        public abstract long GetLargestBet();
        public abstract long GetMinNextRaise();
        public abstract Round GetRound();
        public abstract HashSet<Card> GetCommunityCards();
        public abstract GameState GetPreviousGameState();
        public abstract HoldemTableTreeEvent GetLastEvent();

        /// <summary>
        /// These per-player queries take a PlayerId and return a chip amount or a yes/no
        /// permission. What they return for a player who is not seated is left to the subclass.
        /// </summary>
        public abstract long GetDeficit(PlayerId playerId);
        public abstract long GetCallValue(PlayerId playerId);
        public abstract long GetLowerRaiseBound(PlayerId playerId);
        public abstract long GetUpperRaiseBound(PlayerId playerId);
        public abstract bool IsAllowedToRaise(PlayerId playerId);
        public abstract int GetNbPlayers();
        public abstract bool HasBet();
        public abstract int GetNbRaises();
        public abstract PlayerState GetNextActivePlayerAfter(PlayerId playerId);

        /// <summary>
        ///     Finds the next seated but not (necessarily) active player
        ///     after playerId who is not a spectator.
        /// </summary>
        public abstract PlayerState GetNextSeatedPlayerAfter(PlayerId playerId);
        /// <summary>
        /// Takes a starting state alongside the visitor; how far the visit reaches is decided by
        /// the implementation.
        /// </summary>
        public abstract void AcceptHistoryVisitor(IGameStateVisitor visitor, GameState start);
        public abstract void AcceptVisitor(IGameStateVisitor visitor);
        public abstract PlayerState GetDefaultWinner();

    }
}
