/*
 * Announces that a seated player sits in at a table and holds the SeatedPlayer object itself.
 * SeatId is not stored separately; it is read from that player on every access, so it reflects
 * whatever the player reports. Dispatch sends the event to OnSitIn.
 */
using System;
using System.Runtime.Serialization;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Elements.Table;
using Weltador.Holdem.Listener;
using ProtoBuf;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [DataContract]
    [ProtoContract(Name = "SitInEvent")]
    public class SitInEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoMember(1)]
        private readonly SeatedPlayer _player;

        public SitInEvent(Guid tableId, SeatedPlayer player)
        {
            _player = player;
            TableId = tableId;
        }

        //For serialisation purposes only
        protected SitInEvent()
        {
            _player = null;
        }

        public SeatId SeatId
        {
            get
            {
                // Throws NullReferenceException if the player is null, as it is after the
                // protected constructor.
                return Player.SeatId;
            }
        }

        public SeatedPlayer Player
        {
            get
            {
                return _player;
            }
        }

        public override string ToString()
        {
            return _player + " sits in.";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnSitIn(this);
        }
    }
}
