/*
 * Holds inspector references for a profile popup and resets the values it shows to neutral ones.
 */
namespace Assets.Scripts.UI.Popup.Profile
{
    using Assets.Scripts.Util;
    using Assets.Scripts.Util.Display;
    using UnityEngine;
    using UnityEngine.UI;

    public class ProfileView : MonoBehaviour
    {
        public TextExtension LvText;

        public Image AvatarImage;

        public Button ProfileButton;

        public Text TitleText;

        public Button ButtonClose;

        public Button ButtonEdit;

        public ReuseComponent TicketList;

        public Text NothingText;

        public TextExtension ChipText;

        public ChargeNumber RubyText;

        public Button ButtonEditProfile;

        public Text SelfIntroduction;

        /// <summary>
        /// Blanks the title, shows the localized level prefix followed by 0 and sets chips to "0".
        /// The ruby counter is reset to zero with empty text only when one is assigned, so Init
        /// also works when that reference is left unset.
        /// </summary>
        public void Init()
        {
            this.TitleText.text = string.Empty;
            this.LvText.text = string.Format("{0}{1}", StringTableHelper.FromStringTable("ProfileViewLv"), 0);
            this.ChipText.text = "0";
            if (this.RubyText != null)
            {
                this.RubyText.Init(0L, string.Empty);
            }
        }
    }
}
