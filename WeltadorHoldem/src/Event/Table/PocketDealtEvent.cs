/*
 * Reports which participants received pocket cards at a table, as a list of Guids. The list is
 * stored and returned by reference, so the sender and every listener see the same instance.
 * Dispatch goes to OnPocketDealt.
 */
using System;
using System.Collections.Generic;
using Weltador.Holdem.Listener;
using ProtoBuf;
using System.Runtime.Serialization;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [ProtoContract(Name = "PocketDealtEvent")]
    [DataContract]
    public class PocketDealtEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoMember(1)]
        private readonly List<Guid> _dealtPlayers;
        public PocketDealtEvent(Guid tableId, List<Guid> dealtPlayers)
        {
            TableId = tableId;
            _dealtPlayers = dealtPlayers;
        }

        public List<Guid> DealtPlayers
        {
            get
            {
                return _dealtPlayers;
            }
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnPocketDealt(this);
        }
    }
}
