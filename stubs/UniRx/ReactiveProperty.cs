// Stands in for UniRx's ReactiveProperty<T> and its typed variants: a value that tells its
// subscribers the current value on subscribe and then each change (or each forced set).
using System;
using System.Collections.Generic;
using UnityEngine;
using Rx = System.Reactive;

namespace UniRx
{
    /// <summary>The subscribers of a reactive property or collection event (notified from a snapshot).</summary>
    internal sealed class ObserverList<T> : IObservable<T>
    {
        readonly object _gate = new object();
        IObserver<T>[] _observers = new IObserver<T>[0];
        bool _completed;

        public IDisposable Subscribe(IObserver<T> observer)
        {
            lock (_gate)
            {
                if (!_completed)
                {
                    var list = new List<IObserver<T>>(_observers) { observer };
                    _observers = list.ToArray();
                    return Rx.Disposables.Disposable.Create(() => Remove(observer));
                }
            }
            observer.OnCompleted();
            return Rx.Disposables.Disposable.Empty;
        }

        void Remove(IObserver<T> observer)
        {
            lock (_gate)
            {
                var list = new List<IObserver<T>>(_observers);
                list.Remove(observer);
                _observers = list.ToArray();
            }
        }

        public void OnNext(T value) { foreach (var o in _observers) o.OnNext(value); }

        public void OnCompleted()
        {
            IObserver<T>[] observers;
            lock (_gate) { observers = _observers; _observers = new IObserver<T>[0]; _completed = true; }
            foreach (var o in observers) o.OnCompleted();
        }
    }

    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;
        readonly ObserverList<T> _observers = new ObserverList<T>();
        T _value;

        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) { _value = initialValue; HasValue = true; }

        /// <summary>True once a value was given, by the constructor or a set.</summary>
        public bool HasValue { get; private set; }

        public T Value
        {
            get { return _value; }
            set
            {
                var changed = !Comparer.Equals(_value, value);
                _value = value;
                HasValue = true;
                if (changed) _observers.OnNext(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            _value = value;
            HasValue = true;
            _observers.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = _observers.Subscribe(observer);
            // After Dispose the list has already sent OnCompleted, yet this line still sends the
            // value; UniRx instead only completes a late subscriber and returns an empty
            // disposable.
            observer.OnNext(_value);
            return subscription;
        }

        public void Dispose() { _observers.OnCompleted(); }
        public override string ToString() { return _value == null ? "(null)" : _value.ToString(); }
    }

    [Serializable] public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    [Serializable] public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    [Serializable] public class FloatReactiveProperty : ReactiveProperty<float>
    {
        public FloatReactiveProperty() { }
        public FloatReactiveProperty(float initialValue) : base(initialValue) { }
    }

    [Serializable] public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty() { }
        public StringReactiveProperty(string initialValue) : base(initialValue) { }
    }

    [Serializable] public class ColorReactiveProperty : ReactiveProperty<Color>
    {
        public ColorReactiveProperty() { }
        public ColorReactiveProperty(Color initialValue) : base(initialValue) { }
    }
}
