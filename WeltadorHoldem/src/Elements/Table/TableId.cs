/*
 * Wraps a long table number as an immutable value, so two instances with the same number compare
 * equal and hash alike and can serve as dictionary keys. ToString prefixes the number with '#'.
 */
using System;

namespace Weltador.Holdem.Elements.Table
{
    /// <summary>
    /// テーブルID
    /// </summary>
    [Serializable()]
    public class TableId
    {
        private readonly long _tableId;

        public TableId() : this(0L) { }

        public TableId(long tableId)
        {
            this._tableId = tableId;
        }

        /// <summary>
        /// Get Id
        /// </summary>
        /// <returns>Id</returns>
        public long Id
        {
            get
            {
                return _tableId;
            }
        }

        public override string ToString()
        {
            return "#" + _tableId;
        }

        public override int GetHashCode()
        {
            int prime = 31;
            int result = 1;
            // Folds the high 32 bits into the low ones before the int cast; for id 5 this gives 5,
            // so the result is 31 + 5 = 36.
            result = prime * result + (int)(_tableId ^ (_tableId >> 32));
            return result;
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            if (obj == null)
                return false;
            if (GetType() != obj.GetType())
                return false;
            TableId other = (TableId)obj;
            if (_tableId != other._tableId)
                return false;
            return true;
        }
    }
}
