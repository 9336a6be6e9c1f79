/*
 * Drives a notification animation by trigger name and exposes an observable state that other code
 * sets through SetState.
 */
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class NotificationAni : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;

        public enum AniState
        {
            Wait,
            PullDown,
            PullDownEnd,
            Popup,
            PopupEnd,
            Stop,
        }

        public ReactiveProperty<AniState> NotificationAniState = new ReactiveProperty<AniState>();

        public void SetState(AniState state)
        {
            NotificationAniState.Value = state;
        }

        public void SetTrigger(AniState state)
        {
            // The trigger name is the enum member's name, so PullDown fires "PullDown".
            this._animator.SetTrigger(state.ToString());
        }
    }    
}
