/*
 * Game state that records one all-in on top of the previous state, which it wraps. The constructor
 * computes the player's new bet, the new round pot and how far the all-in exceeds the largest bet,
 * and the overrides read these values. Only an all-in above the current largest bet counts as a
 * raise, moving the largest bet, last bettor, raise count and minimum next raise; a shorter all-in
 * leaves those to the previous state.
 */
using System;
using System.Collections.Generic;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Event.Table;
using Weltador.Holdem.PlayerStates;

namespace Weltador.Holdem.GameStates.Modifiers {
	public class AllInState : WrappedGameState {
        private readonly AllInEvent _event;
        private readonly long _newBetSize;
        private readonly long _newPotSize;
        private readonly PlayerState _playerState;
        private readonly long _raise;

		public AllInState(GameState gameState, AllInEvent @event) : base(gameState) {
            _event = @event;
            var state = base.GetPlayer(_event.PlayerId);
            // The round pot grows by the all-in total minus what the player had already bet; e.g.
            // pot 300, prior bet 50 and total 400 give 650, and with a largest bet of 200 the
            // raise is 200.
            _newPotSize = base.GetRoundPotSize() + _event.TotalAmount - state.GetBet();
            _newBetSize = _event.TotalAmount;
            var raise = _newBetSize - base.GetLargestBet();
            if (raise < 0) {
                raise = 0;
            }
            _raise = raise;

            // The object initializer sets the nested state's fields after its constructor runs;
            // _gameState here is the state before the all-in.
            _playerState = new NestedWrappedPlayerState(state){_gameState = _gameState, _event = _event, _newBetSize = _newBetSize};
        }

        public class NestedWrappedPlayerState : WrappedPlayerState {
            public AllInEvent _event;
            public GameState _gameState;
            public long _newBetSize;

            public NestedWrappedPlayerState(PlayerState playerState) : base(playerState) {}

            public override long GetBet() {
                return _newBetSize;
            }

            public override long GetTotalInvestment() {
                return base.GetTotalInvestment() + _event.MovedAmount;
            }

            public override long GetStack() {
                // The whole stack has gone into the bet.
                return 0;
            }

            public override  PlayerId GetPlayerId() {
                return _event.PlayerId;
            }

            public override  bool HasFolded(){
                return false;
            }
            public override  bool HasChecked(){
                return false;
            }
            public override  IList<long> GetBetProgression() {
                var res = new List<long>();
                // Starts from the bet progression of the previous state's last bettor, empty if
                // there is none, and appends the amount this all-in moved.
                if (_gameState.GetLastBettor() != null) {
                    res.AddRange(_gameState.GetPlayer(_gameState.GetLastBettor()).GetBetProgression());
                }
                res.Add(_event.MovedAmount);
                return res;
            }
        }

        public override PlayerState GetPlayer(PlayerId playerId) {
            if (_event.PlayerId.Equals(playerId)) {
                return _playerState;
            }
            return _gameState.GetPlayer(playerId);
        }

        public override long GetLargestBet() {
            if (_raise <= 0) {
                return _gameState.GetLargestBet();
            }
            return _newBetSize;
        }

        public override long GetMinNextRaise() {
            // A raise can only grow the minimum next raise, never shrink it.
            return Math.Max(_raise, _gameState.GetMinNextRaise());
        }


        public override long GetRoundPotSize() {
            return _newPotSize;
        }

        public override HoldemTableTreeEvent GetLastEvent() {
            return _event;
        }

        public override PlayerId GetLastBettor() {
            if (_raise <= 0) {
                return _gameState.GetLastBettor();
            }
            return _event.PlayerId;
        }
        
        public override int GetNbRaises() {
            var nbRaises = _gameState.GetNbRaises();
            if (_raise > 0) {
                return nbRaises + 1;
            }
            return nbRaises;
        }

        public long GetRaise() {
            return _raise;
        }

		public override void AcceptVisitor(IGameStateVisitor visitor) {
			visitor.VisitAllInState(this);
		}

		public AllInEvent GetEvent() {
			return _event;
		}
	}
}
