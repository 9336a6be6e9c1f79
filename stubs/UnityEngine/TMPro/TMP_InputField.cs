// Stand-in for the TextMesh Pro input field (TMPro.TMP_InputField): text, caret/selection, focus, onValueChanged/onEndEdit; no keyboard is drawn.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        protected TouchScreenKeyboard m_Keyboard;
        protected string m_Text = "";
        protected bool m_ReadOnly;
        int m_StringPosition, m_StringSelectPosition;
        bool m_AllowInput;

        public bool isFocused { get { return m_AllowInput; } }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        protected int stringPositionInternal { get { return m_StringPosition; } set { m_StringPosition = Mathf.Clamp(value, 0, m_Text.Length); } }
        protected int stringSelectPositionInternal { get { return m_StringSelectPosition; } set { m_StringSelectPosition = Mathf.Clamp(value, 0, m_Text.Length); } }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = (value ?? "").Replace("\0", "");
                if (m_Text == value) return;
                m_Text = value;
                stringPositionInternal = m_StringPosition; stringSelectPositionInternal = m_StringSelectPosition;
                onValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>The Delete key: removes the selected text (nothing without a selection).</summary>
        protected virtual void Delete()
        {
            if (m_ReadOnly || stringPositionInternal == stringSelectPositionInternal) return;
            int from = Math.Min(stringPositionInternal, stringSelectPositionInternal);
            m_Text = m_Text.Remove(from, Math.Abs(stringPositionInternal - stringSelectPositionInternal));
            stringPositionInternal = stringSelectPositionInternal = from;
        }

        /// <summary>Starts editing with the caret at the end.</summary>
        public void ActivateInputField()
        {
            // Focus is turned on at once here, whereas Unity only marks the field for activation
            // and turns input on in its next LateUpdate, where it also opens the on-screen
            // keyboard.
            if (!IsActive() || !IsInteractable() || m_AllowInput) return;
            m_AllowInput = true;
            stringPositionInternal = stringSelectPositionInternal = m_Text.Length;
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
}
