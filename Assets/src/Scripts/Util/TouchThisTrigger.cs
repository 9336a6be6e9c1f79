/*
 * A UniRx trigger component that polls input every frame through its Update stream. When the left
 * mouse button is released, or the first touch ends, it emits its own GameObject through a subject
 * that subscribers obtain from OnTouchThis. The emission does not depend on where the pointer is.
 * The subject completes when the component is destroyed.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Assets.Scripts.Util
{
    public class TouchThisTrigger : ObservableTriggerBase
    {
        /// <summary>
        /// Created on the first OnTouchThis call. Until then no events are emitted, because
        /// CheckPosition skips a null subject.
        /// </summary>
        private Subject<GameObject> _onTouchSubject;

        public IObservable<GameObject> OnTouchThis()
        {
            return _onTouchSubject ?? (_onTouchSubject = new Subject<GameObject>());
        }

        void Awake()
        {
            // AddTo ties the per-frame subscription to the GameObject, so the polling is disposed
            // when that GameObject is destroyed.
            this.UpdateAsObservable().Subscribe(_ => {
                this.CheckThisTouch();
            }).AddTo(this.gameObject);
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            // Completes the stream on destroy so subscribers are notified. It does nothing if
            // nobody ever subscribed.
            if (_onTouchSubject != null) _onTouchSubject.OnCompleted();
        }

        /// <summary>
        /// 해당 포지션의 터치 처리
        /// </summary>
        /// <param name="position"></param>
        private void CheckPosition(Vector2 position)
        {
            if (_onTouchSubject != null) _onTouchSubject.OnNext(this.gameObject);
        }

        private void CheckThisTouch()
        {
            // GetMouseButtonUp is true only in the frame the button is released, not while it is
            // held.
            var mouseButtonDown  = Input.GetMouseButtonUp(0);
            var touchStart       = Input.touchCount > 0;

            // The mouse check takes precedence, so one frame emits at most once.
            if (mouseButtonDown)
            {
                this.CheckPosition(Input.mousePosition);
            }
            else if (touchStart)
            {
                // Only the first touch is read, and only in the frame it ends.
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    this.CheckPosition(Input.GetTouch(0).position);
                }
            }
        }
    }
}
