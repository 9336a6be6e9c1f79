using Weltador.Holdem.Event.Player;

namespace Weltador.Holdem.Listener
{
    /// <summary>
    /// Receives the events meant for one player.
    /// </summary>
    public interface IHoldemPlayerListener
    {
        void OnCatchUp(CatchUpEvent catchUpEvent);
        void OnNewPocketCards(NewPocketCardsEvent newPocketCardsEvent);
    }
}
