/*
 * Announces that a player has left a table, holding only the player's id and no table Guid of its
 * own. Dispatch sends it to the listener's OnLeaveTable, and ToString produces a one-line log
 * message.
 */
using System;
using System.Runtime.Serialization;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [DataContract]
    public class LeaveTableEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoBuf.ProtoMember(1), global::System.ComponentModel.DefaultValue(null)]
        private readonly PlayerId _playerId;

        public LeaveTableEvent(PlayerId player)
        {
            _playerId = player;
        }

        //For serialisation purposes only
        protected LeaveTableEvent()
        {
            _playerId = null;
        }

        public PlayerId PlayerId
        {
            get
            {
                return _playerId;
            }
        }

        public override string ToString()
        {
            // An id rendering as P7 gives "P7 has left this table.", and a null id gives " has
            // left this table.".
            return _playerId + " has left this table.";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnLeaveTable(this);
        }
    }
}
