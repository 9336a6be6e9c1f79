/*
 * A fixed-capacity ring buffer that keeps the most recent items: Add writes at a cursor and, once
 * the buffer is full, overwrites the oldest item. While not full the items sit in slots 0 to
 * Count-1 in insertion order; once full, the oldest item is at the cursor and the order wraps
 * around the array end. First, Last, GetRange, ToArray and the enumerator all read in that
 * oldest-to-newest order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Weltador.Common.Collections
{
    public class FixSizeList<T> : IEnumerable<T>
    {
        private T[] _items;
        private int _capacity;
        private int _size;
        /// <summary>
        /// Slot the next Add writes to; it equals _size until the buffer first fills, after which
        /// it also marks the oldest item.
        /// </summary>
        private int _cursor;


        public FixSizeList(int capacity)
        {
            _capacity = capacity;
            _items = new T[capacity];
        }

        public FixSizeList(IEnumerable<T> collection, int capacity)
        {
            if (collection == null)
            {
                throw new ArgumentNullException();
            }

            if (collection is ICollection<T>)
            {
                int count = ((ICollection<T>)collection).Count;
                if (count > capacity)
                {
                    throw new ArgumentOutOfRangeException("collection over capacity");
                }

                _capacity = capacity;
                _items = new T[capacity];
                ((ICollection<T>)collection).CopyTo(_items, 0);
                _size = count;
                // A full copy leaves the next write at slot 0, which is where the oldest item
                // sits.
                _cursor = count == capacity ? 0 : count;
            }
            else
            {
                _capacity = capacity;
                _items = new T[capacity];
                // Enumerables that are not ICollection go through Add, so items beyond capacity
                // overwrite the oldest instead of throwing.
                foreach (T item in collection)
                {
                    Add(item);
                }
            }
        }

        public int Count
        {
            get { return _size; }
        }

        public void Clear()
        {
            if (_size > 0)
            {
                // Only slots 0 to _size-1 are cleared; once the buffer has filled, that is every
                // slot.
                Array.Clear(_items, 0, _size);
                _size = 0;
                _cursor = 0;
            }
        }

        public void Add(T item)
        {
            if (_size < _capacity)
            {
                _size++;
            }

            // Example: capacity 3, adding a, b, c, d leaves slots [d, b, c], cursor 1, size 3.
            _items[_cursor] = item;
            _cursor++;
            if (_cursor >= _capacity)
            {
                _cursor = 0;
            }
        }

        /// <returns>
        /// i&lt;_size : element, default : null
        /// </returns>
        public T First()  // return default if empty
        {
            if (_size < _capacity)
            {
                return _items[0];
            }
            else
            {
                return _items[_cursor];
            }
        }

        /// <returns>
        /// size==0 : not exist
        /// size&lt;capacity : _items[_size-1]
        /// size==capacity : _items[_cursor-1]
        /// </returns>
        public T Last()  // return default if empty
        {
            // The newest item is in the slot before the cursor, wrapping to the last slot; on an
            // empty buffer that slot still holds default(T).
            if (_cursor == 0)
            {
                return _items[_capacity - 1];
            }
            else
            {
                return _items[_cursor - 1];
            }
        }


        public T[] GetRange(int index, int count)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index is negative");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count is negative");
            }

            if (_size - index < count)
            {
                throw new ArgumentOutOfRangeException("invalid count");
            }

            // index counts from the oldest item; when not full the cursor equals _size, so head
            // becomes index itself.
            int head = _cursor + index;
            if (head >= _size)
            {
                head -= _size;
            }

            T[] range = new T[count];
            int start = head;
            // Example with slots [d, b, c] and cursor 1: GetRange(1, 2) gives head 2, length1 1,
            // length2 1, and returns [c, d].
            int length1 = _size == _capacity ? _capacity - head : _size - head;
            int length2 = count - length1;

            if (length1 > count)
            {
                length1 = count;
                length2 = 0;
            }

            Array.Copy(_items, start, range, 0, length1);
            if (length2 > 0)
            {
                Array.Copy(_items, 0, range, length1, length2);
            }

            return range;
        }

        public T[] ToArray()
        {
            T[] array = new T[_size];

            // Same example: start 1 copies b and c, then the wrapped part copies d, giving [b, c,
            // d].
            int start = _size == _capacity ? _cursor : 0;
            int length1 = _size == _capacity ? _capacity - _cursor : _size;
            int length2 = _size == _capacity ? _cursor : 0;

            Array.Copy(_items, start, array, 0, length1);
            if (length2 > 0)
            {
                Array.Copy(_items, 0, array, length1, length2);
            }

            return array;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<T> GetEnumerator()
        {
            if (_size == 0)
            {
                yield break;
            }

            int count = _size;
            // Walks from the oldest item for _size steps, wrapping the index at capacity.
            int head = _size == _capacity ? _cursor : 0;
            T item = _items[head];
            int index = head;

            while (count > 0)
            {
                yield return item;
                index++;
                if (index >= _capacity)
                {
                    index = 0;
                }
                item = _items[index];
                count--;
            }
        }
    }
}
