/*
 * Warns about a player's clock at a table. It carries an alert type code, the hurry time and the
 * time bank still remaining, and the moment the time bank ends. Unlike most events here its fields
 * are not readonly, and its one public constructor is the only constructor it has. Dispatch passes
 * the event to OnTimeBankAlert.
 */
using System;
using System.Runtime.Serialization;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;
using Weltador.Holdem.Utility;
using ProtoBuf;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [DataContract]
    [ProtoContract(Name = "TimeBankAlertEvent")]
    public class TimeBankAlertEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoMember(1)]
        private PlayerId _id;
        /// <summary>
        /// The class only carries the alertType number; what each value means is settled by the
        /// code that creates and handles the event.
        /// </summary>
        [DataMember(Order = 3)]
        [ProtoMember(2)]
        private uint _alertType;
        [DataMember(Order = 4)]
        [ProtoMember(3, DynamicType = true)]
        private TimeSpan _hurryTimeRemaining;
        [DataMember(Order = 5)]
        [ProtoMember(4, DynamicType = true)]
        private TimeSpan _timeBankRemaining;
        [DataMember(Order = 6)]
        [ProtoMember(5)]
        private DateTime _timebankEndTime;
        public TimeBankAlertEvent(Guid tableId, PlayerId id, uint alertType, TimeSpan hurryTimeRemaining, TimeSpan timeBankRemaining, DateTime timeBankEndTime)
        {
            _id = id;
            _alertType = alertType;
            _hurryTimeRemaining = hurryTimeRemaining;
            _timeBankRemaining = timeBankRemaining;
            TableId = tableId;
            _timebankEndTime = timeBankEndTime;
        }

        public override string ToString()
        {
            // Only the player id appears, for example "TimeBankAlert #P4"; the times and the alert
            // type are left out.
            return String.Format("TimeBankAlert #{0}", _id);
        }


        public PlayerId PlayerId
        {
            get { return _id; }
        }

        public uint AlertType
        {
            get { return _alertType; }
        }

        public TimeSpan HurryTimeRemaining
        {
            get { return _hurryTimeRemaining; }
        }

        public TimeSpan TimeBankRemaining
        {
            get { return _timeBankRemaining; }
        }

        public DateTime TimeBankEndTime
        {
            get { return _timebankEndTime; }
        }


        #region HoldemTableEvent Members

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnTimeBankAlert(this);
        }

        #endregion
    }
}
