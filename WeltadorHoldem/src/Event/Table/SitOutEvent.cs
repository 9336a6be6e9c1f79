/*
 * Announces that a player sits out at a table, with a kick-out time and a flag telling whether the
 * sit-out was forced. All three values are fixed at construction and exposed through read-only
 * properties. Dispatch routes the event to OnSitOut.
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
    [ProtoContract(Name = "SitOutEvent")]
    public class SitOutEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoMember(1)]
        private readonly bool _forced;
        [DataMember(Order = 3)]
        [ProtoMember(2)]
        private readonly DateTime _kickOutTime;
        [DataMember(Order = 4)]
        [ProtoMember(3)]
        private readonly PlayerId _playerId;

        public SitOutEvent(Guid tableId, PlayerId player, DateTime kickOutTime, bool forced)
        {
            _playerId = player;
            // The DateTime is stored exactly as passed, so its Kind, local or UTC, is kept and not
            // converted.
            _kickOutTime = kickOutTime;
            _forced = forced;
            TableId = tableId;
        }

        public PlayerId PlayerId
        {
            get
            {
                return _playerId;
            }
        }

        public DateTime KickOutTime
        {
            get
            {
                return _kickOutTime;
            }
        }

        public bool IsForced
        {
            get
            {
                return _forced;
            }
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnSitOut(this);
        }

        public override string ToString()
        {
            // Leaves out the forced flag and the kick-out time, so forced and voluntary sit-outs
            // log the same text.
            return _playerId + " sits out.";
        }
    }
}
