using System.Globalization;

namespace Weltador.Holdem.Utility
{
    public static class Utility
    {
        /// <summary>
        /// Formats an amount in cents as dollars, e.g. 12345 gives "$123.45".
        /// </summary>
        public static string ToDollars(long cents)
        {
            return (cents / 100m).ToString("$0.00;-$0.00", CultureInfo.InvariantCulture);
        }
    }
}
