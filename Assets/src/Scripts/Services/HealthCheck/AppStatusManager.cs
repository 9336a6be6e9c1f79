/*
 * Handles the application going to the background and coming back. On pause it shows a small
 * loading indicator keyed to itself, starts a one-shot ten-minute timer and raises
 * UnSubscribeEvent. On resume it stops the timer. If the timer had fired, it hides the loading,
 * raises SubscribeEvent, ends every open table and closes the session socket. Otherwise it
 * resubscribes and hides the loading after a second when the socket is still connected, or just
 * hides it when it is not.
 */
using System;
using Assets.Scripts.Login;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using UniRx;

namespace Assets.Scripts.Services.HealthCheck
{
    public class AppStatusManager : MonoInstance<AppStatusManager>
    {
        public event Action SubscribeEvent = () => { };
        public event Action UnSubscribeEvent = () => { };

        private bool _isPaused;
        public bool IsPaused { get { return _isPaused; } }
        /// <summary>
        /// Set from the timer's thread-pool callback and read on the main thread on resume. Only
        /// the resume path that handles the timeout clears it.
        /// </summary>
        private bool _isPausedWaitingTimeout;
        public bool ISPausedWaitingTimeout { get { return _isPausedWaitingTimeout; } }
        private StatusCheckTimer _pausedWaitingtimer;

        private void Awake()
        {
            _pausedWaitingtimer = new StatusCheckTimer();
        }

        private void OnDestroy()
        {
            StopApplicationPauseWaitingTimer();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            _isPaused = pauseStatus;

            if (_isPaused)
            {
                // Passing this means Hide(this) with the same type closes exactly this indicator.
                SystemLoading.Show(SystemLoading.LoadingSize.Small, this);
                StartApplicationPauseWaitingTimer();
                OnUnSubscribe();
            }
            else
            {
                StopApplicationPauseWaitingTimer();

                if (_isPausedWaitingTimeout)
                {
                    SystemLoading.Hide(this);
                    _isPausedWaitingTimeout = false;
                    OnSubscribe();

                    foreach (var table in ManageObjectFacade.MultiTableManager.OpenedTableList)
                        table.NormalTerminationTable(TableData.NormalTerminationType.SocketClose);

                    MonoInstance<ConnectSystemManager>.Instance.SessionSocketClose();
                }
                else
                {
                    var isSocketConnected = SocketClientProtocolSender.Instance.IsConnected;

                    if (isSocketConnected == true)
                    {
                        OnSubscribe();
                        Observable.Timer(TimeSpan.FromSeconds(1))
                            .Subscribe(_ =>
                            {
                                SystemLoading.Hide(this);
                            });
                    }
                    else
                    {
                        SystemLoading.Hide(this);
                    }
                }
            }
        }

        public void OnSubscribe()
        {
            var handler = this.SubscribeEvent;
            if (handler != null)
                handler();
        }

        private void OnUnSubscribe()
        {
            var handler = this.UnSubscribeEvent;
            if (handler != null)
                handler();
        }

        private void StartApplicationPauseWaitingTimer()
        {
            if (_pausedWaitingtimer == null)
            {
                _pausedWaitingtimer = new StatusCheckTimer();
            }
            // 600000 ms is ten minutes, and a period of -1 makes the timer fire once. The handler
            // is attached after Start because Start calls Stop, which clears TimerEvent; that also
            // drops the handler added on the previous pause.
            _pausedWaitingtimer.Start(600000, -1);
            _pausedWaitingtimer.TimerEvent += (timer, o) =>
            {
                // Runs on a thread-pool thread, so it only records the timeout, and the Unity-side
                // work waits for the resume.
                StopApplicationPauseWaitingTimer();

                _isPausedWaitingTimeout = true;
            };
        }

        private void StopApplicationPauseWaitingTimer()
        {
            if (_pausedWaitingtimer != null)
            {
                _pausedWaitingtimer.Stop();
            }
        }
    }
}
