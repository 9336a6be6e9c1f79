/*
 * Displays one chat entry, either as text or as an animated emoticon, along with the sender's
 * nickname and avatar. SetMessage and SetEmoticon each switch the entry into their mode by
 * toggling the two content objects, so the same prefab serves both kinds of entry.
 */
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using UniRx;

using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.Scripts.Common;
using UniRx.Triggers;

namespace Assets.Scripts.UI.Item
{
    public class UIItemChatMessage : MonoBehaviour
    {
        /// <summary>
        /// Sender of the entry; set by callers and not read here.
        /// </summary>
        public System.Guid UserId { get; set; }

        #region Message

        [SerializeField]
        TextExtension _nickNameText;

        [SerializeField]
        Image _avatarImage;

        [SerializeField]
        GameObject _messageObject;

        [SerializeField]
        TextExtension _messageText;

        #endregion

        #region Emoticon

        [SerializeField]
        GameObject _emoticonObject;

        [SerializeField]
        SpriteAnimation _emoticonSpriteAni;

        Button _emoticonButton;
        #endregion

        #region Property

        public Image AvatarImage => _avatarImage;

        #endregion

        #region Public Method

        public void SetMessage(string nickName, string message, Sprite avatarSprite = null)
        {
            if (_emoticonObject != null)
            {
                _emoticonObject.SetActive(false);
            }

            if (_messageObject != null)
            {
                _messageObject.SetActive(true);
            }

            _messageText.text = message;

            // Only the TwoacePc build wraps the nickname in the localized ChattingViewNickName
            // format; other builds show it as given.
            if (NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                if (_nickNameText != null)
                {
                    _nickNameText.text = StringTableHelper.FromStringTable("ChattingViewNickName", nickName);
                }

            }
            else
            {
                if (_nickNameText != null)
                {
                    _nickNameText.text = nickName;
                }

            }

            if (AvatarImage != null)
            {
                // The default null avatar clears any sprite left over from a previous use.
                AvatarImage.sprite = avatarSprite;
            }
        }

        public void SetEmoticon(string nickName, Emoticon emoticon, Sprite avatarSprite = null)
        {
            // Emoticon mode hides the text message.
            if (_messageObject != null)
            {
                _messageObject.SetActive(false);
            }

            if (_emoticonObject != null)
            {
                _emoticonObject.SetActive(true);
            }

            _emoticonSpriteAni.Sprites = emoticon.Sprites;
            // Plays the emoticon frames for three seconds; clicking the emoticon replays them for
            // another three.
            _emoticonSpriteAni.Play(TimeSpan.FromSeconds(3));

            _emoticonButton.onClick.AsObservable().Subscribe(_ =>
            {
                _emoticonSpriteAni.Play(TimeSpan.FromSeconds(3));
            }).AddTo(gameObject);

            if (_nickNameText != null)
            {
                // Unlike SetMessage, the nickname is shown unformatted in every build.
                _nickNameText.text = nickName;
            }

            if (AvatarImage != null)
            {
                AvatarImage.sprite = avatarSprite;
            }
        }
        #endregion
    }
}
