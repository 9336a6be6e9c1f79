/*
 * Scrollbar whose up and down buttons move the value continuously while held. Pressing starts a
 * per-frame subscription that changes value by 0.1, and releasing disposes it; _disposable holds
 * at most one such subscription at a time.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display {
	public class ScrollbarEx : Scrollbar {
		public Button UpButton;
		public Button DownButton;
		private IDisposable _disposable;

		protected override void Awake() {
			base.Awake();
			UpButton.OnPointerDownAsObservable()
				.Subscribe( _ => {
					UpdateUp();
				} )
				.AddTo( gameObject );
			DownButton.OnPointerDownAsObservable()
				.Subscribe( _ => {
					UpdateDown();
				} )
				.AddTo( gameObject );
			UpButton.OnPointerUpAsObservable()
				.Subscribe( _ => {
					StopUpdate();
				} )
				.AddTo( gameObject );
			DownButton.OnPointerUpAsObservable()
				.Subscribe( _ => {
					StopUpdate();
				} )
				.AddTo( gameObject );
		}

		private void LateUpdate() {
			// Keeps the handle size at no less than 0.1.
			if ( size < 0.1 ) {
				size = 0.1f;
			}
		}

		private void StopUpdate() {
			if ( _disposable != null ) {
				_disposable.Dispose();
				_disposable = null;
			}
		}

		private void UpdateUp() {
			StopUpdate();
			_disposable = Observable.EveryUpdate()
				.Subscribe( _ => {
					// The step is per frame, not per second, so the whole 0..1 range is crossed in
					// about ten frames.
					value += 0.1f;
				})
				.AddTo( gameObject );
		}

		private void UpdateDown() {
			StopUpdate();
			_disposable = Observable.EveryUpdate()
				.Subscribe( _ => {
					value -= 0.1f;
				})
				.AddTo( gameObject );
		}
	}
}
