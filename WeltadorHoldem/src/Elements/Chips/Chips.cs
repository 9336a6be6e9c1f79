using System;

namespace Weltador.Holdem.Elements.Chips
{
    /// <summary>
    /// A pile of chips; chips only move from one pile to another.
    /// </summary>
    [Serializable]
    public class Chips
    {
        private long _value;

        public Chips() : this(0) { }

        public Chips(long value)
        {
            _value = value;
        }

        public long Value { get { return _value; } }

        public void Discard()
        {
            _value = 0;
        }

        public void TransferAllChipsTo(Chips receiver)
        {
            receiver._value += _value;
            _value = 0;
        }

        public void TransferAmountTo(int amount, Chips receiver)
        {
            if (amount < 0 || amount > _value)
                throw new ArgumentException("Can not transfer " + amount + " out of " + _value + " chips.");
            _value -= amount;
            receiver._value += amount;
        }

        public override string ToString()
        {
            return _value.ToString();
        }
    }
}
