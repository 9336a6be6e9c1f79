namespace Assets.Scripts.GameDataModels
{
    /// <summary>
    /// Progress of the start-up version check (ClientConfigModel.VersionCheckState).
    /// </summary>
    public enum VersionCheckStates
    {
        Checking,
        Download,
        SkipUpgrade,
        Complete,
    }

    /// <summary>
    /// Why the session was closed (HeroModel.DisconnectReason).
    /// </summary>
    public enum DisconnectReason
    {
        None,
    }
}
