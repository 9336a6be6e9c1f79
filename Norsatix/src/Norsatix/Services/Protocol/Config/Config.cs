/*
 * protobuf-net contracts for table configuration, with tags assigned by alphabetical name order.
 * In Stake, BigBlind is 1, Fee is 2, MaxBuyIn is 3, MinBuyIn is 4 and SmallBlind is 5.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Config
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class Stake
    {
        public long SmallBlind;
        public long BigBlind;
        public long MinBuyIn;
        public long MaxBuyIn;
        public long Fee;
    }

    /// <summary>
    /// Both config types have no public fields, so each serializes as an empty message.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TableConfig { }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class TableTypeConfig { }
}
