/*
 * Validates a two-field new-password form while the user types and sets OkButton.interactable from
 * the result. Awake gathers the active child InputFieldEx components and wires their select,
 * value-changed, end-edit and done events to the per-field check, the whole-form check, or both.
 * The per-field check applies password rules to the new field and requires the confirm field to
 * match it. Each outcome is shown through the field's child "Error" object and "ValidationToggle".
 */
namespace Assets.Scripts.UI.Popup.SignUp
{
    using System.Linq;
    using Assets.Scripts.Util;
    using Assets.Scripts.Util.Display;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;
    using UnityEngine.UI;
    using ValidationCheckType = Assets.Scripts.Util.ValidationCheckType;
    using ValidationChecker = Assets.Scripts.Util.ValidationChecker;

    public class ResetPasswordView : MonoBehaviour
    {
        public Button CloseButton;

        public Button CancelButton;

        public Button OkButton;

        public Text AccountText;

        public InputFieldEx NewPasswordField;

        public InputFieldEx ConfirmPasswordField;

        public InputFieldEx[] InputFields
        {
            get;
            private set;
        }

        private void Awake()
        {
            // Filled once here and never refreshed. Inactive fields are left out, as
            // GetComponentsInChildren skips them by default.
            this.InputFields = this.GetComponentsInChildren<InputFieldEx>();

            foreach (InputFieldEx field in this.InputFields)
            {
                // A per-iteration copy, so each subscription below acts on its own field rather
                // than on a shared loop variable.
                var tempField = field;

                field.OnSelectAsObservable().Subscribe
                (
                    _ =>
                    {
                        // Selecting a field clears its visible error before the user edits it
                        // again.
                        this.GetErrorGameObject(tempField).SetActive(false);
                    }
                ).AddTo(gameObject);

                // Waits for 30 frames without a change before checking, so the check runs once per
                // pause in typing.
                field.onValueChanged.AsObservable().ThrottleFrame(30).Subscribe
                (
                    _ =>
                    {
                        this.ValidationCheck(tempField);

                        // The whole form and OkButton are refreshed while typing only off the
                        // Windows and macOS players, and the editor counts as off. Those two
                        // players update OkButton only on done or ClearFields.
                        if (Application.platform != RuntimePlatform.OSXPlayer &&
                            Application.platform != RuntimePlatform.WindowsPlayer)
                        {
                            this.ValidationCheck();
                        }
                    }
                ).AddTo(gameObject);

                // Rechecks only this field once editing ends, after 10 quiet frames.
                field.onEndEdit.AsObservable().ThrottleFrame(10).Subscribe
                (
                    str =>
                    {
                        this.ValidationCheck(tempField);
                    }
                ).AddTo(gameObject);

                field.OnDone.AsObservable().Subscribe
                (
                    _ =>
                    {
                        this.ValidationCheck();
                    }
                ).AddTo(gameObject);
            }
        }

        /// <summary>
        /// Blanks both fields and revalidates. Blank unfocused fields pass, so OkButton may become
        /// interactable here.
        /// </summary>
        public void ClearFields()
        {
            foreach (InputFieldEx field in this.InputFields)
            {
                field.text = string.Empty;
            }

            this.ValidationCheck();
        }

        /// <summary>
        /// Each field needs a child named "ValidationToggle" with a Toggle that shows whether the
        /// field passes.
        /// </summary>
        private Toggle GetValidationToggle(Component inputField)
        {
            return inputField.transform.FindChild("ValidationToggle").GetComponent<Toggle>();
        }

        /// <summary>
        /// Each field also needs a child named "Error" that holds the message object.
        /// </summary>
        private GameObject GetErrorGameObject(Component inputField)
        {
            return inputField.transform.FindChild("Error").gameObject;
        }

        /// <summary>
        /// Includes inactive objects because the error object is still hidden when SetErrorText
        /// reads its text.
        /// </summary>
        private Text GetErrorText(GameObject inputField)
        {
            return inputField.GetComponentInChildren<Text>(true);
        }

        /// <summary>
        /// Turns the field's toggle off, shows its error object, and sets the localized message for
        /// the given string-table key.
        /// </summary>
        public void SetErrorText(InputFieldEx inputField, string errorMsg)
        {
            var error = this.GetErrorGameObject(inputField);
            var text = this.GetErrorText(error);

            var toggle = this.GetValidationToggle(inputField);

            toggle.isOn = false;

            error.SetActive(true);
            text.text = StringTableHelper.FromStringTable(errorMsg);
        }

        /// <summary>
        /// Every field is checked, even after one fails, so each field's visuals stay current.
        /// OkButton is interactable only when none failed.
        /// </summary>
        public bool ValidationCheck()
        {
            bool result = true;
            foreach (var field in this.InputFields)
            {
                if (this.ValidationCheck(field) == false)
                {
                    result = false;
                }
            }

            this.OkButton.interactable = result;
            return result;
        }

        /// <summary>
        /// Passes only on Success or IsNullOrEmpty. IsNullOrEmpty needs empty text in an unfocused
        /// field. Empty text while focused leaves Unknown and fails without a message.
        /// </summary>
        private bool ValidationCheck(InputFieldEx inputField)
        {
            var str = inputField.text;

            ValidationCheckType check = ValidationCheckType.Unknown;
            if (string.IsNullOrEmpty(str))
            {
                if (inputField.isFocused == false)
                {
                    check = ValidationCheckType.IsNullOrEmpty;
                }

                this.GetValidationToggle(inputField).isOn = false;
            }
            else if (inputField == this.NewPasswordField)
            {
                // Length and pattern failures show a message; any other non-Success result fails
                // silently.
                check = ValidationChecker.PasswordCheck(str);

                switch (check)
                {
                    case ValidationCheckType.LengthNotSatisfiable:
                        this.SetErrorText(inputField, "PASSWORD_LENGTH_NOT_SATISFIABLE");
                        break;
                    case ValidationCheckType.PatternNotSatisfiable:
                        this.SetErrorText(inputField, "PASSWORD_PATTERN_NOT_SATISFIABLE");
                        break;
                }
            }
            else if (inputField == this.ConfirmPasswordField)
            {
                // Fails unless NewPasswordField passes its own rules and both texts are equal.
                // Overwriting the result with PatternNotSatisfiable turns any such case into a
                // failure.
                check = ValidationChecker.PasswordCheck(this.NewPasswordField.text);

                if (check != ValidationCheckType.Success || this.NewPasswordField.text.Equals(str) == false)
                {
                    this.SetErrorText(inputField, "PasswordChangeNewPasswordConfirmError");
                    check = ValidationCheckType.PatternNotSatisfiable;
                }
            }

            if (check == ValidationCheckType.Success)
            {
                this.GetValidationToggle(inputField).isOn = true;
            }

            var passCheck = new[] { ValidationCheckType.Success, ValidationCheckType.IsNullOrEmpty };
            
            if (passCheck.Contains(check) == false)
            {
                return false;
            }

            // Both passing outcomes hide the error object, including the blank unfocused case.
            this.GetErrorGameObject(inputField).SetActive(false);
            return true;
        }
    }
}
