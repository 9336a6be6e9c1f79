namespace Weltador.Holdem.Event
{
    /// <summary>
    /// Marks the events of the game.
    /// </summary>
    public interface IEvent
    {
    }
}
