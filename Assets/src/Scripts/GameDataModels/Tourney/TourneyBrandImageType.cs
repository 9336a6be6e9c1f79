namespace Assets.Scripts.GameDataModels.Tourney
{
    /// <summary>
    /// The four images of a tourney brand: lobby and table, for PC and mobile.
    /// </summary>
    public enum TourneyBrandImageType
    {
        LobbyPcImage,
        LobbyMobileImage,
        TablePcImage,
        TableMobileImage,
    }
}
