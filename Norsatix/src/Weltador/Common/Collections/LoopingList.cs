/*
 * Holds its own copy of a sequence and a current position that steps forward or back and wraps at
 * either end. Next and previous lookups use modulo Count, so they need at least one item; with
 * zero items the modulo throws DivideByZeroException. Enumeration starts at the current item and
 * moves the shared position as it goes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Weltador.Common.Collections
{
    public class LoopingList<T> : IEnumerable<T>
    {
        readonly IList<T> _list = new List<T>();
        volatile int _currentPosition;


        public LoopingList(IEnumerable<T> list)
        {
            foreach (var item in list)
            {
                _list.Add(item);
            }

            _currentPosition = 0;
        }


        public IList<T> InternalList
        {
            get { return _list; }
        }

        public int Count
        {
            get { return _list.Count; }
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        public IEnumerator<T> GetEnumerator()
        {
            if (_list.Count == 0)
            {
                yield break;
            }

            // The loop ends when the current item Equals the first one yielded, which after a full
            // circle leaves the position where it began; a duplicate of the start item ends it
            // sooner.
            var start = GetCurrent();
            var current = start;
            do
            {
                yield return current;
                MoveNext();
                current = GetCurrent();
            } while (!start.Equals(current));
        }

        public void MoveNext()
        {
            _currentPosition = (_currentPosition + 1) % Count;
        }

        public void GoBack()
        {
            // Adding Count before subtracting keeps the value non-negative: at position 0 with 4
            // items it gives 3.
            _currentPosition = (_currentPosition + Count - 1) % Count;
        }

        public T GetCurrent()
        {
            return _list[_currentPosition];
        }

        public void SetCurrent(T o)
        {
            var index = _list.IndexOf(o);
            if (index >= 0)
            {
                _currentPosition = index;
            }
        }

        public T GetNext()
        {
            return _list[(_currentPosition + 1) % Count];
        }

        public T GetPrevious()
        {
            return _list[(_currentPosition + Count - 1) % Count];
        }

        public T GetNextTo(T o)
        {
            var index = _list.IndexOf(o);
            if (index < 0)
            {
                return default(T);
            }

            return _list[(index + 1) % Count];
        }

        public T GetPreviousTo(T o)
        {
            int index = _list.IndexOf(o);
            if (index < 0)
            {
                return default(T);
            }

            return _list[(index + Count - 1) % Count];
        }

        public bool Remove(T o)
        {
            if (!Contains(o))
            {
                return false;
            }

            // Stepping back when the removed item lies before the current one keeps the same item
            // current: in [a, b, c] with c current, removing a leaves c current at index 1.
            if (_currentPosition > _list.IndexOf(o))
            {
                _currentPosition--;
            }
            _list.Remove(o);
            if (Count != 0)
            {
                // Removing the current item itself leaves the index on its successor, and it wraps
                // to 0 when the removed item was last.
                _currentPosition = _currentPosition % Count;
            }
            else
            {
                _currentPosition = 0;
            }

            return true;
        }

        public bool Contains(T o)
        {
            return _list.Contains(o);
        }

        public IList<T> GetList()
        {
            return new List<T>(_list);
        }
    }
}
