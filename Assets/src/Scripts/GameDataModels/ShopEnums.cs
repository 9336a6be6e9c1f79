namespace Assets.Scripts.GameDataModels
{
    /// <summary>
    /// Progress of a shop purchase, kept in LobbyViewModel.StatePurchase.
    /// </summary>
    public enum StatePurchase
    {
        None,
        Ready,
        Wait,
        Success,
        Fail,
        NotEnough,
        ExceededTheLimit,
    }

    /// <summary>
    /// What a shop item is paid with.
    /// </summary>
    public enum ItemPaymentMethod
    {
        RUBY,
        CHIP,
    }

    /// <summary>
    /// Sale state of a shop item (0 cancel, 1 open, 99 delete).
    /// </summary>
    public enum ItemStatus
    {
        Cancel = 0,
        Open = 1,
        SoldOut = 2,
        Delete = 99,
    }

    /// <summary>
    /// Kind of an item icon of the config.
    /// </summary>
    public enum ItemIconType
    {
        None,
    }
}
