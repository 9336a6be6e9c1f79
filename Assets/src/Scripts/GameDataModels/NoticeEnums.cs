namespace Assets.Scripts.GameDataModels
{
    /// <summary>
    /// What a banner or notice does when tapped: nothing, open a link, a lobby page or a popup.
    /// </summary>
    public enum OpenType
    {
        None,
        Link,
        Page,
        Popup,
    }

    /// <summary>
    /// Lobby pages a banner can open; parsed by name from the banner's "type" parameter.
    /// </summary>
    public enum OpenPageType
    {
        Home,
        HomeGame,
        Shop,
        Tourney,
        Friend,
    }

    /// <summary>
    /// Popups a banner can open; parsed by name from the banner's "type" parameter.
    /// </summary>
    public enum OpenPopupType
    {
        Tourney,
    }

    /// <summary>
    /// Which "do not show again" choice a notice offers.
    /// </summary>
    public enum AttributeType
    {
        None,
        Today,
        Once,
    }

    /// <summary>
    /// Today: a closed notice stays hidden for the rest of the day.
    /// </summary>
    public enum AttrPeriod
    {
        None,
        Today,
    }

    /// <summary>
    /// Once: a closed notice is never shown again.
    /// </summary>
    public enum AttrRepeat
    {
        None,
        Once,
    }
}
