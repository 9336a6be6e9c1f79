using Weltador.Holdem.Event;

namespace Weltador.Holdem.Action
{
    /// <summary>
    /// An action sent to be performed, known by its id; T is the type of its result.
    /// </summary>
    public abstract class DispatchableAction<T>
    {
        private readonly EventId _id;

        protected DispatchableAction(EventId id)
        {
            _id = id;
        }

        public EventId Id { get { return _id; } }
    }
}
