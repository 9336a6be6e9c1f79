/*
 * Routes tree dispatch for player events: it fetches the player listener from the tree and hands
 * it to the subclass's Dispatch overload, which calls the matching handler.
 */
using Weltador.Holdem.Event.Table;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Player
{
    public abstract class HoldemPlayerEvent : HoldemTableTreeEvent
    {
        public override void Dispatch(HoldemTableListenerTree holdemTableListenerTree)
        {
            Dispatch(holdemTableListenerTree.GetHoldemPlayerListener());
        }

        public abstract void Dispatch(IHoldemPlayerListener holdemPlayerListener);
    }
}
