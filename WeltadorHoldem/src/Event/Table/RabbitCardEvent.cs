/*
 * Carries a list of rabbit cards for one table, along with the Guid of the user it targets. The
 * constructor's commonCards argument becomes RabbitCards unchanged, and the getter returns that
 * same list instance rather than a copy. Dispatch routes the event to OnRabbitCard.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Weltador.Holdem.Elements.Cards;
using Weltador.Holdem.Listener;
using ProtoBuf;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [DataContract]
    [ProtoContract(Name = "RabbitCardEvent")]
    public class RabbitCardEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoMember(1)]
        private readonly List<Card> _rabbitCards;
        [DataMember(Order = 3)]
        [ProtoMember(2)]
        private readonly Guid _targetUserId;

        public RabbitCardEvent(Guid tableId, Guid targetUserId, List<Card> commonCards)
        {
            // Only the reference is stored, so later changes the caller makes to commonCards show
            // through the event.
            _rabbitCards = commonCards;
            _targetUserId = targetUserId;
            TableId = tableId;
        }

        public List<Card> RabbitCards
        {
            get
            {
                return _rabbitCards;
            }
        }

        public Guid TargetUserId
        {
            get
            {
                return _targetUserId;
            }
        }

        public override string ToString()
        {
            return _rabbitCards.ToString();
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnRabbitCard(this);
        }
    }
}
