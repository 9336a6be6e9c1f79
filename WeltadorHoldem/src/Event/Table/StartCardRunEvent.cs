/*
 * Marks the start of a card run at a table. It carries only the table's Guid, always logs as
 * "Started card run." and is dispatched to OnStartCardRun.
 */
using System;
using System.Runtime.Serialization;
using Weltador.Holdem.Listener;
using ProtoBuf;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [DataContract]
    [ProtoContract(Name = "StartCardRunEvent")]
    public class StartCardRunEvent : HoldemTableEvent
    {
        public StartCardRunEvent(Guid tableId)
        {
            TableId = tableId;
        }

        public override string ToString()
        {
            return "Started card run.";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnStartCardRun(this);
        }
    }
}
