/*
 * Shows a betting-timer animation on a player avatar. SetValue scrubs the Animator to the elapsed
 * fraction of the betting time and switches between basic and extra time, while the Unknown type
 * hides and stops it. Awake also watches BettingType, so setting Unknown from elsewhere hides the
 * timer too.
 */
using System;
using UniRx;
using UnityEngine;
using Assets.Scripts.GameDataModels.Table;

namespace Assets.Scripts.UI.Popup.GameTable
{
    public class TimeBankAvatar : MonoBehaviour
    {
        public Animator TimeBankAni;

        public ReactiveProperty<BettingTimeTypes> BettingType = new ReactiveProperty<BettingTimeTypes>();
        public ReactiveProperty<int> BettingTime = new ReactiveProperty<int>();

        void Awake()
        {
            // ObserveEveryValueChanged polls the value each frame and fires only when it differs
            // from the last one seen.
            BettingType.ObserveEveryValueChanged(v => v.Value).Where(_ => TimeBankAni != null).Subscribe(type =>
            {
                if (type.Equals(BettingTimeTypes.Unknown))
                {
                    gameObject.SetActive(false);
                    TimeBankAni.ResetTrigger("IsExtraTime");
                    TimeBankAni.Stop();
                }
            }).AddTo(gameObject);
        }

        public void OnUnSubscribe()
        {
            gameObject.SetActive(false);
            TimeBankAni.Stop();
        }

        public void SetValue(float bettingTime, float remainingTime, BettingTimeTypes type)
        {
            if (TimeBankAni == null)
            {
                return;
            }

            BettingType.Value = type;
            // Speed is the reciprocal of bettingTime, so a clip of one second stretches across the
            // whole betting time.
            TimeBankAni.speed = 1 / bettingTime;

            // Elapsed fraction: bettingTime 20 and remainingTime 5 give 0.75, so playback resumes
            // three quarters in.
            var normalized = 1f - remainingTime / bettingTime;

            switch (type)
            {
                case BettingTimeTypes.Basic:
                    if (!gameObject.activeSelf)
                    {
                        gameObject.SetActive(true);
                    }

                    TimeBankAni.Play(TimeBankAni.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, normalized);
                    break;
                case BettingTimeTypes.Extra:
                    if (!gameObject.activeSelf)
                    {
                        gameObject.SetActive(true);
                    }

                    // The trigger moves the Animator toward its extra-time state, and Play then
                    // restarts the current state at the elapsed fraction.
                    TimeBankAni.SetTrigger("IsExtraTime");
                    TimeBankAni.Play(TimeBankAni.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, normalized);
                    break;
                case BettingTimeTypes.Unknown:
                    gameObject.SetActive(false);
                    TimeBankAni.ResetTrigger("IsExtraTime");
                    TimeBankAni.Stop();
                    break;
            }
        }
    }
}
