namespace Assets.Scripts.GameDataModels
{
    /// <summary>
    /// Brand images the config can replace. None is what a skin with an unknown key gets.
    /// </summary>
    public enum SkinType
    {
        None,
        LoginBg,
        LoginLogo1,
        LoginLogo2,
        LoadingSplashLogo,
        LoadingSplashMove,
        GameTableLogoMain,
        GameTableLogoHandhistory,
        PcGameTableLogoMain,
        PcGameTableLogoHandhistory,
        PcLobbyLogo,
        CardDeckNormal
    }
}
