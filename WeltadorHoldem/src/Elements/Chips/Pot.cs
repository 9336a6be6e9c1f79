using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltador.Holdem.Elements.Player;

namespace Weltador.Holdem.Elements.Chips
{
    /// <summary>
    /// One pot and the players who may win it; only the amount is serialized.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class Pot
    {
        private readonly HashSet<SeatedPlayer> _players;
        [ProtoMember(1)]
        private readonly long _value;

        public Pot(HashSet<SeatedPlayer> players, long value)
        {
            _players = players;
            _value = value;
        }

        private Pot() { }

        public long Value { get { return _value; } }

        public override string ToString()
        {
            return "pot of " + _value;
        }
    }
}
