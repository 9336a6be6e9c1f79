/*
 * Holds Inspector references for the login screen's ID and password fields, remember toggles,
 * action and social-login buttons, and language controls; it has no methods, so any behaviour for
 * these controls is attached from outside.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;

namespace Assets.Scripts.UI.Popup.Login
{
    public class LoginView : MonoBehaviour
    {
        public TMP_InputFieldEx InputFieldId = null;
        public TMP_InputFieldEx InputFieldPassword = null;
        public Toggle RememberIdToggle = null;
        public Toggle RememberPwToggle = null;

        public Button LoginButton = null;
        public Button NewAccountButton = null;
        public Button ForgotPasswordButton = null;

        public Button PolicyButton = null;
        public Button HoldemClupLoginButton = null;
        public Button FacebookLoginButton = null;
        public Button WeChatLoginButton = null;

        public Button CloseButton = null;

        public DropdownExtension LanguageDropdown;
        public LanguageOption LanguageOption;
    }
}
