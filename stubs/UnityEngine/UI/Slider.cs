// Stand-in for the Unity UI Slider and Scrollbar (UnityEngine.UI): clamped values with callbacks; the slider drags along its track.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] RectTransform m_HandleRect;
        float m_MinValue, m_MaxValue = 1f, m_Value;
        Vector2 m_Offset;

        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; UpdateVisuals(); } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); UpdateVisuals(); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); UpdateVisuals(); } }
        public virtual float value { get { return m_Value; } set { Set(value); } }
        public float normalizedValue
        {
            get { return Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        protected override void OnEnable() { base.OnEnable(); Set(m_Value, false); UpdateVisuals(); }

        void Set(float input) { Set(input, true); }

        /// <summary>Clamps to min..max and calls back only on a change.</summary>
        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            if (m_Value == v) return;
            m_Value = v;
            UpdateVisuals();
            if (sendCallback) onValueChanged.Invoke(v);
        }

        // The handle's anchors sit at the value along the track (left to right).
        void UpdateVisuals()
        {
            if (m_HandleRect == null) return;
            float n = normalizedValue;
            m_HandleRect.anchorMin = new Vector2(n, m_HandleRect.anchorMin.y);
            m_HandleRect.anchorMax = new Vector2(n, m_HandleRect.anchorMax.y);
        }

        // The pointer's place along the handle's parent rect gives the value.
        void UpdateDrag(PointerEventData eventData)
        {
            var track = m_HandleRect != null ? m_HandleRect.parent as RectTransform : null;
            if (track == null || track.rect.width <= 0) return;
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(track, eventData.position, null, out local)) return;
            normalizedValue = Mathf.Clamp01((local.x - track.rect.x - m_Offset.x) / track.rect.width);
        }

        bool MayDrag(PointerEventData eventData) { return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left; }

        /// <summary>A press on the handle grabs it; a press elsewhere on the track jumps there.</summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            base.OnPointerDown(eventData);
            m_Offset = Vector2.zero;
            if (m_HandleRect != null && RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, eventData.position))
                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HandleRect, eventData.position, null, out m_Offset);
            else UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData) { if (MayDrag(eventData)) UpdateDrag(eventData); }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        float m_Value, m_Size = 0.2f;

        public float value { get { return m_Value; } set { Set(value, true); } }
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

        /// <summary>Clamps to 0..1 and calls back only on a change.</summary>
        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp01(input);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }
}
