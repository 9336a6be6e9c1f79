/*
 * Popup for changing the account password through a child ChangePasswordView. Initialize wires the
 * view's close and cancel buttons to Hide and its OK button to ValidationCheck, which sends
 * ChangePassword over SocketClientProtocolSender only when the view's own validation passes. Each
 * Show clears the fields, fills in the account text, resets the error texts and subscribes
 * ChangePasswordResponse to the MessageBroker. That subscription is disposed on Hide and before
 * every resubscribe, so at most one is live.
 */
using System;
using Assets.Scripts.Platform;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.SignUp;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.GameTable;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup 
{
    public partial class UIPopupChangePassword : PopupSub
    {
        /// <summary>
        /// Handed to SetHideCheckTransform during Initialize.
        /// </summary>
        [SerializeField] private Transform _hideCheckTransform;
        private ChangePasswordView _changePasswordView;

        /// <summary>
        /// Live ChangePasswordResponse subscription, or null when the popup is not listening.
        /// </summary>
        private IDisposable _disposable;

        #region IUIPopup implements

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);

            _changePasswordView = GetComponentInChildren<ChangePasswordView>();

            _changePasswordView.CloseButton.onClick.AsObservable().Subscribe(
                _ =>
                {
                    Hide();
                }).AddTo(gameObject);

            _changePasswordView.CancelButton.onClick.AsObservable().Subscribe(
                _ =>
                {
                    Hide();
                }).AddTo(gameObject);

            _changePasswordView.OkButton.onClick.AsObservable().Subscribe(
                _ =>
                {
                    ValidationCheck();
                }).AddTo(gameObject);
        }

        #endregion

        private void ValidationCheck()
        {
            if (!_changePasswordView.ValidationCheck())
            {
                return;
            }

            // On Success
            SocketClientProtocolSender.Instance.ChangePassword(_changePasswordView.CurrentPasswordField.text, _changePasswordView.NewPasswordField.text);
        }

        /// <summary>
        /// ANOTHER_PASSWORD maps to a string table key; every other code falls back to its enum
        /// name.
        /// </summary>
        private string GetResultCodeFromString(PlatformResultCode resultCode)
        {
            switch (resultCode)
            {
                case PlatformResultCode.ANOTHER_PASSWORD:
                    return "PasswordChangeNewPasswordConfirmError";
                default:
                    return resultCode.ToString();
            }
        }

        /// <summary>
        /// Length and pattern failures put the enum name as the error key on the new-password field
        /// and focus it. ANOTHER_PASSWORD flags the confirm field instead, and other codes change
        /// nothing.
        /// </summary>
        private void EntryErrors(ApiException apiException)
        {
            switch (apiException.ResultCode)
            {
                case PlatformResultCode.PASSWORD_LENGTH_NOT_SATISFIABLE:
                case PlatformResultCode.PASSWORD_PATTERN_NOT_SATISFIABLE:
                    {
                        _changePasswordView.SetErrorText(_changePasswordView.NewPasswordField, apiException.ResultCode.ToString());
                        _changePasswordView.NewPasswordField.Select();
                        break;
                    }
                case PlatformResultCode.ANOTHER_PASSWORD:
                    {
                        _changePasswordView.SetErrorText(_changePasswordView.ConfirmPasswordField, "PasswordChangeNewPasswordConfirmError");
                        _changePasswordView.ConfirmPasswordField.Select();
                        break;
                    }
                default:
                    break;
            }
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            _changePasswordView.ClearFields();

            // The account line is filled with the user id from the login scene manager.
            _changePasswordView.AccountText.text = StringTableHelper.FromStringTable("AccountInfomationPc", Scripts.Login.LoginSceneManager.Instance.UserId);

            // Dropping the old subscription first keeps repeated Show calls from handling one
            // response twice.
            Dispose();
            _disposable = MessageBroker.Default.Receive<ChangePasswordResponse>().Subscribe(ChangePasswordResponse).AddTo(gameObject);

            // All three fields start from the same error key.
            _changePasswordView.SetErrorText(_changePasswordView.CurrentPasswordField, "UIPopupChangePasswordErrorText");
            _changePasswordView.SetErrorText(_changePasswordView.NewPasswordField, "UIPopupChangePasswordErrorText");
            _changePasswordView.SetErrorText(_changePasswordView.ConfirmPasswordField, "UIPopupChangePasswordErrorText");
        }

        private void Dispose()
        {
            if (_disposable == null)
            {
                return;
            }

            _disposable.Dispose();
            _disposable = null;
        }

        public override void Hide()
        {
            Dispose();
            base.Hide();
        }
    }
}
