/*
 * Announces that a player has joined a table and carries only that player's id. It is serialized
 * through both DataContract and protobuf attributes. A listener handles it by calling Dispatch,
 * which calls back OnJoinTable with the event itself.
 */
using System;
using System.Runtime.Serialization;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [DataContract]
    public class JoinTableEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoBuf.ProtoMember(1), global::System.ComponentModel.DefaultValue(null)]
        private readonly PlayerId _playerId;

        public JoinTableEvent(PlayerId player)
        {
            // A null id is accepted here, and ToString then renders the id as empty text.
            _playerId = player;
        }

        // For serialization purposes only
        protected JoinTableEvent()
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
            return _playerId + " has joined this table.";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnJoinTable(this);
        }
    }
}
