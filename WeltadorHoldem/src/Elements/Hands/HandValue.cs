namespace Weltador.Holdem.Elements.Hands
{
    /// <summary>
    /// What HandDraws finds in a hand; the names are string-table keys.
    /// </summary>
    public enum HandValue
    {
        None = 0,
        FlushMade,
        FlushDraw,
        StraightMade,
        OpenEndedStraightDraw,
        DoubleGutshotStraightDraw,
        GutshotStraightDraw,
        StraightFlushDraw,
        RoyalStraightFlushDraw,
        FlushDrawOpenEndedStraightDraw,
        FlushDrawDoubleGutshotStraightDraw,
        FlushDrawGutshotStraightDraw,
    }
}
