/*
 * Validates a password, confirmation and e-mail sign-up form and enables OkButton only when all
 * three hold valid input. Awake wires each field's value-changed, end-edit and done events to the
 * whole-form check, and selecting a field hides its error. The whole-form check skips the field
 * whose GameObject is named "AffiliateCode", so that field never affects OkButton. The per-field
 * check marks passing fields through a child "ValidationToggle" and failing ones through a child
 * "Error" message.
 */
namespace Assets.Scripts.UI.Popup.SignUp
{
    using Assets.Scripts.Util;
    using Assets.Scripts.Util.Display;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;
    using UnityEngine.UI;
    using ValidationCheckType = Assets.Scripts.Util.ValidationCheckType;
    using ValidationChecker = Assets.Scripts.Util.ValidationChecker;

    public class SignUpViewGlobal : MonoBehaviour
    {
        public InputFieldEx PasswordField;

        public InputFieldEx ConfirmPasswordField;

        public InputFieldEx EmailField;

        public InputFieldEx AffiliateCode;

        public Button CloseButton;

        public Button CancelButton;

        public Button OkButton;

        public InputFieldEx[] InputFields
        {
            get;
            private set;
        }

        private void Awake()
        {
            // Filled once; fields inactive at Awake are not included.
            this.InputFields = this.GetComponentsInChildren<InputFieldEx>();

            foreach (InputFieldEx field in this.InputFields)
            {
                // Per-iteration copy so each lambda refers to its own field.
                var tempField = field;

                field.OnSelectAsObservable().Subscribe
                (
                    _ =>
                    {
                        this.GetErrorGameObject(tempField).SetActive(false);
                    }
                ).AddTo(gameObject);

                // Every trigger revalidates the whole form after a quiet period (30 frames for
                // value changes, 10 for end-edit), keeping OkButton current on all platforms.
                field.onValueChanged.AsObservable().ThrottleFrame(30).Subscribe
                (
                    _ =>
                    {
                        this.ValidationCheck();
                    }
                ).AddTo(gameObject);

                field.onEndEdit.AsObservable().ThrottleFrame(10).Subscribe
                (
                    str =>
                    {
                        this.ValidationCheck();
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
        /// After clearing, every checked field is empty and fails, so OkButton becomes
        /// non-interactable.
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
        /// Each field needs a child named "ValidationToggle" with a Toggle marking a pass.
        /// </summary>
        private Toggle GetValidationToggle(Component inputField)
        {
            return inputField.transform.FindChild("ValidationToggle").GetComponent<Toggle>();
        }

        /// <summary>
        /// Each field also needs a child named "Error" for its message.
        /// </summary>
        private GameObject GetErrorGameObject(Component inputField)
        {
            return inputField.transform.FindChild("Error").gameObject;
        }

        /// <summary>
        /// Includes inactive children, since the error object is still hidden when SetErrorText
        /// reads its text.
        /// </summary>
        private Text GetErrorText(GameObject inputField)
        {
            return inputField.GetComponentInChildren<Text>(true);
        }

        /// <summary>
        /// Turns the pass toggle off, shows the error object and fills it with the string-table
        /// entry for the key.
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

        public bool ValidationCheck()
        {
            bool result = true;
            foreach (var field in this.InputFields)
            {
                // Matched by GameObject name, not by the AffiliateCode reference, so which object
                // is skipped depends on how it is named in the scene.
                if (field.name.Equals("AffiliateCode"))
                {
                    continue;
                }

                if (this.ValidationCheck(field) == false)
                {
                    result = false;
                }
            }

            this.OkButton.interactable = result;
            return result;
        }

        /// <summary>
        /// Only Success passes here. An empty field fails even when unfocused, so every checked
        /// field must be filled.
        /// </summary>
        private bool ValidationCheck(InputFieldEx inputField)
        {
            var str = inputField.text;

            ValidationCheckType check = ValidationCheckType.Unknown;

            // Blank text never gets a message; the field just fails and its toggle goes off.
            if (string.IsNullOrEmpty(str))
            {
                if (inputField.isFocused == false)
                {
                    check = ValidationCheckType.IsNullOrEmpty;
                }

                this.GetValidationToggle(inputField).isOn = false;
            }
            else if (inputField == this.PasswordField)
            {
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
                // Fails unless PasswordField passes its own rules and both texts are equal. The
                // result is then forced to PatternNotSatisfiable so it cannot pass.
                check = ValidationChecker.PasswordCheck(this.PasswordField.text);

                if (check != ValidationCheckType.Success || this.PasswordField.text.Equals(str) == false)
                {
                    this.SetErrorText(inputField, "PasswordChangeNewPasswordConfirmError");
                    check = ValidationCheckType.PatternNotSatisfiable;
                }
            }
            else if (inputField == this.EmailField)
            {
                // Only pattern failures get a message; other non-Success results fail silently.
                check = ValidationChecker.EmailCheck(str);

                if (check == ValidationCheckType.PatternNotSatisfiable)
                {
                    this.SetErrorText(inputField, "ErrorEmailInvalid");
                }
            }

            if (check == ValidationCheckType.Success)
            {
                this.GetValidationToggle(inputField).isOn = true;
            }

            // Anything short of Success fails, including IsNullOrEmpty and Unknown, and leaves the
            // error object as it was.
            if (check != ValidationCheckType.Success)
            {
                return false;
            }

            this.GetErrorGameObject(inputField).SetActive(false);
            return true;
        }
    }
}
