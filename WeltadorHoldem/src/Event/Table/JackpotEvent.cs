/*
 * Three table events for jackpot outcomes: one for bounty hunters, one for jackpot recipients, and
 * a ticket notice carrying only the table id. Each sets the table id and dispatches to its own
 * handler on the table listener.
 */
using Weltador.Holdem.Listener;
using Weltador.Holdem.Elements.Player;
using System;
using System.Collections.Generic;

namespace Weltador.Holdem.Event.Table
{
    public class BountyHunterEvent : HoldemTableEvent
    {
        private List<MutualBountyHunter> _bountyHunters = null;
        public List<MutualBountyHunter> BountyHunter { get { return _bountyHunters; } }

        public BountyHunterEvent(Guid tableId, List<MutualBountyHunter> bountyHunters)
        {
            this.TableId = tableId;

            // The list is stored as given, not copied, so later changes by the caller show through
            // BountyHunter.
            _bountyHunters = bountyHunters;
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnBountyHunter(this);
        }
    }

    public class JackpotEvent : HoldemTableEvent
    {
        private List<JackpotRecipient> _recipients = null;
        public List<JackpotRecipient> JackpotRecipients { get { return _recipients; } }

        public JackpotEvent(Guid tableId, List<JackpotRecipient> jackpotRecipients)
        {
            this.TableId = tableId;

            // Stored as given, like the bounty list above, so the caller's later changes show
            // through JackpotRecipients.
            _recipients = jackpotRecipients;
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnJackpot(this);
        }
    }

    /// <summary>
    /// Carries nothing beyond the table id and the ActionBegin stamp from the base.
    /// </summary>
    public class JackpotTicketEvent : HoldemTableEvent
    {
        public JackpotTicketEvent(Guid tableId)
        {
            this.TableId = tableId;
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnJackpotTicket(this);
        }
    }
}
