/*
 * Validates a forgot-password form as the user types and enables OkButton only when every field
 * passes. Awake collects all InputFieldEx children and wires each: selecting hides its error,
 * throttled value and end-edit changes recheck that field, and OnDone rechecks all. Each field
 * needs children named ValidationToggle and Error, the latter holding a Text for messages.
 */
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Triggers;
using UnityEngine.EventSystems;
using UniRx;

namespace Assets.Scripts.UI.Popup.PopupView
{
	public class ForgotPasswordView : MonoBehaviour
	{
		public InputFieldEx[] InputFields { get; set; }

		public InputFieldEx EmailField;

		public Button CloseButton;
		public Button OkButton;
		public Button CancelButton;

		private void Awake()
		{
			InputFields = GetComponentsInChildren<InputFieldEx>();

			foreach (var input in InputFields)
			{
				// Per-iteration copy so each closure keeps its own field.
				var inputField = input;
				input.OnSelectAsObservable().Subscribe(_ =>
				{
					GetErrorGameObject(inputField).SetActive(false);
				}).AddTo(gameObject);

				input.onValueChanged.AsObservable().ThrottleFrame(30).Subscribe(_ =>
				{
					ValidationCheck(inputField);

					// Outside iOS and Android every edit also rechecks the whole form and
					// OkButton; on those two it waits for OnDone.
					if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
					{
						ValidationCheck();
					}
				}).AddTo(gameObject);

				input.onEndEdit.AsObservable().ThrottleFrame(10).Subscribe(str =>
				{
					ValidationCheck(inputField);
				}).AddTo(gameObject);

				input.OnDone.AsObservable().Subscribe(_ =>
				{
					ValidationCheck();
				}).AddTo(gameObject);
			}
		}

		private Toggle GetValidationToggle(Component inputField)
		{
			return inputField.transform.FindChild("ValidationToggle").GetComponent<Toggle>();
		}

		private GameObject GetErrorGameObject(Component inputField)
		{
			return (inputField.transform.FindChild("Error")).gameObject;
		}

		private Text GetErrorText(GameObject inputField)
		{
			return (inputField.GetComponentInChildren<Text>(true));
		}

		public void SetErrorText(InputFieldEx inputField, string errorMsg)
		{
			var errorObject = GetErrorGameObject(inputField);
			var errorText = GetErrorText(errorObject);
			var validationToggle = GetValidationToggle(inputField);

			validationToggle.isOn = false;
			errorObject.SetActive(true);
			errorText.text = StringTableHelper.FromStringTable(errorMsg);
		}

		/// <summary>
		/// Checks every field without stopping at the first failure so each one's toggle and error
		/// update.
		/// </summary>
		public bool ValidationCheck()
		{
			bool isValid = true;
			foreach (var inputField in InputFields)
			{
				if (!ValidationCheck(inputField))
				{
					isValid = false;
				}
			}
			OkButton.interactable = isValid;
			return isValid;
		}

		/// <summary>
		/// Empty and unfocused fails as IsNullOrEmpty, while empty and focused stays Unknown and
		/// passes. Non-empty fields other than EmailField also stay Unknown and pass; only
		/// EmailField gets a pattern check, showing ErrorEmailInvalid on mismatch.
		/// </summary>
		private bool ValidationCheck(InputFieldEx inputField)
		{
			var check = inputField.text;

			ValidationCheckType result = ValidationCheckType.Unknown;

			if (string.IsNullOrEmpty(check))
			{
				if (!inputField.isFocused)
				{
					result = ValidationCheckType.IsNullOrEmpty;
				}

				GetValidationToggle(inputField).isOn = false;
			}
			else
			{
				if (inputField == EmailField)
				{
					result = ValidationChecker.EmailCheck(check);
					if (result == ValidationCheckType.PatternNotSatisfiable)
					{
						SetErrorText(inputField, "ErrorEmailInvalid");
					}
				}
			}

			if (result == ValidationCheckType.Success)
			{
				GetValidationToggle(inputField).isOn = true;
			}

			// Failures return before the error object is touched, so a shown error stays; passes
			// hide it.
			if (result != ValidationCheckType.Success && result != ValidationCheckType.Unknown)
			{
				return false;
			}

			GetErrorGameObject(inputField).SetActive(false);

			return true;
		}

		/// <summary>
		/// Revalidates after clearing, so unfocused empty fields fail and OkButton is disabled.
		/// </summary>
		public void ClearFields()
		{
			foreach (var inputField in InputFields)
			{
				inputField.text = string.Empty;
			}

			ValidationCheck();
		}
	}
}
