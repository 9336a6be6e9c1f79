// Stand-in for the Unity UI ScrollRect (UnityEngine.UI): content moved by drag and normalized position; a linked vertical scrollbar.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        Vector2 m_PointerStart, m_ContentStart, m_PrevPosition, m_ViewMin, m_ViewMax, m_ContentMin, m_ContentMax;
        bool m_Dragging, m_HasPrev;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
            set
            {
                if (isActiveAndEnabled && m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
                m_VerticalScrollbar = value;
                if (isActiveAndEnabled && value != null) value.onValueChanged.AddListener(SetVerticalNormalizedPosition);
            }
        }
        RectTransform viewRect { get { return viewport != null ? viewport : (RectTransform)transform; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
        }

        protected override void OnDisable()
        {
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
            m_Dragging = false;
            base.OnDisable();
        }

        // The view's rect and the content's rect in the view's space; content smaller than the view
        // counts as the view's size, laid about the content's pivot.
        void UpdateBounds()
        {
            var view = viewRect.rect;
            m_ViewMin = view.min; m_ViewMax = view.max;
            var r = m_Content.rect;
            Vector2 a = viewRect.InverseTransformPoint(m_Content.TransformPoint(r.min)), b = viewRect.InverseTransformPoint(m_Content.TransformPoint(r.max));
            m_ContentMin = Vector2.Min(a, b); m_ContentMax = Vector2.Max(a, b);
            for (int i = 0; i < 2; i++)
            {
                float viewSize = m_ViewMax[i] - m_ViewMin[i], excess = viewSize - (m_ContentMax[i] - m_ContentMin[i]);
                if (excess <= 0) continue;
                float centre = (m_ContentMin[i] + m_ContentMax[i]) * 0.5f - excess * (m_Content.pivot[i] - 0.5f);
                m_ContentMin[i] = centre - viewSize * 0.5f; m_ContentMax[i] = centre + viewSize * 0.5f;
            }
        }

        float GetNormalized(int axis)
        {
            if (m_Content == null) return 0f;
            UpdateBounds();
            float hidden = (m_ContentMax[axis] - m_ContentMin[axis]) - (m_ViewMax[axis] - m_ViewMin[axis]);
            if (hidden <= 0) return m_ViewMin[axis] > m_ContentMin[axis] ? 1 : 0;
            return (m_ViewMin[axis] - m_ContentMin[axis]) / hidden;
        }

        /// <summary>Moves the content so that 0 shows its start (left or bottom) and 1 its end.</summary>
        void SetNormalized(float value, int axis)
        {
            if (m_Content == null) return;
            UpdateBounds();
            float hidden = (m_ContentMax[axis] - m_ContentMin[axis]) - (m_ViewMax[axis] - m_ViewMin[axis]);
            var p = m_Content.localPosition;
            float target = p[axis] + (m_ViewMin[axis] - value * hidden) - m_ContentMin[axis];
            if (Mathf.Abs(p[axis] - target) <= 0.01f) return;
            p[axis] = target;
            m_Content.localPosition = p;
        }
        void SetVerticalNormalizedPosition(float value) { SetNormalized(value, 1); }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            // The camera is always null here, so points are mapped as on an overlay canvas; Unity
            // passes eventData.pressEventCamera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out m_PointerStart);
            m_ContentStart = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        /// <summary>The content follows the pointer along the axes that scroll.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out local)) return;
            // Nothing limits this move, so content can be dragged past its ends and stays there,
            // while Unity's default elastic movement pulls it back and its clamped movement stops
            // it at the edge.
            var position = m_ContentStart + (local - m_PointerStart);
            if (!horizontal) position.x = m_Content.anchoredPosition.x;
            if (!vertical) position.y = m_Content.anchoredPosition.y;
            m_Content.anchoredPosition = position;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            // The content stops as soon as the drag ends; Unity's default inertia keeps it moving
            // and slowing after release.
            if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
        }

        /// <summary>Once a frame: the scrollbar follows the content, and a move raises onValueChanged.</summary>
        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            var n = normalizedPosition;
            if (m_VerticalScrollbar != null)
            {
                float contentSize = m_ContentMax.y - m_ContentMin.y;
                m_VerticalScrollbar.size = contentSize > 0 ? Mathf.Clamp01((m_ViewMax.y - m_ViewMin.y) / contentSize) : 1;
                m_VerticalScrollbar.value = n.y;
            }
            var pos = m_Content.anchoredPosition;
            // Only a change of the content's anchored position raises the event here, while Unity
            // also raises it when the view's or the content's bounds change.
            if (m_HasPrev && pos != m_PrevPosition) onValueChanged.Invoke(n);
            m_PrevPosition = pos; m_HasPrev = true;
        }
    }
}
