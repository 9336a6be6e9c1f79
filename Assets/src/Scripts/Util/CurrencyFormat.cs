namespace Assets.Scripts.Util
{
    /// <summary>
    /// How an amount is written: Contraction shortened (1.5K, 3만), the others in full with
    /// thousands separators and a minus sign below zero.
    /// </summary>
    public enum CurrencyFormat
    {
        All,
        Contraction,
        ThousandsSeparator,
        ThousandsSeparatorOnlyMinusSign,
    }
}
