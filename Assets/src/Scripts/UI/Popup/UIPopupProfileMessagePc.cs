/*
 * Lets the player edit their self-introduction in a lobby sub-popup. Initialize finds the view and
 * wires its buttons, and Show fills the text field from the current account, so Initialize must
 * run before Show. Apply first runs the view's own validation and then the bad-word check. Only
 * when both pass does it send the text, together with the current avatar id, to the server and
 * close the popup.
 */
using Assets.Scripts.Common;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Popup.PopupView;
using Assets.Scripts.Util;
using ICSharpCode.SharpZipLib.Zip;
using Norsatix.Services.Protocol;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupProfileMessagePc : LobbySub
    {
        /// <summary>
        /// Found among the child objects in Initialize and null until then, so every other member
        /// depends on Initialize having run.
        /// </summary>
        private ProfileMessageView _profileMessageView;

        [SerializeField]
        private Image _hideCheckBackground;


        public UIPopupProfileMessagePc()
            : base()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckBackground.transform);
            _profileMessageView = GetComponentInChildren<ProfileMessageView>();

            // AddTo(gameObject) ends these button subscriptions when this object is destroyed.
            _profileMessageView.CloseButton.onClick.AsObservable().Subscribe(_ =>
            {
                Hide();
            }).AddTo(gameObject);

            _profileMessageView.ApplyButton.onClick.AsObservable().Subscribe(_ =>
            {
                ValidationCheckAndSend();
            }).AddTo(gameObject);
        }

        void ValidationCheckAndSend()
        {
            if (_profileMessageView.ValidationCheck())
            {
                if (!BadWordTableHelper.CheckBadWord(_profileMessageView.SelfIntroductionField.text))
                {
                    // The current avatar id is sent back unchanged, so this request replaces only
                    // the self-introduction text.
                    Services.SocketClientProtocolSender.Instance.UpdatePlayerImage(ManageObjectFacade.HeroModel.AccountViewModel.Value.AvatarId, _profileMessageView.SelfIntroductionField.text);
                    Hide();
                }
                else
                {
                    // On a bad word the popup stays open behind the modal alert, so the text can
                    // still be corrected.
                    SystemAlert.SetMessage("AlertLabel", "BadWordNickName", ButtonType.Ok)
                        .SetDialog(DialogType.Modal);
                }
            }
        }

        public override void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// Calls the base Hide directly, so no override of Hide below this class is run.
        /// </summary>
        public void ForceHide()
        {
            base.Hide();
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            // A null self-introduction shows as an empty field.
            _profileMessageView.SelfIntroductionField.text = ManageObjectFacade.HeroModel.AccountViewModel.Value.SelfIntroduction ?? string.Empty;
        }
    }
}
