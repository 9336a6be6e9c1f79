/*
 * Shared betting arithmetic and table navigation for game states, built only from abstract queries
 * (largest bet, seat map, GetPlayer, pot sizes) that subclasses answer. Call and raise limits
 * compare the largest bet with the player's current bet, capped by stack. Seat walks wrap modulo
 * the table's maximum player count, and active-player walks build on them. History visiting and
 * ToString recurse through GetPreviousGameState before acting, so earlier states come first.
 */
using System.Collections.Generic;
using System.Linq;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Elements.Table;
using Weltador.Holdem.PlayerStates;
using Weltador.Holdem.Utility;

namespace Weltador.Holdem.GameStates {
    public abstract class BaseGameState : GameState {
        public override long GetDeficit(PlayerId playerId) {
            return GetLargestBet() - GetPlayer(playerId).GetBet();
        }

        /// <summary>
        /// Capped by the stack, so a short stack can only call all-in; e.g. a deficit of 300 with a
        /// stack of 120 gives 120.
        /// </summary>
        public override long GetCallValue(PlayerId playerId) {
            var playerState = GetPlayer(playerId);
            return System.Math.Min(GetLargestBet() - playerState.GetBet(), playerState.GetStack());
        }

        public override bool IsAllowedToRaise(PlayerId playerId) {
            var playerState = GetPlayer(playerId);
            // Calling would already take the whole stack, so nothing is left to raise with.
            if (GetLargestBet() - playerState.GetBet() >= playerState.GetStack()) {
                return false;
            }
            var allSeatedPlayers = GetAllSeatedPlayers();
            // Raising also needs at least one other seated player who has neither folded nor gone
            // all-in.
            return allSeatedPlayers.Any(otherPlayer => !otherPlayer.GetPlayerId().Equals(playerId) && otherPlayer.IsActivelyPlaying());
        }

        public override long GetLowerRaiseBound(PlayerId playerId) {
            var playerState = GetPlayer(playerId);
            // The minimum raise is cut to what remains after calling, and never goes below 0; e.g.
            // stack 300, bet 50 and largest bet 200 leave 150, so a minimum raise of 200 becomes
            // 150.
            return System.Math.Max(0, System.Math.Min(GetMinNextRaise(), playerState.GetStack() - (GetLargestBet() - playerState.GetBet())));
        }

        public override long GetUpperRaiseBound(PlayerId playerId) {
            var playerState = GetPlayer(playerId);
            var nextPlayerState = playerId;
            long maxOpponentsStake = 0;
            // Walks the active players from this one, stopping on reaching this player or when
            // none is found, and keeps the largest bet plus stack among the opponents.
            while (true) {
                var currentPlayerState = GetNextActivePlayerAfter(nextPlayerState);
                if (currentPlayerState == null) {
                    break;
                }
                nextPlayerState = currentPlayerState.GetPlayerId();
                if (currentPlayerState.GetPlayerId().Equals(playerId)) {
                    break;
                }
                maxOpponentsStake = System.Math.Max(maxOpponentsStake, currentPlayerState.GetBet() + currentPlayerState.GetStack());
            }

            // No raise can exceed what this player or the richest opponent can put in; e.g. own
            // bet 100 plus stack 500, opponent maximum 400 and largest bet 200 give 200.
            var min = System.Math.Min(playerState.GetStack() + playerState.GetBet(), maxOpponentsStake);
            return System.Math.Max(0, min - GetLargestBet());
        }

        public override long GetGamePotSize() {
            return GetPreviousRoundsPotSize() + GetRoundPotSize();
        }

        public override bool HasBet() {
            return GetLargestBet() > 0;
        }
        public override HashSet<PlayerState> GetAllSeatedPlayers() {
            var playerIds = GetSeatMap().Values;
            var states = new HashSet<PlayerState>();
            foreach (var playerId in playerIds) {
                states.Add(GetPlayer(playerId));
            }
            return states;
        }
        public override PlayerState GetDefaultWinner() {
            var playerIds = GetSeatMap().Values;
            PlayerState res = null;
            // Returns the only player who has not folded, or null as soon as a second one appears
            // or when none remain.
            foreach (var state in playerIds.Select(GetPlayer).Where(state => !state.HasFolded())) {
                if (res != null) {
                    return null;
                }
                res = state;
            }
            return res;
        }

        public IEnumerable<KeyValuePair<PlayerId, SeatId>> Reverse(ReadOnlyDictionary<SeatId, PlayerId> dict) {
            return dict.Select((kv) => new {kv, kv.Key}).Select(a => new {a, k = a.kv.Value}).Select(a => new KeyValuePair<PlayerId, SeatId>(a.k, a.a.kv.Key));
        }

        public override PlayerState GetNextSeatedPlayerAfter(PlayerId startPlayer) {
            var seats = GetSeatMap();
            // ToDictionary throws if one player holds two seats, and the indexer below throws if
            // startPlayer is not seated.
            var playerToPosition = Reverse(GetSeatMap()).ToDictionary(seat => seat.Key, seat => seat.Value);
            int nbPlayers = GetTableConfiguration().MaxNbPlayers;
            var seat = playerToPosition[startPlayer];
            PlayerId player;
            do {
                // Wraps past the last seat; with MaxNbPlayers 6, seat 5 is followed by seat 0.
                seat = new SeatId((seat.GetId()+1) % nbPlayers);
                player = seats.ContainsKey(seat) ? seats[seat] : null;
            } while (player == null);

            if (player.Equals(startPlayer)) {
                return null;
            }
            return GetPlayer(player);
        }

        public override PlayerState GetNextActivePlayerAfter(PlayerId startPlayerId) {
            PlayerState player;
            var id = startPlayerId;
            do {
                player = GetNextSeatedPlayerAfter(id);
                if (player == null) {
                    return null;
                }
                id = player.GetPlayerId();
                // Every other seated player is folded or all-in.
                if (id.Equals(startPlayerId)) {
                    return null;
                }
            } while (!player.IsActivelyPlaying());
            return player;
        }

        public override void AcceptHistoryVisitor(IGameStateVisitor visitor, GameState start) {
            // The start state is not visited, and earlier states are visited before this one.
            if (this == start) {
                return;
            }
            GetPreviousGameState().AcceptHistoryVisitor(visitor, start);
            AcceptVisitor(visitor);
        }

        public override string ToString() {
            return GetPreviousGameState() + "\r\n" + GetLastEvent();
        }
    }
}
