using System;
using Assets.Scripts.Common;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Popup.Login;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// Sign-in with a Holdem Club (hc brand) account. Show takes the login scene's
    /// TryLogin(brand, id, password, platform), which this popup calls with the typed account.
    /// </summary>
    public class UIPopupLoginHc : PopupSub
    {
        [SerializeField] private Transform _hideCheckTransform;
        [SerializeField] private LoginView _loginView;

        private Action<LoginBrandType, string, string, LoginPlatform> _tryLogin;

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);

            _loginView.CloseButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(gameObject);
            _loginView.LoginButton.OnClickAsObservable().Subscribe(_ => TryLogin()).AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            _tryLogin = data.Length > 0 ? data[0] as Action<LoginBrandType, string, string, LoginPlatform> : null;
            _loginView.InputFieldId.text = string.Empty;
            _loginView.InputFieldPassword.text = string.Empty;
        }

        private void TryLogin()
        {
            // An empty field takes the focus instead of logging in.
            if (string.IsNullOrEmpty(_loginView.InputFieldId.text))
            {
                _loginView.InputFieldId.Select();
                return;
            }

            if (string.IsNullOrEmpty(_loginView.InputFieldPassword.text))
            {
                _loginView.InputFieldPassword.Select();
                return;
            }

            if (_tryLogin != null)
            {
                _tryLogin(LoginBrandType.hc, _loginView.InputFieldId.text, _loginView.InputFieldPassword.text, LoginPlatform.Normal);
            }

            Hide();
        }
    }
}
