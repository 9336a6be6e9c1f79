/*
 * Root of table and player events, each carrying the table's Guid and dispatching into a listener
 * tree.
 */
using Weltador.Holdem.Listener;
using System;

namespace Weltador.Holdem.Event.Table {
    [Serializable]
    public abstract class HoldemTableTreeEvent : IEvent {
        /// <summary>
        /// Stays Guid.Empty until a constructor or caller sets it.
        /// </summary>
        public Guid TableId { get; set; }

        protected HoldemTableTreeEvent()
        {
        }

        public abstract void Dispatch(HoldemTableListenerTree holdemTableListenerTree);
    }
}
