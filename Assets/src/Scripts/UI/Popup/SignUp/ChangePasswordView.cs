/*
 * Validates a change-password form as the user types and enables OkButton only when every field
 * passes. Awake finds the child input fields and subscribes to their select, value-changed,
 * end-edit and done events. Each of these calls the per-field check, the whole-form check, or
 * both. The per-field check picks its rules by which of the three password fields it is given,
 * then shows or hides that field's child "Error" object and sets its "ValidationToggle". The
 * whole-form check combines the per-field results into OkButton.interactable.
 */
namespace Assets.Scripts.UI.Popup.SignUp
{
    using System.Linq;
    using Assets.Scripts.Util;
    using Assets.Scripts.Util.Display;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;
    using ValidationCheckType = Assets.Scripts.Util.ValidationCheckType;
    using ValidationChecker = Assets.Scripts.Util.ValidationChecker;

    public class ChangePasswordView : MonoBehaviour
    {
        public Button CloseButton;

        public Button CancelButton;

        public Button OkButton;

        public TextExtension AccountText;

        public InputFieldExtension CurrentPasswordField;

        public InputFieldExtension NewPasswordField;

        public InputFieldExtension ConfirmPasswordField;

        /// <summary>
        /// Set once in Awake and looped over by ClearFields and the whole-form check. Only fields
        /// active at Awake are included, since GetComponentsInChildren skips inactive objects by
        /// default.
        /// </summary>
        public InputFieldExtension[] InputFields
        {
            get;
            private set;
        }

        private void Awake()
        {
            this.InputFields = this.GetComponentsInChildren<InputFieldExtension>();

            foreach (InputFieldExtension field in this.InputFields)
            {
                // Copied into a local so each lambda captures its own field, because older C#
                // compilers share one foreach variable across all iterations.
                var tempField = field;

                field.OnSelectAsObservable().Subscribe
                (
                    _ =>
                    {
                        // Selecting a field hides its error message before the user edits it
                        // again.
                        this.GetErrorGameObject(tempField).SetActive(false);
                    }
                ).AddTo(gameObject);

                // ThrottleFrame(30) fires only after 30 frames pass with no further change.
                // Validation therefore runs once per pause in typing rather than on every
                // keystroke.
                field.OnValueChanged.AsObservable().ThrottleFrame(30).Subscribe
                (
                    _ =>
                    {
                        this.ValidationCheck(tempField);

                        // Only non-desktop platforms refresh the whole form and OkButton while
                        // typing; this includes the editor, whose platform values differ from the
                        // player ones. Windows and macOS players rely on the done event for this.
                        if (Application.platform != RuntimePlatform.OSXPlayer &&
                            Application.platform != RuntimePlatform.WindowsPlayer)
                        {
                            this.ValidationCheck();
                        }
                    }
                ).AddTo(gameObject);

                // Ending an edit rechecks just this field, after a 10-frame quiet period.
                field.OnEndEdit.AsObservable().ThrottleFrame(10).Subscribe
                (
                    str =>
                    {
                        this.ValidationCheck(tempField);
                    }
                ).AddTo(gameObject);

                // Of the event subscriptions, done is the only one that refreshes OkButton on
                // Windows and macOS players.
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
        /// Empties every field and then revalidates. Empty fields that are not focused count as
        /// passing, so OkButton can end up interactable with all fields blank.
        /// </summary>
        public void ClearFields()
        {
            foreach (InputFieldExtension field in this.InputFields)
            {
                field.text = string.Empty;
            }

            this.ValidationCheck();
        }

        /// <summary>
        /// Each field needs a child named "ValidationToggle" that holds a Toggle; the toggle is
        /// switched on when the field passes.
        /// </summary>
        private Toggle GetValidationToggle(Component inputField)
        {
            return inputField.transform.FindChild("ValidationToggle").GetComponent<Toggle>();
        }

        /// <summary>
        /// Each field likewise needs a child named "Error" that holds its message.
        /// </summary>
        private GameObject GetErrorGameObject(Component inputField)
        {
            return inputField.transform.FindChild("Error").gameObject;
        }

        /// <summary>
        /// Searches inactive children too, because SetErrorText reads the text before it activates
        /// the error object.
        /// </summary>
        private TextExtension GetErrorText(GameObject inputField)
        {
            return inputField.GetComponentInChildren<TextExtension>(true);
        }

        /// <summary>
        /// Marks the field as failing: turns its toggle off, shows the error object, and fills the
        /// text with the string-table entry for the given key.
        /// </summary>
        public void SetErrorText(InputFieldExtension inputField, string errorMsg)
        {
            var error = this.GetErrorGameObject(inputField);
            var text = this.GetErrorText(error);

            var toggle = this.GetValidationToggle(inputField);

            toggle.isOn = false;

            error.SetActive(true);
            text.text = StringTableHelper.FromStringTable(errorMsg);
        }

        /// <summary>
        /// Checks every field without stopping at the first failure, so each field's error and
        /// toggle state is refreshed. OkButton is then enabled only if all fields passed.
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
        /// Returns true only for Success or IsNullOrEmpty. IsNullOrEmpty is set for an empty field
        /// that is not focused. An empty focused field keeps Unknown and fails, and so does
        /// non-empty text in a field that is none of the three.
        /// </summary>
        private bool ValidationCheck(InputFieldExtension inputField)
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
            else if (inputField == this.CurrentPasswordField)
            {
                // Any entry passes here; the server matches it against the account.
                check = ValidationCheckType.Success;
            }
            else if (inputField == this.NewPasswordField)
            {
                // Only length and pattern failures get a message; any other non-Success result
                // fails without one.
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
                // The confirm field fails unless the new password itself passes and the two texts
                // are equal. For example, confirm "abc" against new "abd" always shows the confirm
                // error. Forcing PatternNotSatisfiable keeps that result out of the passing set.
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

            // Reached for Success or IsNullOrEmpty, so a blank unfocused field also has its error
            // hidden.
            this.GetErrorGameObject(inputField).SetActive(false);
            return true;
        }
    }
}
