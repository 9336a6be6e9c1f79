/*
 * Carries only a table's Guid, so its whole meaning lies in its type. Dispatch routes it to the
 * listener's OnShowMuck.
 */
using System;
using System.Runtime.Serialization;
using Weltador.Holdem.Listener;
using ProtoBuf;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [DataContract]
    [ProtoContract(Name = "ShowMuckEvent")]
    public class ShowMuckEvent : HoldemTableEvent
    {
        public ShowMuckEvent(Guid tableId)
        {
            TableId = tableId;
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnShowMuck(this);
        }
    }
}
