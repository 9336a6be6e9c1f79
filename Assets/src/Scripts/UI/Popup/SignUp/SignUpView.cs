/*
 * Validates a sign-up form with ID, password, confirmation, nickname, e-mail and mobile fields,
 * and enables OkButton only when the whole form passes. Awake wires every field's value-changed,
 * end-edit and done events to the whole-form check, so each edit revalidates all fields. It also
 * wires the two agreement toggles so they cannot stay on without the matching contact field. The
 * per-field check shows a string-table message in the field's child "Error" object on failure and
 * hides it on success. E-mail and mobile are optional, and the e-mail check also shows, hides or
 * clears the e-mail agreement toggle.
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

    public class SignUpView : MonoBehaviour
    {
        public InputFieldEx IdField;

        public InputFieldEx PasswordField;

        public InputFieldEx ConfirmPasswordField;

        public InputFieldEx NickNameField;

        public InputFieldEx EmailField;

        public InputFieldEx MobileField;

        public Toggle EmailAgreement;

        public Toggle SmsAgreement;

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
            // Set once; only fields active at Awake are included, as GetComponentsInChildren skips
            // inactive objects by default.
            this.InputFields = this.GetComponentsInChildren<InputFieldEx>();

            foreach (InputFieldEx field in this.InputFields)
            {
                // Local copy so each lambda captures its own field instead of a shared loop
                // variable.
                var tempField = field;

                field.OnSelectAsObservable().Subscribe
                (
                    _ =>
                    {
                        this.GetErrorGameObject(tempField).SetActive(false);
                    }
                ).AddTo(gameObject);

                // Unlike the password views, every trigger here revalidates the whole form, which
                // refreshes OkButton on all platforms. Value changes wait for 30 quiet frames and
                // end-edit for 10.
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

            // Turning e-mail agreement on rechecks the e-mail field and turns the toggle back off
            // if that check fails. With an empty e-mail, the check itself unchecks the toggle.
            // Agreement therefore stays on only for a non-empty e-mail that EmailCheck does not
            // report as PatternNotSatisfiable. The Where filter ignores the off event this causes.
            this.EmailAgreement.onValueChanged
                .AsObservable()
                .Where(isOn => isOn)
                .Subscribe
                (
                    isOn =>
                    {
                        if (this.ValidationCheck(this.EmailField) == false)
                        {
                            this.EmailAgreement.isOn = false;
                        }
                    }
                ).AddTo(gameObject);

            // SMS agreement is refused while the mobile field is empty; the mobile text is not
            // otherwise validated.
            this.SmsAgreement.onValueChanged
                .AsObservable()
                .Where(isOn => isOn)
                .Subscribe
                (
                    isOn =>
                    {
                        if (this.MobileField.text.Length == 0)
                        {
                            this.SmsAgreement.isOn = false;
                        }
                    }
                ).AddTo(gameObject);
        }

        /// <summary>
        /// Clears the text and both agreements, then revalidates. The required fields are now
        /// empty, so any of them that is not focused fails and OkButton is disabled.
        /// </summary>
        public void ClearFields()
        {
            foreach (InputFieldEx field in this.InputFields)
            {
                field.text = string.Empty;
            }

            this.EmailAgreement.isOn = false;
            this.SmsAgreement.isOn = false;

            this.ValidationCheck();
        }

        /// <summary>
        /// Each field needs a child named "Error" that holds its message.
        /// </summary>
        private GameObject GetErrorGameObject(Component inputField)
        {
            return inputField.transform.FindChild("Error").gameObject;
        }

        /// <summary>
        /// Includes inactive children because SetErrorText reads the text before activating the
        /// error object.
        /// </summary>
        private Text GetErrorText(GameObject inputField)
        {
            return inputField.GetComponentInChildren<Text>(true);
        }

        /// <summary>
        /// This form has no pass toggle, so only the error object and its text change.
        /// </summary>
        public void SetErrorText(InputFieldEx inputField, string errorMsg)
        {
            var error = this.GetErrorGameObject(inputField);
            var text = this.GetErrorText(error);

            error.SetActive(true);
            text.text = StringTableHelper.FromStringTable(errorMsg);
        }

        /// <summary>
        /// Checks all fields without short-circuiting, so every field's error state is refreshed.
        /// OkButton is enabled only if all of them passed.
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
        /// An empty required field fails only when it is not focused; while focused it passes and
        /// its error is hidden. E-mail and mobile skip this branch, so their empty values reach
        /// their own branches and pass.
        /// </summary>
        private bool ValidationCheck(InputFieldEx inputField)
        {
            bool result = true;
            var str = inputField.text;

            if (!inputField.Equals(this.EmailField) && !inputField.Equals(this.MobileField) &&
                string.IsNullOrEmpty(str))
            {
                if (inputField.isFocused == false)
                {
                    result = false;
                }
            }
            else if (inputField == this.IdField)
            {
                // Only length and pattern failures fail the ID; any other IdCheck result counts as
                // passing. The password and nickname branches follow the same rule.
                var check = ValidationChecker.IdCheck(str);

                switch (check)
                {
                    case ValidationCheckType.LengthNotSatisfiable:
                        this.SetErrorText(inputField, "USERID_LENGTH_NOT_SATISFIABLE");
                        result = false;
                        break;
                    case ValidationCheckType.PatternNotSatisfiable:
                        this.SetErrorText(inputField, "USERID_PATTERN_NOT_SATISFIABLE");
                        result = false;
                        break;
                }
            }
            else if (inputField == this.PasswordField)
            {
                var check = ValidationChecker.PasswordCheck(str);

                switch (check)
                {
                    case ValidationCheckType.LengthNotSatisfiable:
                        this.SetErrorText(inputField, "PASSWORD_LENGTH_NOT_SATISFIABLE");
                        result = false;
                        break;
                    case ValidationCheckType.PatternNotSatisfiable:
                        this.SetErrorText(inputField, "PASSWORD_PATTERN_NOT_SATISFIABLE");
                        result = false;
                        break;
                }
            }
            else if (inputField == this.ConfirmPasswordField)
            {
                // Only equality with PasswordField is checked here; the password's own rules are
                // left to its branch. For example, password "abc" with confirm "abd" fails.
                if (this.PasswordField.text.Equals(str) == false)
                {
                    this.SetErrorText(inputField, "PasswordChangeNewPasswordConfirmError");
                    result = false;
                }
            }
            else if (inputField == this.NickNameField)
            {
                var check = ValidationChecker.NickNameCheck(str);

                switch (check)
                {
                    case ValidationCheckType.LengthNotSatisfiable:
                        this.SetErrorText(inputField, "NICKNAME_LENGTH_NOT_SATISFIABLE");
                        result = false;
                        break;
                    case ValidationCheckType.PatternNotSatisfiable:
                        this.SetErrorText(inputField, "NICKNAME_PATTERN_NOT_SATISFIABLE");
                        result = false;
                        break;
                }
            }
            else if (inputField == this.EmailField)
            {
                // A pattern failure shows the message and hides and unchecks the agreement; any
                // other result shows the agreement again. An empty e-mail passes, but its
                // agreement is unchecked.
                if (str.Length > 0)
                {
                    var check = ValidationChecker.EmailCheck(str);
                    switch (check)
                    {
                        case ValidationCheckType.PatternNotSatisfiable:
                            this.SetErrorText(inputField, "ErrorEmailInvalid");
                            result = false;
                            this.EmailAgreement.gameObject.SetActive(false);
                            this.EmailAgreement.isOn = false;
                            break;
                        default:
                            this.EmailAgreement.gameObject.SetActive(true);
                            break;
                    }
                }
                else
                {
                    this.EmailAgreement.gameObject.SetActive(true);
                    this.EmailAgreement.isOn = false;
                }
            }
            else if (inputField == this.MobileField)
            {
                // Mobile always passes; emptying it only withdraws SMS agreement.
                if (str.Length <= 0)
                {
                    this.SmsAgreement.isOn = false;
                }
            }

            // Passing hides the error object. A failure leaves it as is, so a message set in a
            // branch above stays visible.
            if (result)
            {
                this.GetErrorGameObject(inputField).SetActive(false);
            }

            return result;
        }
    }
}
