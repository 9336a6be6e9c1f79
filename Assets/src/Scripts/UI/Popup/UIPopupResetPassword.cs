/*
 * Show takes a ResetPasswordModel as its first argument, shows the account's name and creation
 * date and clears the fields; OK sends a reset only with a model present and the view's validation
 * passed. The new password is posted to the platform API: length or pattern failures appear on the
 * password field, other result codes in an alert, and completion shows a success alert and closes
 * the popup.
 */
using Assets.Scripts.Platform;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Popup.SignUp;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup
{
	/// <summary>
	/// Sets a new password for the account found by the identity check (find account). The check
	/// gives the account's Di, name and creation date; the new password goes to password/reset.
	/// </summary>
	public class UIPopupResetPassword : PopupSub
	{
		/// <summary>
		/// Passed as the first argument of Show; without it the popup shows no account and OK sends
		/// nothing.
		/// </summary>
		public class ResetPasswordModel
		{
			public string Di;
			public string NickName;
			public string CreateAt;
		}

		[SerializeField] private Transform _hideCheckTransform;
		[SerializeField] private ResetPasswordView _resetPasswordView;

		private ResetPasswordModel _model;

		public override void Initialize()
		{
			base.Initialize();
			SetHideCheckTransform(_hideCheckTransform);

			_resetPasswordView.CloseButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(gameObject);
			_resetPasswordView.CancelButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(gameObject);
			// The filter keeps OK from sending without an account or with input the view rejects.
			_resetPasswordView.OkButton.OnClickAsObservable()
				.Where(_ => _model != null && _resetPasswordView.ValidationCheck())
				.Subscribe(_ => RequestResetPassword())
				.AddTo(gameObject);
		}

		public override void Show(params object[] data)
		{
			base.Show(data);
			// A missing argument, or one of another type, leaves _model null and the account text
			// empty.
			_model = data.Length > 0 ? data[0] as ResetPasswordModel : null;
			_resetPasswordView.AccountText.text = _model == null ? string.Empty : string.Format("{0} ({1})", _model.NickName, _model.CreateAt);
			_resetPasswordView.ClearFields();
		}

		private void RequestResetPassword()
		{
			// The model's NickName is sent as the account name, together with its Di.
			var request = new RequestResetPassword(_model.NickName, _resetPasswordView.NewPasswordField.text, _model.Di);
			// OK stays disabled while the request runs; an error enables it again.
			_resetPasswordView.OkButton.interactable = false;

			// A success value is only logged; the completion handler closes the popup, and the
			// subscription ends with CancelerObject.
			ObservableWWW.Post(PlatformApiDefine.PasswordReset(request), request.GetBytes(), PlatformApiDefine.GetDefaultHeader()).Subscribe(
				UnityEngine.Debug.Log,
				ex =>
				{
					_resetPasswordView.OkButton.interactable = true;
					// The error's response body is parsed as JSON to get the platform result code.
					var apiException = ApiException.CreateFromJson(((WWWErrorException)ex).WWW.text);
					switch (apiException.ResultCode)
					{
						// Password rule failures show their code name beside the new password
						// field and keep the popup open for another try.
						case PlatformResultCode.PASSWORD_LENGTH_NOT_SATISFIABLE:
						case PlatformResultCode.PASSWORD_PATTERN_NOT_SATISFIABLE:
							_resetPasswordView.SetErrorText(_resetPasswordView.NewPasswordField, apiException.ResultCode.ToString());
							break;
						default:
							SystemAlert.SetMessage("AlertLabel", apiException.ResultCode.ToString(), ButtonType.Ok).SetDialog(DialogType.Modal);
							break;
					}
				},
				() =>
				{
					// The success alert is raised before the popup hides.
					SystemAlert.SetMessage("AlertLabel", "ResetPasswordComplete", ButtonType.Ok).SetDialog(DialogType.Modal);
					Hide();
				}).AddTo(CancelerObject);
		}
	}
}
