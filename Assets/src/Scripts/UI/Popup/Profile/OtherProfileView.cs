/*
 * Shows another player's profile with name, level, balance, avatar and self-introduction, and
 * exposes close, add-buddy and donate-chips buttons.
 */
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.Profile
{
    public class OtherProfileView : MonoBehaviour
    {
        [SerializeField]
        public Button CloseButton;

        [SerializeField]
        public TextExtension UserLvText;

        [SerializeField]
        public TextExtension UserNameText;

        [SerializeField]
        public TextExtension UserBalanceText;

        [SerializeField]
        public Image AvatarImage;

        [SerializeField]
        public Button AddBuddyButton;

        [SerializeField]
        public Button DonateChipsButton;

        [SerializeField]
        public Sprite AcceptButtonSprite;

        [SerializeField]
        public Sprite HangButtonSprite;

        [SerializeField]
        public TextExtension SelfIntroduction;

        /// <summary>
        /// Sets the name, then lets UpdateProfile write avatar, level and formatted balance. The
        /// introduction is written after UpdateProfile, so the one passed here is the one shown.
        /// </summary>
        public void InitProfile(string nickName, Sprite avatarSprite, int level, long balance, string selfIntroduction = "")
        {
            UserNameText.text = nickName;
            UserLvText.text = string.Format("{0}{1}", StringTableHelper.FromStringTable("OtherProfileViewLv"), level);
            UserBalanceText.text = "0";
            UpdateProfile(avatarSprite, level, balance, string.Empty);
            SelfIntroduction.text = selfIntroduction;
        }

        /// <summary>
        /// Level text is the localized prefix followed by the number. The balance uses the full
        /// currency format and replaces any earlier text.
        /// </summary>
        public void UpdateProfile(Sprite avatarSprite, int level, long balance, string selfIntroduction = "")
        {
            AvatarImage.sprite = avatarSprite;
            UserLvText.text = string.Format("{0}{1}", StringTableHelper.FromStringTable("OtherProfileViewLv"), level);
            UserBalanceText.text = StringTableHelper.CurrencyFormatString(balance, CurrencyFormat.All);
            SelfIntroduction.text = selfIntroduction;
        }
    }
}
