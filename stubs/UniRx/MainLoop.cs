// Stands in for UniRx's main-thread machinery (MainThreadDispatcher, the main-thread scheduler):
// frame callbacks, timed work and coroutines all run on the engine stand-in's player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;

namespace UniRx
{
    /// <summary>Per-frame callbacks, run in the player loop's Update hook from the frame after they were added.</summary>
    internal static class MainLoop
    {
        sealed class Entry : IDisposable
        {
            public Func<bool> Step;
            public int Start;
            public volatile bool Disposed;
            public void Dispose() { Disposed = true; }
        }

        static readonly List<Entry> Entries = new List<Entry>();

        static MainLoop() { PlayerLoop.Update += Tick; }

        public static long Frame { get { return Time.frameCount; } }

        /// <summary>Calls step once a frame while it returns true.</summary>
        public static IDisposable EveryFrame(Func<bool> step)
        {
            var entry = new Entry { Step = step, Start = Time.frameCount };
            lock (Entries) Entries.Add(entry);
            return entry;
        }

        public static IDisposable AfterFrames(int frames, Action action)
        {
            var left = frames;
            return EveryFrame(() => { if (--left > 0) return true; action(); return false; });
        }

        static void Tick()
        {
            Entry[] entries;
            lock (Entries) entries = Entries.ToArray();
            foreach (var e in entries)
            {
                if (e.Disposed || e.Start >= Time.frameCount) continue;
                try { if (!e.Step()) e.Disposed = true; }
                catch (Exception ex) { e.Disposed = true; Debug.LogException(ex); }
            }
            lock (Entries) Entries.RemoveAll(e => e.Disposed);
        }
    }

    /// <summary>System.Reactive scheduler on the main loop; its clock is the engine's real time.</summary>
    internal sealed class MainThreadScheduler : IScheduler, ISchedulerPeriodic, IStopwatchProvider, IServiceProvider
    {
        public static readonly MainThreadScheduler Instance = new MainThreadScheduler();
        static readonly DateTimeOffset Epoch = DateTimeOffset.UtcNow;
        /// <summary>
        /// This clock is real, unscaled time, so scheduled delays and periods keep running when
        /// Time.timeScale is lowered or set to zero. UniRx's default main-thread scheduler instead
        /// advances by scaled frame time.
        /// </summary>
        static TimeSpan Elapsed { get { return TimeSpan.FromSeconds(Time.realtimeSinceStartup); } }

        public DateTimeOffset Now { get { return Epoch + Elapsed; } }

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) { return Schedule(state, TimeSpan.Zero, action); }
        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) { return Schedule(state, dueTime - Now, action); }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var due = Elapsed + dueTime;
            var work = new SingleAssignmentDisposable();
            var wait = MainLoop.EveryFrame(() =>
            {
                if (Elapsed < due) return true;
                work.Disposable = action(this, state);
                return false;
            });
            return StableCompositeDisposable.Create(wait, work);
        }

        public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action)
        {
            var next = Elapsed + period;
            return MainLoop.EveryFrame(() =>
            {
                if (Elapsed >= next) { next += period; state = action(state); }
                return true;
            });
        }

        public IStopwatch StartStopwatch() { return new Stopwatch(Elapsed); }
        public object GetService(Type serviceType) { return serviceType.IsInstanceOfType(this) ? this : null; }

        sealed class Stopwatch : IStopwatch
        {
            readonly TimeSpan _start;
            public Stopwatch(TimeSpan start) { _start = start; }
            public TimeSpan Elapsed { get { return MainThreadScheduler.Elapsed - _start; } }
        }
    }

    public static class MainThreadDispatcher
    {
        sealed class Host : MonoBehaviour { }
        static Host _host;

        static Host Runner
        {
            get
            {
                if (_host == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    _host = go.AddComponent<Host>();
                }
                return _host;
            }
        }

        public static Coroutine StartCoroutine(IEnumerator routine) { return Runner.StartCoroutine(routine); }
        public static void StopCoroutine(IEnumerator routine) { Runner.StopCoroutine(routine); }

        /// <summary>Runs the body as a coroutine (started on the main loop); disposal stops it, and disposes it, before its next step.</summary>
        internal static IDisposable Run(Func<CancellationToken, IEnumerator> body, Action onDone, Action<Exception> onError)
        {
            var cancel = new BooleanDisposable();
            Action start = () => { if (!cancel.IsDisposed) StartCoroutine(Drive(body(new CancellationToken(cancel)), cancel, onDone, onError)); };
            if (PlayerLoop.IsMainThread) start(); else PlayerLoop.Post(start);
            return cancel;
        }

        static IEnumerator Drive(IEnumerator body, ICancelable cancel, Action onDone, Action<Exception> onError)
        {
            while (true)
            {
                if (cancel.IsDisposed) { var disposable = body as IDisposable; if (disposable != null) disposable.Dispose(); yield break; }
                bool more;
                try { more = body.MoveNext(); }
                catch (Exception e) { onError(e); yield break; }
                if (!more) break;
                yield return body.Current;
            }
            if (!cancel.IsDisposed && onDone != null) onDone();
        }
    }
}
