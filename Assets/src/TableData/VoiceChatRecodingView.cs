/*
 * Runs a recording countdown. RecodeStart cancels any earlier countdown, refills RemainingSeconds,
 * shows the object and lowers the value every frame until it reaches 0. RecodeStop ends the
 * countdown and hides the object. Reaching 0 does not stop the subscription; only RecodeStop or
 * destruction does.
 */
using System;
using UniRx;
using UnityEngine;

namespace Assets.TableData
{
    /// <summary>
    /// The recording indicator: shown while the hero records a voice message, counting
    /// RemainingSeconds down from RecordSeconds to 0.
    /// </summary>
    public class VoiceChatRecodingView : MonoBehaviour
    {
        public float RecordSeconds = 10f;
        public readonly ReactiveProperty<float> RemainingSeconds = new ReactiveProperty<float>();

        private IDisposable _countdown;

        public void RecodeStart()
        {
            // Stopping first ensures that a second start cannot leave two subscriptions both
            // counting down.
            RecodeStop();
            RemainingSeconds.Value = RecordSeconds;
            gameObject.SetActive(true);
            // Time.deltaTime follows Time.timeScale, so slowing time also slows the countdown.
            // AddTo(this) disposes the subscription if the component is destroyed.
            _countdown = Observable.EveryUpdate()
                .Subscribe(_ => RemainingSeconds.Value = Mathf.Max(0f, RemainingSeconds.Value - Time.deltaTime))
                .AddTo(this);
        }

        public void RecodeStop()
        {
            if (_countdown != null)
            {
                _countdown.Dispose();
                _countdown = null;
            }
            // Hides the object even if no countdown was started.
            gameObject.SetActive(false);
        }
    }
}
