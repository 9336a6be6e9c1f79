using Assets.Scripts.UI.Popup.AssetBar;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.Lobby
{
    /// <summary>
    /// The hero's name and avatar in the lobby's top bar.
    /// </summary>
    public class LobbyTopBarUserInfo : AssetBarUserInfo
    {
    }

    /// <summary>
    /// The hero's chips and rubies in the lobby's top bar.
    /// </summary>
    public class LobbyTopBarBalances : AssetBarBalances
    {
    }

    /// <summary>
    /// The hero's info on the PC lobby's main page, with a button to the stage info.
    /// </summary>
    public class PcLobbyUserInfo : AssetBarUserInfo
    {
        public Button UserLevelButton;
    }
}
