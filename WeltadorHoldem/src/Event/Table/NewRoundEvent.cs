/*
 * Marks the start of a betting round at a table, carrying the Round, the Pots as they stand and a
 * RITT flag. The shorter public constructor fills the flag with false. Dispatch sends the event to
 * OnNewRound. ToString joins the round text and the pots text with a single space.
 */
using System;
using System.Runtime.Serialization;
using Weltador.Holdem.Elements.Chips;
using Weltador.Holdem.Elements.Table;
using Weltador.Holdem.Listener;
using ProtoBuf;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [DataContract]
    [ProtoContract(Name = "NewRoundEvent")]
    public class NewRoundEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoMember(1)]
        private readonly Pots _pots;
        [DataMember(Order = 3)]
        [ProtoMember(2), global::System.ComponentModel.DefaultValue(null)]
        private readonly Round _round;
        [DataMember(Order = 4)]
        [ProtoMember(3)]
        private readonly bool _isOnRitt;
        public NewRoundEvent(Guid tableId, Round round, Pots pots, bool isOnRitt)
        {
            _round = round;
            _pots = pots;
            TableId = tableId;
            _isOnRitt = isOnRitt;
        }

        /// <summary>
        /// Chains to the full constructor with isOnRitt set to false, so every field assignment
        /// stays in one place.
        /// </summary>
        public NewRoundEvent(Guid tableId, Round round, Pots pots) : this(tableId, round, pots, false)
        {
        }

        //For serialisation purposes only
        protected NewRoundEvent()
        {
            // The RITT flag keeps its default of false here.
            _round = null;
            _pots = null;
        }

        public Round Round
        {
            get
            {
                return _round;
            }
        }

        public Pots Pots
        {
            get
            {
                return _pots;
            }
        }

        public bool IsOnRitt
        {
            get
            {
                return _isOnRitt;
            }
        }

        public override string ToString()
        {
            return _round + " " + _pots;
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnNewRound(this);
        }
    }
}
