namespace Weltador.Holdem.Event
{
    /// <summary>
    /// A betting action, as asked of the next player.
    /// </summary>
    public enum Action
    {
        Unknown,
        Check,
        Call,
        Bet,
        Raise,
        Fold
    }
}
