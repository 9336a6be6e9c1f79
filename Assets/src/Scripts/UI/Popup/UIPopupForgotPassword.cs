/*
 * Popup that asks the platform API to send a password reset email. OK runs the view's validation,
 * then posts the email and login brand to the reset URL and disables OK until an error re-enables
 * it. Success shows a confirmation and closes the popup. An error response is parsed as an API
 * error and mapped to a message, with a generic message if that mapping fails.
 */
using Assets.Scripts.Platform;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Popup.PopupView;
using Assets.Scripts.Util;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using UniRx;

namespace Assets.Scripts.UI.Popup
{
	public class UIPopupForgotPassword : PopupSub
	{
		[SerializeField] private Transform _hideCheckTransform;

		private ForgotPasswordView _forgotPasswordView;

		public override void Initialize()
		{
			base.Initialize();
			SetHideCheckTransform(_hideCheckTransform);

			_forgotPasswordView = GetComponentInChildren<ForgotPasswordView>();

			_forgotPasswordView.CloseButton.OnClickAsObservable()
				.Subscribe(_ => Hide())
				.AddTo(gameObject);

			_forgotPasswordView.CancelButton.OnClickAsObservable()
				.Subscribe(_ =>
				{
					Hide();
				})
				.AddTo(gameObject);

			_forgotPasswordView.OkButton.OnClickAsObservable()
				.Subscribe(_ =>
				{
					ValidationCheck();
				})
				.AddTo(gameObject);
		}

		/// <summary>
		/// Invalid input leaves OK enabled and sends nothing.
		/// </summary>
		private void ValidationCheck()
		{
			if (_forgotPasswordView.ValidationCheck())
			{
				RequestPasswordReset();
				// Disabled once the request has started, so another tap cannot send a second
				// request while it is pending.
				_forgotPasswordView.OkButton.interactable = false;
			}
		}

		private void RequestPasswordReset()
		{
			// The request model is built from the email field and the current login brand, and
			// PasswordReset turns it into the URL; the body sent is a one-byte zero array.
			var model = new RequestResetPasswordSendMail(_forgotPasswordView.EmailField.text,
				NonMonoInstance<Common.ServiceProvider>.Instance.LoginBrandType);
			var url = PlatformApiDefine.PasswordReset(model);
			
			// The response text is logged, and OnCompleted then runs on success.
			ObservableWWW.Post(url, new byte[1], PlatformApiDefine.GetDefaultHeader()).Subscribe(
				Debug.Log,
				ex =>
				{
					_forgotPasswordView.OkButton.interactable = true;
					
					// The error is cast to WWWErrorException to read the server's JSON error body.
					var exception = (UniRx.WWWErrorException)ex;
					var apiException = ApiException.CreateFromJson(exception.WWW.text);
					
					try
					{
						SystemAlert.SetMessage(
							"AlertLabel",
							GetResultCodeFromString(apiException.ResultCode),
							ButtonType.Ok,
							(buttonType, isTimeOut) =>
							{
								Debug.Log(apiException);
							}).SetDialog(DialogType.Modal);

					}
					catch (System.Exception )
					{
						// If building the mapped message throws, a generic error alert is shown
						// instead.
						SystemAlert.SetMessage(
							"AlertLabel",
							"ERROR_MESSAGE",
							ButtonType.Ok).SetDialog(DialogType.Modal);
					}
				}, OnCompleted)
				.AddTo(gameObject);
		}

		private void OnCompleted()
		{
			SystemAlert.SetMessage(
					"AlertLabel",
					"ForgotPasswordSendEmailComplete",
					ButtonType.Ok).SetDialog(DialogType.Modal);
			Hide();
		}

		/// <summary>
		/// Only ACCOUNT_NOT_FOUND has localized text; any other code is shown by its enum name.
		/// </summary>
		private string GetResultCodeFromString(PlatformResultCode resultCode)
		{
			switch (resultCode)
			{
				case PlatformResultCode.ACCOUNT_NOT_FOUND:
					return StringTableHelper.FromStringTable("ForgotPasswordErrorEmail");
			}
			return resultCode.ToString();
		}
		
		public override void Show(params object[] data)
		{
			base.Show(data);
			// Each Show clears the fields and re-enables OK, which may still be disabled from an
			// earlier request.
			_forgotPasswordView.ClearFields();
			_forgotPasswordView.OkButton.interactable = true;
        }

		public override void Hide()
		{
			base.Hide();
		}
	}
}
