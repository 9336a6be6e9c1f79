using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.Lobby
{
    /// <summary>
    /// The widgets of the PC lobby shell (UIPopupLobbyPc).
    /// </summary>
    public class LobbyView : MonoBehaviour
    {
        public Button DumpTableButton;
        public Button FreeChipButton;
        public Image FreeChipImage;
        public Image FreeChipTxtImage;
        public Button MyTableButton;
        public GameObject NotifyGiftObject;
        public Button BackButton;
        public Button MenuButton;
        public Button RankButton;
        public Button GiftButton;
        public Button OptionButton;
        public LobbyTopBarBalances TopBarBalances;
        /// <summary>
        /// Holds the pages side by side; sliding it shows one page.
        /// </summary>
        public RectTransform LobbyContents;
        public GameObject TopContentGameObject;
    }
}
