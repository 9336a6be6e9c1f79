using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Weltador.Holdem.Elements.Chips
{
    /// <summary>
    /// The main pot and side pots with their total.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class Pots
    {
        [ProtoMember(1)]
        private readonly List<Pot> _pots = new List<Pot>();
        [ProtoMember(2)]
        private readonly long _totalValue;

        public Pots(List<Pot> pots, long totalValue)
        {
            _pots = pots;
            _totalValue = totalValue;
        }

        private Pots() { }

        public List<Pot> AllPots { get { return _pots; } }
        public long TotalValue { get { return _totalValue; } }

        public override string ToString()
        {
            return string.Join(", ", _pots) + " (total " + _totalValue + ")";
        }
    }
}
