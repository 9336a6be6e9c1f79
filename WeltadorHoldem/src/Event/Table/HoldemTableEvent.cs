/*
 * Base for table events: it takes the table listener out of the listener tree and passes it to the
 * subclass's overload, which calls the handler for that event type.
 */
using System;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Table
{
    public abstract class HoldemTableEvent : HoldemTableTreeEvent
    {
        /// <summary>
        /// Stamped with local time when the event object is built; the setter can change it.
        /// </summary>
        private DateTime _actionBegin = DateTime.Now;

        public DateTime ActionBegin { get { return _actionBegin; } set { _actionBegin = value; } }

        public override void Dispatch(HoldemTableListenerTree holdemTableListenerTree)
        {
            Dispatch(holdemTableListenerTree.GetHoldemTableListener());
        }

        public abstract void Dispatch(HoldemTableListener holdemTableListener);

        public bool IsMustExecuteOnJump { get; set; }

        public override string ToString()
        {
            // Gives the full type name when a subclass has no text of its own.
            return GetType().ToString();
        }
    }
}
