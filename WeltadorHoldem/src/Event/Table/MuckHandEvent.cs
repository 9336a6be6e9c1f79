/*
 * Reports that a player at showdown mucked their hand, wrapping the ShowdownPlayer and the table's
 * Guid. Dispatch hands it to OnMuckHand, and ToString simply defers to the player's own text.
 */
using System;
using System.Runtime.Serialization;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;
using ProtoBuf;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [DataContract]
    [ProtoContract(Name = "MuckHandEvent")]
    public class MuckHandEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoMember(1)]
        private readonly ShowdownPlayer _player;

        public MuckHandEvent(Guid tableId, ShowdownPlayer player)
        {
            _player = player;
            TableId = tableId;
        }

        //For serialisation purposes only
        protected MuckHandEvent()
        {
            _player = null;
        }

        public ShowdownPlayer ShowdownPlayer
        {
            get
            {
                return _player;
            }
        }

        public override string ToString()
        {
            // Needs _player set: after the protected constructor it is null, and this call throws
            // NullReferenceException.
            return _player.ToString();
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnMuckHand(this);
        }
    }
}
