/*
 * Only holds references to two buttons and a message text; it has no logic.
 */
namespace Assets.Scripts.UI.Popup.SignUp
{
    using Assets.Scripts.Util;
    using UnityEngine;
    using UnityEngine.UI;

    public class SignupCompleteView : MonoBehaviour
    {
        public Button CloseButton;

        public Button OkButton;

        public TextExtension MsgText;
    }
}
