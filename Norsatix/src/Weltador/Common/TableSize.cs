/*
 * Seat counts for a table, where each value equals its number of seats.
 */
#pragma warning disable
namespace Weltador.Common
{
	
    public enum TableSize
    {
        TwoPlayer = 2,
        SixPlayer = 6,
        NinePlayer = 9,
    }

}
