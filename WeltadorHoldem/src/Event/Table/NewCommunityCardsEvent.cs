/*
 * Reports community cards being dealt, together with a round name, a RITT flag and an index. It
 * carries both the newly dealt cards and the full set on the board. The card sets are copied on
 * the way in and again on every read, so neither the sender nor any listener can change the
 * event's contents after construction. Dispatch routes it to OnNewCommunityCards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Elements.Table;
using Weltador.Holdem.Listener;
using ProtoBuf;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [DataContract]
    [ProtoContract(Name = "NewCommunityCardsEvent")]
    public class NewCommunityCardsEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoMember(1), global::System.ComponentModel.DefaultValue(null)]
        private readonly string _round;
        [DataMember(Order = 3)]
        [ProtoMember(2)]
        private readonly HashSet<Card> _dealtCommunityCards;
        [DataMember(Order = 4)]
        [ProtoMember(3)]
        private readonly HashSet<Card> _communityCards;
        [DataMember(Order = 5)]
        [ProtoMember(4)]
        private readonly bool _isOnRITT;
        [DataMember(Order = 6)]
        [ProtoMember(5)]
        private readonly int _index;
        public NewCommunityCardsEvent(Guid tableId, string round, HashSet<Card> dealtCommunityCards,
            HashSet<Card> communityCards, bool isOnRITT, int index)
        {
            TableId = tableId;
            _round = round;
            // The HashSet copy constructor throws ArgumentNullException for a null set, so both
            // card sets are required.
            _dealtCommunityCards = new HashSet<Card>(dealtCommunityCards);
            _communityCards = new HashSet<Card>(communityCards);
            _isOnRITT = isOnRITT;
            _index = index;
        }

        public string Round
        {
            get
            {
                return _round;
            }
        }

        public HashSet<Card> DealtCommunityCards
        {
            get
            {
                return new HashSet<Card>(_dealtCommunityCards);
            }
        }

        public HashSet<Card> CommunityCards
        {
            get
            {
                return new HashSet<Card>(_communityCards);
            }
        }
        public int Index
        {
            get
            {
                return _index;
            }
        }
        public bool IsOnRITT
        {
            get
            {
                return _isOnRITT;
            }
        }
        public override string ToString()
        {
            // For cards rendering as X and Y this builds "New Community Cards: X, Y, ", then drops
            // the trailing ", " and adds a period, giving "New Community Cards: X, Y.". For an
            // empty set the trim removes ": " instead, giving "New Community Cards.".
            String str = _communityCards.Aggregate("New Community Cards: ", (current, card) => current + (card + ", "));
            return str.Substring(0, str.Length - 2) + ".";
        }


        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnNewCommunityCards(this);
        }
    }
}
