using System.Collections.Generic;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Elements.Table;

namespace Weltador.Holdem.PlayerStates
{
    /// <summary>
    /// Forwards every query to the wrapped player state; subclasses override what changes, and
    /// IsAllIn and IsActivelyPlaying follow from the overridden stack and fold.
    /// </summary>
    public abstract class WrappedPlayerState : BasePlayerState
    {
        private readonly PlayerState _playerState;

        protected WrappedPlayerState(PlayerState playerState)
        {
            _playerState = playerState;
        }

        public override PlayerId GetPlayerId() { return _playerState.GetPlayerId(); }
        public override SeatId GetSeatId() { return _playerState.GetSeatId(); }
        public override HashSet<Card> GetCards() { return _playerState.GetCards(); }
        public override long GetStack() { return _playerState.GetStack(); }
        public override long GetBet() { return _playerState.GetBet(); }
        public override long GetTotalInvestment() { return _playerState.GetTotalInvestment(); }
        public override IList<long> GetBetProgression() { return _playerState.GetBetProgression(); }
        public override bool HasFolded() { return _playerState.HasFolded(); }
        public override bool IsSmallBlind() { return _playerState.IsSmallBlind(); }
        public override bool IsBigBlind() { return _playerState.IsBigBlind(); }
        public override bool HasChecked() { return _playerState.HasChecked(); }
    }
}
