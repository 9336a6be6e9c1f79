/*
 * Records a player's cards being shown at a table, pairing the ShowdownPlayer with the current
 * Pots and a list of card indexes. It also carries three flags, exposed as IsLoserCards,
 * IsShowMuck and IsFromClient. All references are stored and returned as given, without copies, so
 * callers share the same Pots and list instances. Dispatch forwards the event to OnShowHand.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Weltador.Holdem.Elements.Chips;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;
using ProtoBuf;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [DataContract]
    [ProtoContract(Name = "ShowHandEvent")]
    public class ShowHandEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoMember(1), global::System.ComponentModel.DefaultValue(null)]
        private readonly ShowdownPlayer _player;
        [DataMember(Order = 3)]
        [ProtoMember(2)]
        private readonly Pots _pots;
        [DataMember(Order = 4)]
        [ProtoMember(3)]
        private readonly bool _isLoserCards;
        [DataMember(Order = 5)]
        [ProtoMember(4)]
        private readonly bool _isShowMuck;
        [DataMember(Order = 6)]
        [ProtoMember(5)]
        private readonly bool _isFromClient;
        [DataMember(Order = 7)]
        [ProtoMember(6)]
        private readonly List<int> _showCardIndex;

        /// <summary>
        /// The assignments come in a different order from the parameter list, but each field gets
        /// its own argument. None of the arguments is checked for null.
        /// </summary>
        public ShowHandEvent(Guid tableId, ShowdownPlayer player, Pots pots, bool isLoserCards, bool isShowMuck, bool isFromClient, List<int> showCardIndex)
        {
            _player = player;
            _pots = pots;
            _isLoserCards = isLoserCards;
            _isShowMuck = isShowMuck;
            TableId = tableId;
            _showCardIndex = showCardIndex;
            _isFromClient = isFromClient;
        }

        //For serialisation purposes only
        protected ShowHandEvent()
        {
            // Every other field keeps its default, so Pots and ShowCardIndex are null and all
            // three flags are false until the fields are populated.
            _player = null;
        }

        public ShowdownPlayer ShowdownPlayer
        {
            get
            {
                return _player;
            }
        }

        public Pots Pots
        {
            get
            {
                return _pots;
            }
        }

        public bool IsLoserCards
        {
            get
            {
                return _isLoserCards;
            }
        }

        public bool IsShowMuck
        {
            get
            {
                return _isShowMuck;
            }
        }

        public bool IsFromClient
        {
            get
            {
                return _isFromClient;
            }
        }

        public List<int> ShowCardIndex
        {
            get
            {
                return _showCardIndex;
            }
        }

        public override string ToString()
        {
            // Throws NullReferenceException when _player is null, as it is after the protected
            // constructor.
            return _player.ToString();
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnShowHand(this);
        }
    }
}
