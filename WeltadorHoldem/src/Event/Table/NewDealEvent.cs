/*
 * Announces a new deal at a table with the seated players taking part, the dealer's id and a hand
 * id. The player sequence is copied into a fresh list on construction. The Players getter returns
 * that list itself, so all listeners share one instance. Dispatch passes the event to OnNewDeal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;
using ProtoBuf;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [DataContract]
    [ProtoContract(Name = "NewDealEvent")]
    public class NewDealEvent : HoldemTableEvent
    {
        [DataMember(Order = 3)]
        [ProtoMember(1)]
        private readonly PlayerId _dealerId;
        [DataMember(Order = 4)]
        [ProtoMember(2)]
        private readonly IList<SeatedPlayer> _players;
        /// <summary>
        /// Has no DataMember or ProtoMember attribute, so the data-contract and protobuf formats
        /// leave it out.
        /// </summary>
        private readonly long _handId;

        public NewDealEvent(Guid tableId, IEnumerable<SeatedPlayer> players, PlayerId dealerId, long handId)
        {
            _players = new List<SeatedPlayer>(players);
            _dealerId = dealerId;
            // The hand id is stored as given.
            _handId = handId;
            TableId = tableId;
        }

        //For serialisation purposes only
        protected NewDealEvent()
        {
            _players = null;
            _dealerId = null;
        }

        /// <summary>
        /// Takes the dealer as a Player and forwards its Id, so a null dealer throws before the
        /// main constructor body runs.
        /// </summary>
        public NewDealEvent(Guid tableId, IEnumerable<SeatedPlayer> players, Elements.Player.Player dealer, long handId)
            : this(tableId, players, dealer.Id, handId)
        {
        }

        public PlayerId Dealer
        {
            get
            {
                return _dealerId;
            }
        }

        public IList<SeatedPlayer> Players
        {
            get
            {
                return _players;
            }
        }

        public long HandId
        {
            get
            {
                return _handId;
            }
        }

        public override string ToString()
        {
            // Each player adds "name (stack) chips),", and the next line cuts the last two
            // characters. Players P1 and P2 with stacks 100 and 200 give "A new deal with P1 (100)
            // chips),P2 (200) chips as initial players of this table...".
            String str = _players.Aggregate("A new deal with ", (current, player) => current + String.Format("{0} ({1}) chips),", player, player.StackValue));
            return str.Substring(0, str.Length - 2) + " as initial players of this table. Player " + _dealerId + " is dealer.";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnNewDeal(this);
        }
    }
}
