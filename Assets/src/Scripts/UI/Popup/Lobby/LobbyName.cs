namespace Assets.Scripts.UI.Popup.Lobby
{
    /// <summary>
    /// The lobby screen on show (LobbyViewModel.CurrentLobby).
    /// </summary>
    public enum LobbyName
    {
        Home,
        Shop,
        Tourney,
        Buddy,
        PrivateList,
    }
}
