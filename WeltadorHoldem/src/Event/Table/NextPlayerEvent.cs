/*
 * Tells listeners whose turn it is at a table, naming either a player id or a seat id, with a call
 * amount and an extra untyped parameter. Which identifier is filled depends on the constructor
 * used. The player-based constructors leave SeatId null, and the seat-based ones leave PlayerId
 * null. Dispatch forwards the event to OnNextPlayer.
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
    [ProtoContract(Name = "NextPlayerEvent")]
    public class NextPlayerEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoMember(1)]
        private readonly int _callAmount;
        [DataMember(Order = 3)]
        [ProtoMember(2), global::System.ComponentModel.DefaultValue(null)]
        private readonly PlayerId _playerId;
        [DataMember(Order = 4)]
        [ProtoMember(3)]
        private readonly SeatId _seatId;
        [DataMember(Order = 5)]
        [ProtoMember(4)]
        private readonly Action _action;

        /// <summary>
        /// Runs the (player, callAmount) constructor with 0 first and then sets the parameter and
        /// the table. An event built this way always reports a call amount of 0.
        /// </summary>
        public NextPlayerEvent(Guid tableId, PlayerId player, Object param) : this(player, 0)
        {
            _param = param;
            TableId = tableId;
        }

        public NextPlayerEvent(Guid tableId, SeatId seatId, Object param) : this(seatId, 0)
        {
            _param = param;
            TableId = tableId;
        }

        /// <summary>
        /// This constructor and the seat one below set no TableId; only the Guid-taking overloads
        /// do.
        /// </summary>
        public NextPlayerEvent(PlayerId player, int callAmount)
        {
            _playerId = player;
            _callAmount = callAmount;
        }

        public NextPlayerEvent(SeatId seatId, int callAmount)
        {
            _seatId = seatId;
            _callAmount = callAmount;
        }

        //For serialisation purposes only
        protected NextPlayerEvent()
        {
            _playerId = null;
            _callAmount = 0;
        }

        public PlayerId PlayerId
        {
            get
            {
                return _playerId;
            }
        }

        public SeatId SeatId
        {
            get
            {
                return _seatId;
            }
        }

        public int CallAmount
        {
            get
            {
                return _callAmount;
            }
        }

        public Action Action
        {
            get
            {
                return _action;
            }
        }

        public override string ToString()
        {
            // For a seat-based event the null player id concatenates as empty text, giving "It's
            // 's turn.".
            return "It's " + _playerId + "'s turn.";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnNextPlayer(this);
        }

        /// <summary>
        /// This field is public and has no DataMember or ProtoMember attribute, so it lies outside
        /// both attributed serialization contracts.
        /// </summary>
        public object _param;

        public Object Param
        {
            get
            {
                return _param;
            }
        }

    }
}
