using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.GameTable
{
    /// <summary>
    /// Buttons that slide the mobile table view to its side menus. The left menu button wears the
    /// sprite of the table kind (private owner, private, tourney).
    /// </summary>
    public class GameTableScrollButtonView : MonoBehaviour
    {
        public Button LeftMenuButton;
        public Button ChattingButton;
        public Button RightMenuButton;
        public GameObject LeftMenuEffectGameObject;
        public Sprite PrivateOwnerSprite;
        public Sprite PrivateSprite;
        public Sprite TourneySprite;
    }
}
