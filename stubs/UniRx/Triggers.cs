// Stands in for UniRx.Triggers: components that turn engine messages and UI events of their
// GameObject into streams, completed when the object is destroyed.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        void OnDestroy() { RaiseOnCompletedOnDestroy(); }
        protected abstract void RaiseOnCompletedOnDestroy();
    }

    internal abstract class EventTrigger<T> : ObservableTriggerBase
    {
        Subject<T> _subject;
        public IObservable<T> AsObservable() { return _subject ?? (_subject = new Subject<T>()); }
        protected void Raise(T value) { if (_subject != null) _subject.OnNext(value); }
        protected override void RaiseOnCompletedOnDestroy() { if (_subject != null) _subject.OnCompleted(); }
    }

    internal sealed class ObservableUpdateTrigger : EventTrigger<Unit> { void Update() { Raise(Unit.Default); } }
    internal sealed class ObservableSelectTrigger : EventTrigger<BaseEventData>, ISelectHandler { public void OnSelect(BaseEventData e) { Raise(e); } }
    internal sealed class ObservablePointerDownTrigger : EventTrigger<PointerEventData>, IPointerDownHandler { public void OnPointerDown(PointerEventData e) { Raise(e); } }
    internal sealed class ObservablePointerUpTrigger : EventTrigger<PointerEventData>, IPointerUpHandler { public void OnPointerUp(PointerEventData e) { Raise(e); } }
    internal sealed class ObservablePointerEnterTrigger : EventTrigger<PointerEventData>, IPointerEnterHandler { public void OnPointerEnter(PointerEventData e) { Raise(e); } }
    internal sealed class ObservablePointerExitTrigger : EventTrigger<PointerEventData>, IPointerExitHandler { public void OnPointerExit(PointerEventData e) { Raise(e); } }
    internal sealed class ObservablePointerClickTrigger : EventTrigger<PointerEventData>, IPointerClickHandler { public void OnPointerClick(PointerEventData e) { Raise(e); } }
    internal sealed class ObservableDragTrigger : EventTrigger<PointerEventData>, IDragHandler { public void OnDrag(PointerEventData e) { Raise(e); } }
    internal sealed class ObservableEndDragTrigger : EventTrigger<PointerEventData>, IEndDragHandler { public void OnEndDrag(PointerEventData e) { Raise(e); } }

}

namespace UniRx
{
    using UniRx.Triggers;

    // In namespace UniRx: the callers reach these with only `using UniRx;`.
    public static class ObservableTriggerExtensions
    {
        static IObservable<T> Of<TTrigger, T>(GameObject gameObject) where TTrigger : EventTrigger<T>
        {
            if (gameObject == null) return System.Reactive.Linq.Observable.Empty<T>();
            var trigger = gameObject.GetComponent<TTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<TTrigger>();
            return trigger.AsObservable();
        }

        static GameObject Owner(Component component) { return component == null ? null : component.gameObject; }

        public static IObservable<Unit> UpdateAsObservable(this GameObject gameObject) { return Of<ObservableUpdateTrigger, Unit>(gameObject); }
        public static IObservable<Unit> UpdateAsObservable(this Component component) { return Of<ObservableUpdateTrigger, Unit>(Owner(component)); }
        public static IObservable<BaseEventData> OnSelectAsObservable(this Component component) { return Of<ObservableSelectTrigger, BaseEventData>(Owner(component)); }
        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component) { return Of<ObservablePointerDownTrigger, PointerEventData>(Owner(component)); }
        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component component) { return Of<ObservablePointerUpTrigger, PointerEventData>(Owner(component)); }
        public static IObservable<PointerEventData> OnPointerEnterAsObservable(this Component component) { return Of<ObservablePointerEnterTrigger, PointerEventData>(Owner(component)); }
        public static IObservable<PointerEventData> OnPointerExitAsObservable(this Component component) { return Of<ObservablePointerExitTrigger, PointerEventData>(Owner(component)); }
        public static IObservable<PointerEventData> OnPointerClickAsObservable(this Component component) { return Of<ObservablePointerClickTrigger, PointerEventData>(Owner(component)); }
        public static IObservable<PointerEventData> OnDragAsObservable(this Component component) { return Of<ObservableDragTrigger, PointerEventData>(Owner(component)); }
        public static IObservable<PointerEventData> OnEndDragAsObservable(this Component component) { return Of<ObservableEndDragTrigger, PointerEventData>(Owner(component)); }
    }
}
