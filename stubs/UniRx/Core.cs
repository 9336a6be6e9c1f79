// Stands in for UniRx's core types (Unit, Subject, CompositeDisposable, SerialDisposable,
// SingleAssignmentDisposable, Disposable.Create, CancellationToken,
// FrameCountType, the Subscribe extensions). Written from the project's callers; the work is
// handed on to System.Reactive, which consumers don't see (PrivateAssets="compile").
using System;
using System.Collections;
using System.Collections.Generic;
using Rx = System.Reactive;

namespace UniRx
{
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();
        public bool Equals(Unit other) { return true; }
        public override bool Equals(object obj) { return obj is Unit; }
        public override int GetHashCode() { return 0; }
        public override string ToString() { return "()"; }
        public static bool operator ==(Unit a, Unit b) { return true; }
        public static bool operator !=(Unit a, Unit b) { return false; }
    }

    public enum FrameCountType { Update, FixedUpdate, EndOfFrame }

    /// <summary>Cancellation state handed to FromCoroutine bodies; set when the subscription is disposed.</summary>
    public struct CancellationToken
    {
        readonly Func<bool> _isCancelled;
        internal CancellationToken(Rx.Disposables.ICancelable source) { _isCancelled = () => source.IsDisposed; }
        public bool IsCancellationRequested { get { return _isCancelled != null && _isCancelled(); } }
    }

    public class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        readonly Rx.Subjects.Subject<T> _inner = new Rx.Subjects.Subject<T>();
        public void OnNext(T value) { _inner.OnNext(value); }
        public void OnError(Exception error) { _inner.OnError(error); }
        public void OnCompleted() { _inner.OnCompleted(); }
        public IDisposable Subscribe(IObserver<T> observer) { return _inner.Subscribe(observer); }
        public void Dispose() { _inner.Dispose(); }
    }

    /// <summary>
    /// Unlike UniRx's CompositeDisposable, this one has no IsDisposed property. Removing an item
    /// disposes it, and an item added after disposal is disposed at once, as in both UniRx and
    /// System.Reactive.
    /// </summary>
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        readonly Rx.Disposables.CompositeDisposable _inner = new Rx.Disposables.CompositeDisposable();
        public int Count { get { return _inner.Count; } }
        public bool IsReadOnly { get { return false; } }
        public void Add(IDisposable item) { _inner.Add(item); }
        public bool Remove(IDisposable item) { return _inner.Remove(item); }
        public void Clear() { _inner.Clear(); }
        public bool Contains(IDisposable item) { return _inner.Contains(item); }
        public void CopyTo(IDisposable[] array, int arrayIndex) { _inner.CopyTo(array, arrayIndex); }
        public void Dispose() { _inner.Dispose(); }
        public IEnumerator<IDisposable> GetEnumerator() { return _inner.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class SerialDisposable : IDisposable
    {
        readonly Rx.Disposables.SerialDisposable _inner = new Rx.Disposables.SerialDisposable();
        public IDisposable Disposable { get { return _inner.Disposable; } set { _inner.Disposable = value; } }
        public void Dispose() { _inner.Dispose(); }
    }

    public sealed class SingleAssignmentDisposable : IDisposable
    {
        readonly Rx.Disposables.SingleAssignmentDisposable _inner = new Rx.Disposables.SingleAssignmentDisposable();
        public IDisposable Disposable { get { return _inner.Disposable; } set { _inner.Disposable = value; } }
        public void Dispose() { _inner.Dispose(); }
    }

    public static class Disposable
    {
        public static IDisposable Create(Action dispose) { return Rx.Disposables.Disposable.Create(dispose); }
    }

    public static class ObserverExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source) { return System.ObservableExtensions.Subscribe(source); }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) { return System.ObservableExtensions.Subscribe(source, onNext); }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) { return System.ObservableExtensions.Subscribe(source, onNext, onError); }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) { return System.ObservableExtensions.Subscribe(source, onNext, onCompleted); }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) { return System.ObservableExtensions.Subscribe(source, onNext, onError, onCompleted); }
    }
}
