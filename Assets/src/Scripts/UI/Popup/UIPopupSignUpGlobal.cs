/*
 * Global sign-up popup: Show takes a SignUpData carrying a completion callback, OK runs the view's
 * validation and then posts email, password, locale and affiliate code to the platform sign-up
 * endpoint. On success the flow manager opens the sign-up complete popup with the email, the
 * callback receives the email, and this popup hides. On failure the server's error body becomes an
 * ApiException whose result code picks the alert text, and once the alert's callback fires the
 * matching field is marked and focused.
 */
using Assets.Scripts.Common;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Platform;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Popup.SignUp;
using Assets.Scripts.Util;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupSignUpGlobal : PopupSub
    {
        /// <summary>
        /// Payload Show expects as data[0]; CompleteAction is called with the entered email after a
        /// successful sign-up.
        /// </summary>
        public struct SignUpData
        {
            public Action<string> CompleteAction { get; set; }
        }

        SignUpViewGlobal _signUpView;

        SignUpData _signUpData;

#region Initialize
		
        public override void Initialize()
        {
            base.Initialize();

            // The view is looked up once among the children and every later handler and Show read
            // its fields, so Initialize has to run before Show.
            _signUpView = GetComponentInChildren<SignUpViewGlobal>();

            _signUpView.CloseButton.OnClickAsObservable()
                .Subscribe(_ => 
                {
                    Hide();
                })
                .AddTo(this.gameObject);

            _signUpView.CancelButton.OnClickAsObservable()
                .Subscribe(_ => 
                {
                    Hide();
                })
                .AddTo(this.gameObject);

            _signUpView.OkButton.OnClickAsObservable()
                .Subscribe(_ => 
                {
                    ValidationCheck();
                })
                .AddTo(this.gameObject);

            _signUpView.AffiliateCode.onValueChanged.AsObservable()
                .Subscribe(code => 
                {
                    code = code.Trim();

                    if (code.Equals(string.Empty))
                    {
                        code = ManageObjectFacade.ClientConfigModel.DefaultAffiliateCode;
                    }
                })
                .AddTo(this.gameObject);
        }

        void ValidationCheck()
        {
            if(_signUpView.ValidationCheck())
            {
                RequestSignUp();
            }
        }

        /// <summary>
        /// Builds the request and posts it; onNext only logs the response, and the real work is
        /// split between the error handler and OnCompleted.
        /// </summary>
        void RequestSignUp()
        {
            // The argument order must match the RequestSignUp overload: email, password, the
            // locale derived from the saved country code, then the trimmed affiliate code field
            // text, or the default affiliate code when the field is empty.
            var request = new RequestSignUp(
                _signUpView.EmailField.text,
                _signUpView.PasswordField.text,
                LocaleInfo.LocaleCodeByCountryCode(ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode),
                string.IsNullOrEmpty(_signUpView.AffiliateCode.text.Trim())
                    ? ManageObjectFacade.ClientConfigModel.DefaultAffiliateCode
                    : _signUpView.AffiliateCode.text.Trim());

            var signUpApiUrl = PlatformApiDefine.AccountApi(AccountApiMethod.signup, ServiceProvider.Instance.LoginBrandType);

            ObservableWWW.Post(signUpApiUrl, request.GetBytes(), PlatformApiDefine.GetDefaultHeader())
                .Subscribe(
                res =>
                {
                    Assets.Scripts.Util.Debug.Log(res);
                },
                ex =>
                {
                    // The error is cast to WWWErrorException to reach the server's response body,
                    // which is parsed as JSON into an ApiException.
                    var wwwEx = (UniRx.WWWErrorException)ex;
                    var apiException = ApiException.CreateFromJson(wwwEx.WWW.text);

                    // EntryErrors runs from the alert's callback, so the field highlight appears
                    // only after the alert is answered.
                    Assets.Scripts.PrefabsSource.SystemAlert.SetMessage(
                        "AlertLabel",
                        GetResultCodeFromString(apiException.ResultCode),
                        ButtonType.Ok,
                        (buttonType, isTimeOut) =>
                        {
                            EntryErrors(apiException);
                        }).SetDialog(DialogType.Modal, true);
                },
                OnCompleted).AddTo(this.gameObject);
        }

        /// <summary>
        /// Maps a result code to the alert text: two codes get fixed keys, any other falls back to
        /// its enum name, e.g. PASSWORD_LENGTH_NOT_SATISFIABLE becomes
        /// "PASSWORD_LENGTH_NOT_SATISFIABLE".
        /// </summary>
        private string GetResultCodeFromString(PlatformResultCode resultCode)
        {
            switch (resultCode)
            {
                case PlatformResultCode.USER_ALREADY_REGISTED:
                    return "AccounAlreadyExist";
                
                case PlatformResultCode.ANOTHER_PASSWORD:
                    return "PasswordChangeNewPasswordConfirmError";

                default:
                    return resultCode.ToString();
            }
        }

        /// <summary>
        /// In Rx, onCompleted follows only a stream that ends without error, so this runs only
        /// after a successful post; the email is read from the field as it stands at that moment.
        /// </summary>
        private void OnCompleted()
        {
            ManageObject.ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.SignupComplete, _signUpView.EmailField.text);
            _signUpData.CompleteAction(_signUpView.EmailField.text);
            Hide();
        }

        /// <summary>
        /// Marks the field a server error belongs to and focuses it; result codes not listed here
        /// leave the form untouched, so only the alert reports them.
        /// </summary>
        void EntryErrors(ApiException apiException)
        {
            switch (apiException.ResultCode)
            {
                case PlatformResultCode.PASSWORD_LENGTH_NOT_SATISFIABLE:
                case PlatformResultCode.PASSWORD_PATTERN_NOT_SATISFIABLE:
                    _signUpView.SetErrorText(_signUpView.PasswordField, apiException.ResultCode.ToString());
                    _signUpView.PasswordField.Select();
                    break;

                case PlatformResultCode.ANOTHER_PASSWORD:
                    _signUpView.SetErrorText(_signUpView.ConfirmPasswordField, "PasswordChangeNewPasswordConfirmError");
                    _signUpView.ConfirmPasswordField.Select();
                    break;

                case PlatformResultCode.BRAND_AFFILIATE_NOT_FOUND:
                    {
                        _signUpView.SetErrorText(_signUpView.AffiliateCode, PlatformResultCode.BRAND_AFFILIATE_NOT_FOUND.ToString());
                        _signUpView.AffiliateCode.Select();

                        break;
                    }
                case PlatformResultCode.BRAND_AFFILIATE_SUSPENDED:
                    {
                        _signUpView.SetErrorText(_signUpView.AffiliateCode, PlatformResultCode.BRAND_AFFILIATE_SUSPENDED.ToString());
                        _signUpView.AffiliateCode.Select();
                                                  
                        break;
                    }
            }
        }
		
#endregion

        public override void Show(params object[] data)
        {
            base.Show(data);

            // OnCompleted needs the SignUpData set below, so without data the popup closes at
            // once.
            if (data == null || data.Length < 1)
            {
                Hide();
                return;
            }

            // Unboxing cast: data[0] must be this nested SignUpData struct, not the Korea popup's
            // type of the same name.
            _signUpData = (SignUpData)data[0];

            _signUpView.ClearFields();
            _signUpView.EmailField.Select();

            // The affiliate field is shown only when the client config enables it; RequestSignUp
            // reads it either way and sends DefaultAffiliateCode when it is empty.
            _signUpView.AffiliateCode.gameObject.SetActive(ManageObjectFacade.ClientConfigModel.EnableAffiliateCode);
        }
    }
}
