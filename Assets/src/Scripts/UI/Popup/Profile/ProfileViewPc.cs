/*
 * Holds inspector references for the PC profile popup, grouped into profile, field and shared
 * sections, and resets a few of them: Init sets the level text to the localized level prefix
 * followed by 0, the chip count to "0" and the nickname to empty.
 */
namespace Assets.Scripts.UI.Popup.Profile
{
    using Assets.Scripts.Util;
    using Assets.Scripts.Util.Display;
    using UnityEngine;
    using UnityEngine.UI;

    public class ProfileViewPc : MonoBehaviour
    {
        // 프로필쪽
        [Header("[ProfileGorup]")]
        public Image AvatarImage;

        public TextExtension LevelText;

        public TextExtension Nickname;

        public Button ChangeAvatarButton;

        public Button ChangePasswordButton;

        // 필드쪽
        [Header("[FieldGroup]")]
        public TextExtension SelfIntroduction;

        public Button EditButton;

        public TextExtension ChipTitleText;

        public TextExtension ChipText;

        public ReuseComponent TicketList;

        // 공통 쪽
        [Header("[ConfigGroup]")]
        public Button CloseButton;

        public TextExtension NothingText;

        /// <summary>
        /// The avatar, self-introduction and ticket list are not touched, so they keep whatever
        /// they showed before.
        /// </summary>
        public void Init()
        {
            this.LevelText.text = string.Format("{0}{1}", StringTableHelper.FromStringTable("ProfileViewLv"), 0);
            this.ChipText.text = "0";
            this.Nickname.text = string.Empty;
        }
    }
}
