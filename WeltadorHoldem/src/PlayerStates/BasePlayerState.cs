/*
 * Derives all-in as an empty stack, and active play as neither folded nor all-in.
 */
namespace Weltador.Holdem.PlayerStates {
    public abstract class BasePlayerState : PlayerState {

        public override bool IsAllIn() {
            return GetStack() == 0;
        }

        public override bool IsActivelyPlaying() {
            return !HasFolded() && !IsAllIn();
        }
    }
}
