/*
 * Read-only view of one player as seen in a given game state, returned by GetPlayer on game
 * states. Subclasses supply each answer, and BasePlayerState derives the all-in and
 * actively-playing flags from the stack and fold status.
 */
using System.Collections.Generic;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Elements.Table;

namespace Weltador.Holdem.PlayerStates {
    public abstract class PlayerState {
        public abstract PlayerId GetPlayerId();
        public abstract SeatId GetSeatId();
        public abstract HashSet<Card> GetCards();
        public abstract long GetStack();
        public abstract long GetBet();
        public abstract long GetTotalInvestment();
        public abstract IList<long> GetBetProgression();
        public abstract bool HasFolded();
        public abstract bool IsSmallBlind();
        public abstract bool IsBigBlind();
        public abstract bool IsAllIn();
        public abstract bool IsActivelyPlaying();
        public abstract bool HasChecked();
    }
}
