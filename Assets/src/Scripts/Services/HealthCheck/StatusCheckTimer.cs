/*
 * Runs a thread-pool timer that raises TimerEvent each period, dropping any tick that finds the
 * shared lock held. Start first calls Stop, which also clears TimerEvent, so handlers must be
 * attached after Start.
 */
using System;
using System.Threading;
using UnityEngine;
using Debug = Rb.Common.GameLog;

namespace Assets.Scripts.Services.HealthCheck
{
    public class StatusCheckTimer
    {
        private readonly object _threadLock = new object();

        private AutoResetEvent _autoResetEvent;
        private Timer _timer;

        public event Action<Timer, object> TimerEvent = (a, b) => { };

        public void Start(int dueTime = 0, int period = 10000)
        {
            Stop();

            _autoResetEvent = new AutoResetEvent(false);
            // The reset event becomes each callback's state and reaches handlers as their second
            // argument; the defaults fire at once, then every ten seconds.
            _timer = new Timer(TimerElapsed, _autoResetEvent, dueTime, period);
        }

        public void Stop()
        {
            lock (_threadLock)
            {
                if (_timer != null)
                {
                    _timer.Change(Timeout.Infinite, Timeout.Infinite);
                    using (var handle = new ManualResetEvent(false))
                    {
                        // The handle is signalled once in-flight callbacks finish; they fail
                        // TryEnter while Stop holds the lock and return quickly, so this wait does
                        // not stall on them.
                        if (_timer.Dispose(handle) && !handle.WaitOne(TimeSpan.FromMinutes(1)))
                        {
                            throw new TimeoutException("Timeout waiting for timer to stop");
                        }
                    }
                    _timer = null;
                }
                TimerEvent = null;
            }
        }

        private void TimerElapsed(object state = null)
        {
            // A tick that arrives while Stop or an earlier tick holds the lock is skipped, not
            // queued.
            if (Monitor.TryEnter(_threadLock))
            {
                try
                {
                    if (_timer == null) return;
                    var handler = TimerEvent;
                    if (handler != null) handler(this._timer, state);
                }
                finally
                {
                    Monitor.Exit(_threadLock);
                }
            }
        }
    }
}
