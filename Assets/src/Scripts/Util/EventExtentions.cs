using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// Pointer events of a component's object as observables.
    /// </summary>
    public static class EventExtentions
    {
        public static IObservable<PointerEventData> OnPointerDownAsObservable(Component component)
        {
            return ObservableTriggerExtensions.OnPointerDownAsObservable(component);
        }

        /// <summary>
        /// A click that follows the previous click within the given milliseconds.
        /// </summary>
        public static IObservable<PointerEventData> OnDoubleClick(this Component component, float milliseconds = 200f)
        {
            var lastClick = float.MinValue;
            return component.OnPointerClickAsObservable().Where(e =>
            {
                var now = Time.realtimeSinceStartup;
                var isDouble = (now - lastClick) * 1000f <= milliseconds;
                lastClick = isDouble ? float.MinValue : now;
                return isDouble;
            });
        }
    }
}
