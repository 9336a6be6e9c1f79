namespace Assets.Scripts.GameDataModels
{
    /// <summary>
    /// Where a shop item is sold: Platform holds the game items, the others are the paid-item
    /// stores. The lowercased name goes into the purchase page URLs.
    /// </summary>
    public enum ItemMarketType
    {
        Platform,
        Game,
        GooglePlay,
        AppStore,
        Stripe,
        Xmta,
        XmtaWM,
        XmtaWMComplete,
    }

    /// <summary>
    /// Currency of a paid item; China gets only CNY items, other countries none.
    /// </summary>
    public enum ItemCurrencyCode
    {
        USD,
        KRW,
        CNY,
        TWD,
        VND,
    }
}
