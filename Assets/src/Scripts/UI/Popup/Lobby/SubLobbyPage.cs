namespace Assets.Scripts.UI.Popup.Lobby
{
    /// <summary>
    /// Pages of the PC lobby, in the order they are laid out side by side; each loads from
    /// "UI/Popup/Lobby/SubPage" + name.
    /// </summary>
    public enum SubLobbyPage
    {
        Main,
        CashGameDetail,
    }

    /// <summary>
    /// Published on MessageBroker to move the PC lobby to a page, with data for its Show.
    /// </summary>
    public class SubLobbyPageInfo
    {
        public SubLobbyPage SubLobbyPage { get; private set; }

        public object[] Data { get; private set; }

        public SubLobbyPageInfo(SubLobbyPage subLobbyPage, params object[] data)
        {
            SubLobbyPage = subLobbyPage;
            Data = data;
        }
    }

    /// <summary>
    /// Which preview page of the cash-game detail is shown; Max means none.
    /// </summary>
    public enum PreviewTableType
    {
        HoldemDetail,
        OmahaDetail,
        Max,
    }
}
