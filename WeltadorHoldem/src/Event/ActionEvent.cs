/*
 * Defines events that carry a dispatchable action and its outcome. ActionEvent copies the action's
 * Id as the event id and leaves reading the result to subclasses, while ActionPerformedEvent
 * stores the result handed in at construction.
 */
using Weltador.Holdem.Action;

namespace Weltador.Holdem.Event
{
    public abstract class ActionEvent<T> : IEvent
    {
        private readonly DispatchableAction<T> _dispatchableAction;
        private readonly EventId _eventId;

        protected ActionEvent(DispatchableAction<T> action)
        {
            _dispatchableAction = action;
            // The id is read once here, so a null action throws NullReferenceException.
            _eventId = action.Id;
        }

        /// <summary>
        /// Leaves both action and id null.
        /// </summary>
        protected ActionEvent()
        {
            _dispatchableAction = null;
            _eventId = null;
        }

        public abstract T GetResult();

        public DispatchableAction<T> Action
        {
            get { return _dispatchableAction; }
        }

        public EventId Id
        {
            get { return _eventId; }
        }
    }

    public class ActionPerformedEvent<T> : ActionEvent<T>
    {
        private readonly T _result;

        public ActionPerformedEvent(DispatchableAction<T> action, T result) : base(action)
        {
            _result = result;
        }

        protected ActionPerformedEvent() : base()
        {
            // default(T) is null for reference types and a zero value for value types.
            _result = default(T);
        }

        public override T GetResult()
        {
            return _result;
        }
    }
}
