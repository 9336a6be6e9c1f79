// Stands in for UniRx's ReactiveCollection<T> and ReactiveDictionary<K,V>: plain collections
// that tell subscribers of adds, removes and count changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Rx = System.Reactive;

namespace UniRx
{
    public struct CollectionAddEvent<T>
    {
        public CollectionAddEvent(int index, T value) { Index = index; Value = value; }
        public int Index { get; private set; }
        public T Value { get; private set; }
    }

    public struct CollectionRemoveEvent<T>
    {
        public CollectionRemoveEvent(int index, T value) { Index = index; Value = value; }
        public int Index { get; private set; }
        public T Value { get; private set; }
    }

    public struct DictionaryAddEvent<TKey, TValue>
    {
        public DictionaryAddEvent(TKey key, TValue value) { Key = key; Value = value; }
        public TKey Key { get; private set; }
        public TValue Value { get; private set; }
    }

    public struct DictionaryRemoveEvent<TKey, TValue>
    {
        public DictionaryRemoveEvent(TKey key, TValue value) { Key = key; Value = value; }
        public TKey Key { get; private set; }
        public TValue Value { get; private set; }
    }

    /// <summary>Count stream: the current count first when asked, then each change.</summary>
    internal static class CountStream
    {
        public static IObservable<int> Create(ObserverList<int> changes, Func<int> count, bool notifyCurrentCount)
        {
            return notifyCurrentCount ? Rx.Linq.Observable.Defer(() => Rx.Linq.Observable.StartWith(changes, count())) : changes;
        }
    }

    /// <summary>
    /// The indexer setter goes to Collection's SetItem, which is not overridden here, so replacing
    /// an item sends no notice. UniRx's ReactiveCollection reports that as a replace. This stub
    /// also has no move, replace or reset streams and no Dispose.
    /// </summary>
    public class ReactiveCollection<T> : Collection<T>
    {
        readonly ObserverList<CollectionAddEvent<T>> _add = new ObserverList<CollectionAddEvent<T>>();
        readonly ObserverList<CollectionRemoveEvent<T>> _remove = new ObserverList<CollectionRemoveEvent<T>>();
        readonly ObserverList<int> _count = new ObserverList<int>();

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _add.OnNext(new CollectionAddEvent<T>(index, item));
            _count.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            _remove.OnNext(new CollectionRemoveEvent<T>(index, item));
            _count.OnNext(Count);
        }

        /// <summary>
        /// As in UniRx, clearing sends no per-item remove events. Unlike UniRx, no reset event is
        /// sent either; only a count of 0 goes out, and only if the collection had items.
        /// </summary>
        protected override void ClearItems()
        {
            var before = Count;
            base.ClearItems();
            if (before > 0) _count.OnNext(0);
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() { return _add; }
        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() { return _remove; }
        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false) { return CountStream.Create(_count, () => Count, notifyCurrentCount); }
    }

    public interface IReadOnlyReactiveDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        int Count { get; }
        TValue this[TKey key] { get; }
        bool ContainsKey(TKey key);
        bool TryGetValue(TKey key, out TValue value);
        IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd();
        IObservable<DictionaryRemoveEvent<TKey, TValue>> ObserveRemove();
        IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false);
    }

    public class ReactiveDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IReadOnlyReactiveDictionary<TKey, TValue>
    {
        readonly Dictionary<TKey, TValue> _inner = new Dictionary<TKey, TValue>();
        readonly ObserverList<DictionaryAddEvent<TKey, TValue>> _add = new ObserverList<DictionaryAddEvent<TKey, TValue>>();
        readonly ObserverList<DictionaryRemoveEvent<TKey, TValue>> _remove = new ObserverList<DictionaryRemoveEvent<TKey, TValue>>();
        readonly ObserverList<int> _count = new ObserverList<int>();

        public int Count { get { return _inner.Count; } }
        public bool IsReadOnly { get { return false; } }
        public ICollection<TKey> Keys { get { return _inner.Keys; } }
        public ICollection<TValue> Values { get { return _inner.Values; } }

        /// <summary>Setting an existing key replaces its value without an add or remove notice.</summary>
        public TValue this[TKey key]
        {
            get { return _inner[key]; }
            // Replacing a value sends nothing, where UniRx's ReactiveDictionary would send a
            // replace event. A new key goes through Add, so it gets the add and count notices.
            set { if (_inner.ContainsKey(key)) _inner[key] = value; else Add(key, value); }
        }

        public void Add(TKey key, TValue value)
        {
            _inner.Add(key, value);
            _add.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
            _count.OnNext(Count);
        }

        public bool Remove(TKey key)
        {
            TValue value;
            if (!_inner.TryGetValue(key, out value)) return false;
            _inner.Remove(key);
            _remove.OnNext(new DictionaryRemoveEvent<TKey, TValue>(key, value));
            _count.OnNext(Count);
            return true;
        }

        /// <summary>
        /// Unlike UniRx, no reset event is sent here. The count stream gets 0 only if there were
        /// entries, and no per-key remove events are sent, as in UniRx.
        /// </summary>
        public void Clear()
        {
            var before = Count;
            _inner.Clear();
            if (before > 0) _count.OnNext(0);
        }

        public bool ContainsKey(TKey key) { return _inner.ContainsKey(key); }
        public bool TryGetValue(TKey key, out TValue value) { return _inner.TryGetValue(key, out value); }
        public void Add(KeyValuePair<TKey, TValue> item) { Add(item.Key, item.Value); }
        public bool Contains(KeyValuePair<TKey, TValue> item) { return ((ICollection<KeyValuePair<TKey, TValue>>)_inner).Contains(item); }
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int index) { ((ICollection<KeyValuePair<TKey, TValue>>)_inner).CopyTo(array, index); }
        public bool Remove(KeyValuePair<TKey, TValue> item) { return Contains(item) && Remove(item.Key); }
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator() { return _inner.GetEnumerator(); }
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() { return _inner.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _inner.GetEnumerator(); }

        public IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd() { return _add; }
        public IObservable<DictionaryRemoveEvent<TKey, TValue>> ObserveRemove() { return _remove; }
        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false) { return CountStream.Create(_count, () => Count, notifyCurrentCount); }
    }
}
