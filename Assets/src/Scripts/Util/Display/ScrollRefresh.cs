/*
 * Turns pulling the ScrollRect's content below its top position (negative anchored y) into a
 * pull-to-refresh signal. While dragging, the pull distance divided by RefreshHeight is clamped to
 * 0..1 and shown as a radial fill on RefreshImage. When the drag ends, that ratio is published
 * once through RefreshPercent and the image is hidden again.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display {
	[RequireComponent( typeof( ScrollRect ) )]
	public class ScrollRefresh : MonoBehaviour {
		/// <summary>-1이면 RefreshImage의 크기로 체크함</summary>
		[Tooltip("-1이면 RefreshImage의 크기로 체크함")]
		public int RefreshHeight = 100;
		public ReactiveProperty<float> RefreshPercent = new ReactiveProperty<float>();
		public Image RefreshImage;

		private ScrollRect _scrollRect;
		private float _refreshPercent;

		public ScrollRect ScrollRect {
			get { return _scrollRect; }
		}

		private void Awake() {
			_scrollRect = GetComponent<ScrollRect>();
			if ( RefreshImage != null ) {
				RefreshImageSetting();
			}
			// The enabled check lets disabling the component pause refresh tracking without
			// dropping these subscriptions.
			_scrollRect.OnDragAsObservable()
				.Where( _ => enabled )
				.Subscribe( _ => {
					UpdateRefreshState();
				})
				.AddTo( gameObject );
			_scrollRect.OnEndDragAsObservable()
				.Where( _ => enabled )
				.Subscribe( _ => {
					EndRefreshCheck();
				} )
				.AddTo( gameObject );

			// ObserveEveryValueChanged polls once per frame, so a positive value set on release is
			// reset to 0 at a following poll, and listeners see it as a one-shot pulse; the reset
			// itself is filtered out.
			this.RefreshPercent.ObserveEveryValueChanged( v => v.Value )
				.Where( v => v > 0 )
				.Subscribe( _ => {
					RefreshPercent.Value = 0;
				} )
				.AddTo( gameObject );
		}

		/// <summary>리프레시 이미지가 있다면 기본 셋팅</summary>
		private void RefreshImageSetting() {
			RefreshImage.type = Image.Type.Filled;
			RefreshImage.fillMethod = Image.FillMethod.Radial180;
			RefreshImage.fillOrigin = (int)Image.Origin180.Top;
			RefreshImage.fillAmount = 0;
			RefreshImage.fillClockwise = true;
			RefreshImage.gameObject.SetActive( false );

			// With -1, a full fill corresponds to pulling by exactly the image's height.
			if ( RefreshHeight == -1 ) {
				RefreshHeight = (int)RefreshImage.rectTransform.rect.height;
			}
		}

		private void EndRefreshCheck() {
			RefreshPercent.Value = _refreshPercent;
			// 리프레시 이미지 있는지 체크
			if ( RefreshImage == null ) {
				return;
			}

			RefreshImage.gameObject.SetActive( false );
			RefreshImage.fillAmount = 0;
		}

		private void UpdateRefreshState() {
			// Example: RefreshHeight 100 and content y at -40 give 0.4; any positive y gives 0,
			// and -250 gives 1.
			_refreshPercent = Mathf.Clamp( -_scrollRect.content.anchoredPosition.y / RefreshHeight, 0, 1f );
			// 리프레시 이미지 있는지 체크
			if ( RefreshImage == null ) {
				return;
			}

			// Pulls under 10% keep the indicator hidden.
			if ( _refreshPercent < 0.1 ) {
				RefreshImage.gameObject.SetActive( false );
			} else {
				if ( !RefreshImage.gameObject.activeInHierarchy ) {
					RefreshImage.gameObject.SetActive( true );
				}
				RefreshImage.fillAmount = _refreshPercent;
			}
		}
	}
}
