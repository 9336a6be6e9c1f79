using System;
using UniRx;

namespace Assets.TableData
{
    public static class ReactivePropertyDelayExtensions
    {
        /// <summary>
        /// Sets the value after the delay, then runs onSet. A delay of 0 or less sets it at once,
        /// so catch-up replays stay in order.
        /// </summary>
        public static void DelayValue<T>(this ReactiveProperty<T> property, float seconds, T value, Action onSet = null)
        {
            if (seconds <= 0f)
            {
                property.Value = value;
                if (onSet != null) onSet();
                return;
            }

            Observable.Timer(TimeSpan.FromSeconds(seconds)).Subscribe(_ =>
            {
                property.Value = value;
                if (onSet != null) onSet();
            });
        }
    }
}
