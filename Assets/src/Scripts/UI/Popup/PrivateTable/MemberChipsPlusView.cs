/*
 * Exposes inspector-assigned references for the member chip popup. These are the avatar image, the
 * nickname and chip texts, and a cost input. It also holds reset, one, ten, hundred and thousand
 * buttons with their label texts, and the add-chip button.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;

namespace Assets.Scripts.UI.Popup.PrivateTable
{
    public class MemberChipsPlusView : MonoBehaviour
    {
        public Button CloseButton;
        public Image AvatarImage;
        public TextExtension NickNameText;
        public TextExtension MemberChipText;
        public InputFieldEx CostInput;
        public Button ResetButton;
        public Button OneButton;
        public Button TenButton;
        public Button HundredButton;
        public Button ThousandButton;
        public Button AddChipButton;
        public TextExtension OneText;
        public TextExtension TenText;
        public TextExtension HundredText;
        public TextExtension ThousandText;
    }
}
