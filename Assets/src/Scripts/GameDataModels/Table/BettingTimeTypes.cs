namespace Assets.Scripts.GameDataModels.Table
{
    /// <summary>
    /// Phase of a player's turn timer: Basic (the betting time), then Extra (the time bank), then
    /// Unknown, which also means no turn.
    /// </summary>
    public enum BettingTimeTypes
    {
        Unknown,
        Basic,
        Extra
    }
}
