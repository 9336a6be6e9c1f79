/*
 * Measures the round-trip time of socket pings and publishes a PingStatus band through
 * CurrentPingStatus. PingCheck starts a stopwatch and sends a ping; OnPingResponse reads the
 * elapsed time, classifies it and schedules the next ping ten seconds later. A one-second interval
 * also classifies the still-running stopwatch while a reply is pending, so a slow or missing reply
 * lowers the status before it arrives. Initialize starts or stops the whole cycle as the
 * IgnorePingCheck setting changes.
 */
using System;
using System.Diagnostics;
using Assets.Scripts.ManageObject;
using Norsatix.Services.Protocol;
using UniRx;
using UnityEngine;
using Debug = Rb.Common.GameLog;
using Observable = UniRx.Observable;

namespace Assets.Scripts.Services.HealthCheck
{
    public class PingCheckManager
    {
        public readonly ReactiveProperty<PingStatus> CurrentPingStatus = new ReactiveProperty<PingStatus>();

        private readonly Stopwatch _pingStopWatch = new Stopwatch();
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        /// <summary>
        /// Milliseconds the previous Ping send call took, sent along with the next ping.
        /// </summary>
        private int _lastPingTime;
        public long LastPingRoundTripTimeMilliseconds;

        /// <summary>
        /// Captured at start. Any later difference makes every check report
        /// NetworkReachablilityChanged until the checker is restarted.
        /// </summary>
        private NetworkReachability _lastNetworkReachability;

        private bool _isPingCheckerStart;

        public bool IsWifi
        {
            get { return (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork); }
        }

        public void Initialize()
        {
            ManageObjectFacade.ClientConfigModel.IgnorePingCheck.ObserveEveryValueChanged(v => v.Value, FrameCountType.Update, false)
                .Subscribe(isIgnorePingCheck =>
                {
                    if (isIgnorePingCheck)
                    {
                        Stop();
                    }
                    else
                    {
                        StartPingCheck();
                    }
                });
        }

        public void StartPingCheck()
        {
            if (_isPingCheckerStart)
                return;

            _lastNetworkReachability = Application.internetReachability;

            PingCheck();

            // After a reply, the stopwatch stays stopped at LastPingRoundTripTimeMilliseconds, so
            // ticks do nothing until the next ping resets it. Example: the last reply took 300 ms
            // and the next ping goes unanswered. Ticks then report Bad near 1 s, VeryBad after 2
            // s, Warning after 5 s and Error after 10 s.
            Observable.Interval(TimeSpan.FromSeconds(1))
                .Subscribe(_ =>
                {
                    // 최종업데이트 타임 비교.
                    //: Ping Response에서 비교하기 때문에 타임아웃시간까지 업데이트를 확인 할 수 없음.
                    if (_pingStopWatch.ElapsedMilliseconds > LastPingRoundTripTimeMilliseconds)
                        CheckPingStatus(_pingStopWatch.ElapsedMilliseconds);
                })
                .AddTo(_disposable);

            _isPingCheckerStart = true;
        }

        public void Stop()
        {
            // Clearing disposes the interval and any pending ten-second ping timer, but the
            // CompositeDisposable stays usable for a later StartPingCheck.
            if (_isPingCheckerStart == false)
                return;

            // Stop Timer
            _disposable.Clear();
            _isPingCheckerStart = false;
        }

        #region PingCheck

        private void PingCheck()
        {
            _pingStopWatch.Reset();
            _pingStopWatch.Start();

            var requestTime = DateTime.UtcNow.Ticks;

            SocketClientProtocolSender.Instance.Ping(_lastPingTime);

            _lastPingTime = (int)(DateTime.UtcNow.Ticks - requestTime) / (int)TimeSpan.TicksPerMillisecond;
        }

        public void OnPingResponse(PingResponse response)
        {
            // Elapsed is read before the stopwatch stops. The response's contents are not used.
            LastPingRoundTripTimeMilliseconds = _pingStopWatch.ElapsedMilliseconds;

            _pingStopWatch.Stop();

            // 10초 뒤 재호출
            Observable.Timer(TimeSpan.FromSeconds(10))
                .Subscribe(_ => PingCheck())
                .AddTo(_disposable);

            CheckPingStatus(LastPingRoundTripTimeMilliseconds);
        }

        private void CheckPingStatus(long roundTripTimeMilliseconds)
        {
            if (_lastNetworkReachability != Application.internetReachability)
            {
                CurrentPingStatus.Value = PingStatus.NetworkReachablilityChanged;
            }
            else
            {
                CurrentPingStatus.Value = CheckPingStatusInternal(roundTripTimeMilliseconds);
            }
        }

        private PingStatus CheckPingStatusInternal(long roundTripTimeMilliseconds)
        {
            // Bounds are exclusive: 750 ms is Normal, 751 ms is Bad, and 75 ms or less is
            // VeryGood.
            if (roundTripTimeMilliseconds > 10000)
            {
                return PingStatus.Error;
            }
            if (roundTripTimeMilliseconds > 5000)
            {
                return PingStatus.Warning;
            }
            if (roundTripTimeMilliseconds > 2000)
            {
                return PingStatus.VeryBad;
            }
            if (roundTripTimeMilliseconds > 750)
            {
                return PingStatus.Bad;
            }
            if (roundTripTimeMilliseconds > 400)
            {
                return PingStatus.Normal;
            }
            if (roundTripTimeMilliseconds > 75)
            {
                return PingStatus.Good;
            }

            return PingStatus.VeryGood;
        }

        #endregion
    }
}
