// Stands in for UniRx's Unity bridges: AddTo (dispose with a collection or when an object is
// destroyed), UnityEvent.AsObservable and the UGUI component streams.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposed when the object is destroyed (at once if it already is).</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null) { disposable.Dispose(); return disposable; }
            var trigger = gameObject.GetComponent<DestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<DestroyTrigger>();
            trigger.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            return AddTo(disposable, component == null ? null : component.gameObject);
        }

        /// <summary>Hidden component holding what is disposed on destroy. The engine sends OnDestroy only
        /// to awoken components, so while its object was never active a frame check watches for destruction.</summary>
        sealed class DestroyTrigger : MonoBehaviour
        {
            readonly CompositeDisposable _disposables = new CompositeDisposable();
            bool _awake, _watched;

            public void Add(IDisposable disposable)
            {
                _disposables.Add(disposable);
                if (_awake || _watched) return;
                _watched = true;
                MainLoop.EveryFrame(() =>
                {
                    if (this == null) { _disposables.Dispose(); return false; }
                    return !_awake;
                });
            }

            void Awake() { _awake = true; }
            void OnDestroy() { _disposables.Dispose(); }
        }
    }

    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
        {
            return Rx.Create<Unit>(o =>
            {
                UnityAction call = () => o.OnNext(Unit.Default);
                unityEvent.AddListener(call);
                return Disposable.Create(() => unityEvent.RemoveListener(call));
            });
        }

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
        {
            return Rx.Create<T>(o =>
            {
                UnityAction<T> call = o.OnNext;
                unityEvent.AddListener(call);
                return Disposable.Create(() => unityEvent.RemoveListener(call));
            });
        }
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) { return button.onClick.AsObservable(); }

        /// <summary>The current isOn first, then each change.</summary>
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
        {
            return Rx.Defer(() => Rx.StartWith(toggle.onValueChanged.AsObservable(), toggle.isOn));
        }

        public static IObservable<Vector2> OnValueChangedAsObservable(this ScrollRect scrollRect) { return scrollRect.onValueChanged.AsObservable(); }
        public static IObservable<string> OnEndEditAsObservable(this InputField inputField) { return inputField.onEndEdit.AsObservable(); }
    }
}
