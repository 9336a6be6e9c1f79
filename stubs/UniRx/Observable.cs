// Stands in for UniRx's Observable class: the operators and factories the project calls. Plain
// operators hand on to System.Reactive; everything timed runs on MainThreadScheduler, i.e. on the
// engine's main loop; frame operators are own code on the same loop, stepping once a frame after
// the scripts' Update whatever FrameCountType is asked (the stand-in draws nothing).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        static IScheduler Main { get { return MainThreadScheduler.Instance; } }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) { return Rx.Where(source, predicate); }
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) { return Rx.Select(source, selector); }
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) { return Rx.Take(source, count); }
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) { return Rx.Skip(source, count); }
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) { return Rx.TakeUntil(source, other); }
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) { return Rx.DistinctUntilChanged(source); }
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) { return Rx.AsObservable(source); }
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime) { return Rx.Throttle(source, dueTime, Main); }
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, TimeSpan timeSpan) { return Rx.Buffer(source, timeSpan, Main); }
        public static IObservable<IList<T>> Buffer<T, TB>(this IObservable<T> source, IObservable<TB> boundary) { return Rx.Buffer(source, boundary); }
        public static IObservable<long> Interval(TimeSpan period) { return Rx.Interval(period, Main); }
        public static IObservable<long> Timer(TimeSpan dueTime) { return Rx.Timer(dueTime, Main); }

        /// <summary>Passes a value on, then drops values until dueTime has passed.</summary>
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Create<T>(o =>
            {
                var open = DateTimeOffset.MinValue;
                return source.Subscribe(x =>
                {
                    var now = Main.Now;
                    if (now < open) return;
                    open = now + dueTime;
                    o.OnNext(x);
                }, o.OnError, o.OnCompleted);
            });
        }

        /// <summary>A frame count on each frame, from the frame after subscription.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return Rx.Create<long>(o => MainLoop.EveryFrame(() => { o.OnNext(MainLoop.Frame); return true; }));
        }

        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update)
        {
            return Rx.Create<Unit>(o => MainLoop.AfterFrames(1, () => { o.OnNext(Unit.Default); o.OnCompleted(); }));
        }

        /// <summary>Passes the latest value on once frameCount frames went by without a new one.</summary>
        public static IObservable<T> ThrottleFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return Rx.Create<T>(o =>
            {
                var pending = new System.Reactive.Disposables.SerialDisposable();
                var hasValue = false;
                var latest = default(T);
                var subscription = source.Subscribe(x =>
                {
                    hasValue = true;
                    latest = x;
                    pending.Disposable = MainLoop.AfterFrames(frameCount, () => { hasValue = false; o.OnNext(x); });
                }, o.OnError, () =>
                {
                    pending.Dispose();
                    if (hasValue) o.OnNext(latest);
                    o.OnCompleted();
                });
                return System.Reactive.Disposables.StableCompositeDisposable.Create(subscription, pending);
            });
        }

        /// <summary>Passes each value (and the end) on frameCount frames later.</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return Rx.Create<T>(o =>
            {
                var pending = new CompositeDisposable();
                pending.Add(source.Subscribe(
                    x => pending.Add(MainLoop.AfterFrames(frameCount, () => o.OnNext(x))),
                    o.OnError,
                    () => pending.Add(MainLoop.AfterFrames(frameCount, o.OnCompleted))));
                return pending;
            });
        }

        /// <summary>Runs the coroutine on the main loop; one Unit when it ends.</summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
        {
            return Rx.Create<Unit>(o => MainThreadDispatcher.Run(cancel => coroutine(), () => { o.OnNext(Unit.Default); o.OnCompleted(); }, o.OnError));
        }

        /// <summary>Runs the coroutine on the main loop; it reports to the observer itself and sees disposal through the token.</summary>
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
        {
            return Rx.Create<T>(o => MainThreadDispatcher.Run(cancel => coroutine(o, cancel), null, o.OnError));
        }
    }

    public static class ObserveExtensions
    {
        /// <summary>
        /// The selected value at subscription, then on each frame where it differs. Ends when the
        /// source is a destroyed engine object or, for other objects, once it was collected.
        /// </summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector, FrameCountType frameCountType = FrameCountType.Update, bool fastDestroyCheck = false)
            where TSource : class
        {
            Func<TSource> target;
            if (source is UnityEngine.Object)
            {
                var kept = source;
                target = () => (UnityEngine.Object)(object)kept == null ? null : kept;
            }
            else
            {
                var weak = new WeakReference<TSource>(source);
                target = () => { TSource t; return weak.TryGetTarget(out t) ? t : null; };
            }
            var comparer = EqualityComparer<TProperty>.Default;
            return Rx.Create<TProperty>(o =>
            {
                var first = target();
                if (first == null) { o.OnCompleted(); return System.Reactive.Disposables.Disposable.Empty; }
                var last = propertySelector(first);
                o.OnNext(last);
                return MainLoop.EveryFrame(() =>
                {
                    var current = target();
                    if (current == null) { o.OnCompleted(); return false; }
                    var value = propertySelector(current);
                    if (!comparer.Equals(last, value)) { last = value; o.OnNext(value); }
                    return true;
                });
            });
        }
    }
}
