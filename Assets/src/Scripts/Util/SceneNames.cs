namespace Assets.Scripts.Util
{
    /// <summary>
    /// Scene names, loaded with ToString().
    /// </summary>
    public enum SceneNames
    {
        SceneSplash,
        SceneSplashPc,
        SceneLogin,
        SceneLobby,
    }

    /// <summary>
    /// How far the sign-in has got; later states compare greater.
    /// </summary>
    public enum LoginState
    {
        Logout,
        AuthenticationPlatform,
        LoggedIntoPlatform,
        LoggedIntoGame,
    }

    /// <summary>
    /// Sprite atlases; the names are the asset bundle names.
    /// </summary>
    public enum AtlasName
    {
        Avatar,
        Card,
        Card4Color,
        MiniCard,
        MiniCard4Color,
        Chip,
        Emoticon,
        LobbyUI,
        LobbyShopUI,
        NumberUI,
        PrivateTableCover,
        TableUI,
    }

    /// <summary>
    /// Kinds of entries in the packet log.
    /// </summary>
    public enum PacketLogType
    {
        Send,
    }
}
