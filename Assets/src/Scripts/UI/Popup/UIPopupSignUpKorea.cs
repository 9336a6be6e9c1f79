/*
 * Korean sign-up popup: Show takes a SignUpData holding Di, Name, birth date and a completion
 * callback, and OK runs the view's validation plus a bad-word check on the nickname before
 * posting. The request joins the form's id, password, nickname, email, mobile number and two
 * agreement toggles with the SignUpData fields and a locale from the saved country code. Success
 * opens the sign-up complete popup with the nickname, hands the id to the callback and hides;
 * failure shows an alert and then marks the field concerned.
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
    public class UIPopupSignUpKorea : PopupSub
    {
        /// <summary>
        /// Payload Show expects as data[0]; Di, Name and BirthDate go into the request unchanged,
        /// so they have to be filled in before the popup is shown.
        /// </summary>
        public struct SignUpData
        {
            public string Di { get; set; }
            public string Name { get; set; }
            public DateTime BirthDate { get; set; }

            /// <summary>
            /// Write-only setter that parses an eight-digit string as four-digit year, two-digit
            /// month, two-digit day; a shorter string makes Substring throw, non-digits make
            /// Convert.ToInt32 throw, and an out-of-range month or day makes the DateTime
            /// constructor throw.
            /// </summary>
            public string BirthDay
            {
                set { this.BirthDate = new DateTime(Convert.ToInt32(value.Substring(0, 4)), Convert.ToInt32(value.Substring(4, 2)), Convert.ToInt32(value.Substring(6, 2))); }
            }
            
            public Action<string> CompleteAction { get; set; }
        }

        SignUpView _signUpView;

        SignUpData _signUpData;

        #region Initialize
        
        public override void Initialize()
        {
            base.Initialize();

            _signUpView = GetComponentInChildren<SignUpView>();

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
        }

        void ValidationCheck()
        {
            if (_signUpView.ValidationCheck())
            {
                // CheckBadWord returns true for a rejected nickname, so the request goes out only
                // on false; otherwise a modal alert is shown and nothing is posted.
                if (!BadWordTableHelper.CheckBadWord(_signUpView.NickNameField.text))
                {
                    RequestSignUp();
                }
                else
                {
                    Assets.Scripts.PrefabsSource.SystemAlert.SetMessage("AlertLabel", "BadWordNickName", ButtonType.Ok).SetDialog(DialogType.Modal);
                }
            }
        }

        void RequestSignUp()
        {
            var request = new RequestSignUp(_signUpView.IdField.text,
                _signUpView.PasswordField.text,
                _signUpView.NickNameField.text,
                _signUpData.Di,
                _signUpData.Name,
                _signUpData.BirthDate,
                _signUpView.EmailField.text,
                _signUpView.MobileField.text,
                _signUpView.EmailAgreement.isOn,
                _signUpView.SmsAgreement.isOn,
                LocaleInfo.LocaleCodeByCountryCode(ManageObjectFacade.LastSettingInfoModel.GameOption.CountryCode));

            var signUpApiUrl = PlatformApiDefine.AccountApi(AccountApiMethod.signup, ServiceProvider.Instance.LoginBrandType);

            // onNext only logs; success is handled by OnCompleted and failure by the error
            // handler.
            ObservableWWW.Post(signUpApiUrl, request.GetBytes(), PlatformApiDefine.GetDefaultHeader())
                .Subscribe(
                res =>
                {
                    Assets.Scripts.Util.Debug.Log(res);
                },
                ex =>
                {
                    // The response body of the WWW error is parsed as JSON into an ApiException;
                    // its result code picks the alert text, and EntryErrors runs from the alert's
                    // callback.
                    var wwwEx = (UniRx.WWWErrorException)ex;
                    var apiException = ApiException.CreateFromJson(wwwEx.WWW.text);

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
        /// Two codes get fixed message keys; every other code falls back to its enum name.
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
        /// Runs only when the post completes without error; the complete popup gets the nickname
        /// while the callback gets the id field, whereas the global popup passes the email to both.
        /// </summary>
        private void OnCompleted()
        {
            ManageObject.ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.SignupComplete, _signUpView.NickNameField.text);
            _signUpData.CompleteAction(_signUpView.IdField.text);
            Hide();
        }

        /// <summary>
        /// Groups result codes by the field they concern (id, password, password confirmation,
        /// nickname), writes the code name or a fixed key as that field's error text and focuses
        /// it; unlisted codes get only the alert.
        /// </summary>
        void EntryErrors(ApiException apiException)
        {
            switch (apiException.ResultCode)
            {
                case PlatformResultCode.USERID_LENGTH_NOT_SATISFIABLE:
                case PlatformResultCode.USERID_PATTERN_NOT_SATISFIABLE:
                case PlatformResultCode.ACCOUNT_ALREADY_EXIST:
                    _signUpView.SetErrorText(_signUpView.IdField, apiException.ResultCode.ToString());
                    _signUpView.IdField.Select();
                    break;

                case PlatformResultCode.PASSWORD_LENGTH_NOT_SATISFIABLE:
                case PlatformResultCode.PASSWORD_PATTERN_NOT_SATISFIABLE:
                    _signUpView.SetErrorText(_signUpView.PasswordField, apiException.ResultCode.ToString());
                    _signUpView.PasswordField.Select();
                    break;

                case PlatformResultCode.ANOTHER_PASSWORD:
                    _signUpView.SetErrorText(_signUpView.ConfirmPasswordField, "PasswordChangeNewPasswordConfirmError");
                    _signUpView.ConfirmPasswordField.Select();
                    break;

                case PlatformResultCode.NICKNAME_LENGTH_NOT_SATISFIABLE:
                case PlatformResultCode.NICKNAME_PATTERN_NOT_SATISFIABLE:
                case PlatformResultCode.SCREENNAME_ALREADY_EXIST:
                    _signUpView.SetErrorText(_signUpView.NickNameField, apiException.ResultCode.ToString());
                    _signUpView.NickNameField.Select();
                    break;
            }
        }
        
        #endregion

        public override void Show(params object[] data)
        {
            base.Show(data);

            // RequestSignUp and OnCompleted depend on the SignUpData set here, so missing data
            // closes the popup instead.
            if (data == null || data.Length < 1)
            {
                Hide();
                return;
            }

            _signUpData = (SignUpData)data[0];

            _signUpView.ClearFields();

        }
    }
}
