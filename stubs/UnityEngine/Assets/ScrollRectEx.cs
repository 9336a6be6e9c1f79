// Stand-in for ScrollRectEx of the Unity UI Extensions asset (not on any registry): a ScrollRect that can hand drags on to its parents.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class ScrollRectEx : ScrollRect
    {
        /// <summary>While true, drags go to the parents' drag handlers instead of scrolling this rect.</summary>
        public bool IsEventBubbling { get; set; }

        void Bubble<T>(PointerEventData eventData, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler
        {
            var parent = transform.parent;
            if (parent != null) ExecuteEvents.ExecuteHierarchy(parent.gameObject, eventData, function);
        }

        public override void OnBeginDrag(PointerEventData eventData) { if (IsEventBubbling) Bubble(eventData, ExecuteEvents.beginDragHandler); else base.OnBeginDrag(eventData); }
        public override void OnDrag(PointerEventData eventData) { if (IsEventBubbling) Bubble(eventData, ExecuteEvents.dragHandler); else base.OnDrag(eventData); }
        public override void OnEndDrag(PointerEventData eventData) { if (IsEventBubbling) Bubble(eventData, ExecuteEvents.endDragHandler); else base.OnEndDrag(eventData); }
    }
}
