namespace Weltador.Holdem.Event.Table
{
    /// <summary>
    /// What an all-in counts as: an opening bet, a call or a raise.
    /// </summary>
    public enum AllInBetType
    {
        Bet,
        Call,
        Raise
    }
}
