/*
 * Player event carrying a table id and a catch-up flag, delivered by calling OnCatchUp on the
 * player listener that HoldemPlayerEvent takes from the listener tree.
 */
using System;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Player
{
    [Serializable]
    public class CatchUpEvent : HoldemPlayerEvent
    {
        private readonly bool _isCatchUp;

        public bool IsCatchUp { get { return _isCatchUp; } }

        public CatchUpEvent(Guid tableId, bool isCatchUp)
        {
            TableId = tableId;
            _isCatchUp = isCatchUp;
        }

        public override void Dispatch(IHoldemPlayerListener holdemPlayerListener)
        {
            holdemPlayerListener.OnCatchUp(this);
        }
    }
}
