/*
 * Reports the outcome of a hand at a table: the winners, the total pot, jackpot and ticket
 * recipients, a RITT flag and the Pots. IsJackpotHand is not supplied by the caller but derived
 * from whether any jackpot recipient exists. Pots, Delay and the AII properties are settable
 * auto-properties without data-member attributes, so they sit outside both serialized contracts.
 * Dispatch delivers the event to OnWinner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Weltador.Holdem.Elements.Chips;
using Weltador.Holdem.Elements.Player;
using Weltador.Holdem.Listener;
using ProtoBuf;

namespace Weltador.Holdem.Event.Table
{
    [Serializable]
    [DataContract]
    [ProtoContract(Name = "WinnerEvent")]
    public class WinnerEvent : HoldemTableEvent
    {
        [DataMember(Order = 2)]
        [ProtoMember(1)]
        private readonly List<Winner> _winners;
        [DataMember(Order = 3)]
        [ProtoMember(2)]
        private readonly long _totalPot;
        [DataMember(Order = 4)]
        [ProtoMember(3)]
        private readonly List<JackpotRecipient> _jackpotRecipients;
        [DataMember(Order = 5)]
        [ProtoMember(4)]
        private readonly bool _isOnRITT;
        [DataMember(Order = 6)]
        [ProtoMember(5)]
        private readonly bool _isJackpotHand;
        /// <summary>
        /// Each tuple holds a PlayerId, an int and a long, carried here without interpretation.
        /// </summary>
        [DataMember(Order = 7)]
        [ProtoMember(6)]
        private readonly List<Tuple<PlayerId, int, long>> _ticketRecipients;



        public WinnerEvent(Guid tableId, List<Winner> winners, List<JackpotRecipient> jackpotRecipients, List<Tuple<PlayerId, int, long>> ticketRecipients,
            Pots pots, long totalPot, double delay, bool isOnRITT)
        {
            Pots = pots;
            _winners = winners;
            _totalPot = totalPot;
            TableId = tableId;
            Delay = delay;
            // Any() throws ArgumentNullException on a null list, so jackpotRecipients must be
            // non-null but may be empty. An empty list makes this flag false.
            _isJackpotHand = jackpotRecipients.Any();
            _jackpotRecipients = jackpotRecipients;
            _ticketRecipients = ticketRecipients;
            _isOnRITT = isOnRITT;
        }

        //For serialisation purposes only
        protected WinnerEvent()
        {
            // Only _winners is reset here. The jackpot flag and the lists stay at their defaults,
            // so IsJackpotHand is false until the fields are populated.
            _winners = null;
        }

        public List<Winner> Winners
        {
            get
            {
                return _winners;
            }
        }

        /// <summary>
        ///     Holds data about jackpot winners.
        /// </summary>
        public List<JackpotRecipient> JackpotRecipients
        {
            get
            {
                return _jackpotRecipients;
            }
        }

        /// <summary>
        ///     Holds data about lucky ticket winners.
        /// </summary>
        public List<Tuple<PlayerId, int, long>> TicketRecipients
        {
            get
            {
                return _ticketRecipients;
            }
        }



        public long TotalPot
        {
            get
            {
                return _totalPot;
            }
        }
        public Pots Pots { get; set; }

        /// <summary>
        ///     Whether the hand was a jackpot hand.
        /// </summary>
        public bool IsJackpotHand
        {
            get
            {
                return _isJackpotHand;
            }
        }


        /// <summary>Specifies the delay to be applied prior to notifying
        /// event handlers.</summary>
        ///
        /// <value>A <c>double</c>giving the time delay in seconds
        /// (possibly fractional) to be applied.</value>
        public double Delay { get; set; }


        /// <summary>
        /// The constructor sets none of the three AII properties, so they stay Guid.Empty and 0
        /// unless assigned afterwards.
        /// </summary>
        public Guid AIIContractorId { get; set; }

        public long AIIPremiumAmount { get; set; }

        public long AIICompensationAmount { get; set; }

        public bool IsOnRITT
        {
            get
            {
                return _isOnRITT;
            }
        }

        public override string ToString()
        {
            String str = "Winners: ";
            foreach (Winner winner in _winners)
            {
                String winnerText = winner.ToString();
                // Drops the last character of each winner's text and then appends ", ". Texts "A
                // wins 10." and "B wins 5." become "Winners: A wins 10, B wins 5." once the final
                // trim runs.
                str += winnerText.Substring(0, winnerText.Length - 1);
                str += ", ";
            }

            // With no winners the trim removes ": " instead, giving "Winners.".
            return str.Substring(0, str.Length - 2) + ".";
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnWinner(this);
        }
    }
}
