using Assets.Scripts.Util.Display;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// The input field of the popups: InputFieldEx with its events and checks under the names these
    /// views use.
    /// </summary>
    public class InputFieldExtension : InputFieldEx
    {
        public SubmitEvent OnEndEdit
        {
            get { return onEndEdit; }
        }

        public OnChangeEvent OnValueChanged
        {
            get { return onValueChanged; }
        }

        /// <summary>
        /// The check replaces InputFieldEx's own character filter.
        /// </summary>
        public void SetValidateInput(OnValidateInput validateInput)
        {
            onValidateInput = validateInput;
        }

        public void SetCharacterValidation(CharacterValidation validation)
        {
            characterValidation = validation;
        }
    }
}
