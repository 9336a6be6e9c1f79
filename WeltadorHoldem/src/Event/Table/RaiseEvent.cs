/*
 * Records a raise at a table with the raiser's id and name, four chip amounts and an all-in flag.
 * All values are taken as the caller gives them, and the event does no arithmetic between them.
 * Keeping them consistent with each other is up to the sender. Dispatch delivers the event to
 * OnRaise, and ToString builds a log line from Amount and TotalAmount.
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
    [ProtoContract(Name = "RaiseEvent")]
    public class RaiseEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoMember(1)]
        private readonly long _amount;
        [DataMember(Order = 3)]
        [ProtoMember(2)]
        private readonly long _movedAmount;
        [DataMember(Order = 4)]
        [ProtoMember(3)]
        private readonly PlayerId _playerId;
        [DataMember(Order = 5)]
        [ProtoMember(4)]
        private readonly string _playerName;
        [DataMember(Order = 6)]
        [ProtoMember(5)]
        private readonly long _totalAmount;
        [DataMember(Order = 7)]
        [ProtoMember(6)]
        private readonly long _raisedAmount;
        [DataMember(Order = 8)]
        [ProtoMember(7)]
        private readonly bool _isAllIn;

        /// <summary>
        /// Nothing here checks the sign of amount, movedAmount, totalAmount or raisedAmount, or how
        /// they relate to one another.
        /// </summary>
        public RaiseEvent(Guid tableId, PlayerId playerId, string playerName, long amount, long movedAmount, long totalAmount, long raisedAmount, bool isAllIn)
        {
            TableId = tableId;
            _playerId = playerId;
            _playerName = playerName;
            _amount = amount;
            _movedAmount = movedAmount;
            _totalAmount = totalAmount;
            _raisedAmount = raisedAmount;
            _isAllIn = isAllIn;
        }

        //For serialisation purposes only
        protected RaiseEvent()
        {
            // Only the id and two amounts are reset here. The name, the total, the raised amount
            // and the all-in flag keep their type defaults: null, 0 and false.
            _playerId = null;
            _amount = 0;
            _movedAmount = 0;
        }

        public PlayerId PlayerId
        {
            get
            {
                return _playerId;
            }
        }

        public string PlayerName
        {
            get
            {
                return _playerName;
            }
        }

        public long Amount
        {
            get
            {
                return _amount;
            }
        }

        public long MovedAmount
        {
            get
            {
                return _movedAmount;
            }
        }

        public long TotalAmount
        {
            get
            {
                return _totalAmount;
            }
        }

        public long RaisedAmount
        {
            get
            {
                return _raisedAmount;
            }
        }

        public bool IsAllIn
        {
            get
            {
                return _isAllIn;
            }
        }

        public override string ToString()
        {
            // For PlayerId P1, Amount 50 and TotalAmount 200 this returns "P1 raises with 50
            // chips. (to200)", with no space after "to".
            return PlayerId + " raises with " + Amount + " chips. (to"+TotalAmount+")";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnRaise(this);
        }
    }
}
