// Stand-in for the Unity UI InputField (UnityEngine.UI): text with validation and limit, focus, onValueChanged/onEndEdit; no keyboard is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        protected TouchScreenKeyboard m_Keyboard;
        protected string m_Text = "";
        ContentType m_ContentType;
        bool m_AllowInput;

        /// <summary>
        /// Only stored in this stub; Unity turns the placeholder off whenever the field holds text.
        /// </summary>
        public Graphic placeholder { get; set; }
        public int characterLimit { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public bool isFocused { get { return m_AllowInput; } }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public OnValidateInput onValidateInput { get; set; }

        /// <summary>Sets the kind of input and with it the character validation.</summary>
        public ContentType contentType
        {
            get { return m_ContentType; }
            set
            {
                m_ContentType = value;
                if (value == ContentType.Custom) return;
                characterValidation = value == ContentType.IntegerNumber || value == ContentType.Pin ? CharacterValidation.Integer
                    : value == ContentType.DecimalNumber ? CharacterValidation.Decimal : value == ContentType.Alphanumeric ? CharacterValidation.Alphanumeric
                    : value == ContentType.Name ? CharacterValidation.Name : value == ContentType.EmailAddress ? CharacterValidation.EmailAddress : CharacterValidation.None;
            }
        }

        /// <summary>Each character passes onValidateInput (or the character validation) and the limit, as if typed.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value = (value ?? "").Replace("\0", "");
                if (m_Text == value) return;
                if (onValidateInput != null || characterValidation != CharacterValidation.None)
                {
                    var validator = onValidateInput ?? Validate;
                    m_Text = "";
                    int n = characterLimit > 0 ? Math.Min(characterLimit, value.Length) : value.Length;
                    for (int i = 0; i < n; i++) { char c = validator(m_Text, m_Text.Length, value[i]); if (c != 0) m_Text += c; }
                }
                else m_Text = characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value;
                onValueChanged.Invoke(m_Text);
            }
        }

        char Validate(string text, int pos, char ch) { return InputValidation.Validate(characterValidation, text, pos, ch); }

        public void ActivateInputField()
        {
            // Input starts at once here, while Unity only marks the field and turns input on in
            // its next LateUpdate, where it also selects the text and opens the on-screen
            // keyboard.
            if (IsActive() && IsInteractable()) m_AllowInput = true;
        }

        /// <summary>Ends editing; onEndEdit is sent with the text.</summary>
        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            m_Keyboard = null;
            onEndEdit.Invoke(m_Text);
        }

        protected override void OnDisable() { DeactivateInputField(); base.OnDisable(); }
        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField(); }
    }

    /// <summary>The character rules of InputField.CharacterValidation.</summary>
    internal static class InputValidation
    {
        internal static char Validate(InputField.CharacterValidation kind, string text, int pos, char ch)
        {
            switch (kind)
            {
                case InputField.CharacterValidation.Integer:
                case InputField.CharacterValidation.Decimal:
                    if (ch >= '0' && ch <= '9') return ch;
                    if (ch == '-' && pos == 0 && !text.StartsWith("-")) return ch;
                    return ch == '.' && kind == InputField.CharacterValidation.Decimal && !text.Contains(".") ? ch : '\0';
                case InputField.CharacterValidation.Alphanumeric:
                    return char.IsLetterOrDigit(ch) && ch < 128 ? ch : '\0';
                case InputField.CharacterValidation.Name:
                    if (char.IsLetter(ch)) return pos == 0 || text[pos - 1] == ' ' ? char.ToUpper(ch) : char.ToLower(ch);
                    return (ch == ' ' || ch == '\'') && pos > 0 && text[pos - 1] != ' ' && text[pos - 1] != '\'' ? ch : '\0';
                case InputField.CharacterValidation.EmailAddress:
                    if (char.IsLetterOrDigit(ch) && ch < 128) return ch;
                    if (ch == '@') return text.IndexOf('@') < 0 ? ch : '\0';
                    if ("!#$%&'*+-/=?^_`{|}~".IndexOf(ch) >= 0) return ch;
                    return ch == '.' && pos > 0 && text[pos - 1] != '.' ? ch : '\0';
                default:
                    return ch;
            }
        }
    }
}
