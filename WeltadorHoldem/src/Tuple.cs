using System;
using ProtoBuf;

namespace Weltador.Holdem
{
    /// <summary>
    /// A pair of values that protobuf can carry (System.Tuple has no parameterless constructor).
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class Tuple<T1, T2>
    {
        public Tuple() { }

        public Tuple(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }

        [ProtoMember(1)]
        public T1 Item1 { get; set; }
        [ProtoMember(2)]
        public T2 Item2 { get; set; }
    }
}
