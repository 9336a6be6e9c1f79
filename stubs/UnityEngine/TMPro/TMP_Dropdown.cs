// Stand-in for the TextMesh Pro dropdown (TMPro.TMP_Dropdown): options, value, onValueChanged; the list is not drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        int m_Value;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>Clamped to the options; with no options, or the same value, nothing happens.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<OptionData> options) { this.options.AddRange(options); }
        public void AddOptions(List<string> options) { foreach (var s in options) this.options.Add(new OptionData(s)); }
        /// <summary>As in the engine of the time: sets value 0 with no options left, which leaves the old index (and sends nothing).</summary>
        public void ClearOptions() { options.Clear(); value = 0; }

        /// <summary>Would open the list; there is no list drawn to pick from.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }
}
