/*
 * Snaps a ScrollRect to equal-sized pages and can drive a row of pagination toggles. SetCount
 * divides the content size by the page count to get the page step, and its work waits until
 * OnEnable marks the component created. With no drag active, Update eases the content toward the
 * current page; during a drag it derives PositionIndex from the content position instead.
 * OnEndDrag picks the target page either by a single fast-swipe step or by projecting the last
 * movement, and each PositionIndex change refreshes the toggles and raises OnPositionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display {
	/// <summary>
	/// 해당 스크롤은 전체 갯수와 갯수 한개당 사이즈를 가지고 있어야 작동함
	/// </summary>
	[RequireComponent( typeof( ScrollRect ) )]
	public class SnapScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {
		/// <summary>
		/// These index Vector2 components and are compared with _positionValue.
		/// </summary>
		private const int _X = 0;
		private const int _Y = 1;

		public Transform Pagination;
		public Toggle PaginationToggle;
		/// <summary>텐션의 스피드 조절(높을수록 텐션속도 증가)</summary>
		[Tooltip( "텐션의 스피드 조절(높을수록 텐션속도 증가)" )]
		[Range( 5, 20 )]
		public int TentionSpeed = 10;

		/// <summary>FaseSwipe 판단 기준값(높을수록 관대함</summary>
		[Tooltip( "FaseSwipe 판단 기준값(높을수록 관대함" )]
		[Range( 10, 50 )]
		public int FastSwipeTarget = 20;

		/// <summary>1번의 스크롤만 할지 여부 판단(false:여러개를 스크롤)</summary>
		[Tooltip( "1번의 스크롤만 할지 여부 판단(false:여러개를 스크롤)" )]
		public bool OnlyOneScroll = true;
		/// <summary>여러개 스크롤 할시 이동가속도(높을 수록 적은 swipe으로 많은 스크롤 이동</summary>
		[Tooltip( "여러개 스크롤 할시 이동가속도(높을 수록 적은 swipe으로 많은 스크롤 이동" )]
		[Range( 2, 15 )]
		public float AccelationOfMove = 6f;
		/// <summary>FastSwipe 감도</summary>
		[Range( 30, 200 )]
		[Tooltip( "FastSwipe 감도" )]
		public int FastSwipeThreshold = 100;

		private ScrollRect _scrollRect;	
		private readonly List<Toggle> _pageToggles = new List<Toggle>();
		[SerializeField]
		private int _count;
		public bool IsArrow;

		private int _startIndex = 0;

		/// <summary>현재 간격</summary>
		private int _positionIndex;
		/// <summary>움직임 방향(1 이면 Y 0이면 X)</summary>
		private int _positionValue;

		private bool _startDrag;
		private Vector2 _startPosition;
		private int _fastSwipeCounter;
		private bool _fastSwipeTimer;
		public ReactiveProperty<bool> IsCreated = new ReactiveProperty<bool>();

		public int Count {
			get { return _count; }
			set { _count = value; }
		}
		public int MaxViewItemCount { get; set; }
		public Vector2 OnePointSize { get; set; }

		private bool IsPagination {
			get { return Pagination != null && PaginationToggle != null; }
		}

		private Vector2 _prevPosition;
		public int PositionIndex {
			get {
				return _positionIndex;
			}
			set {
				// Clamps to 0..Count-1, or to 0 when Count is 0; assigning the current value
				// returns early, so toggles and the event react only to real changes.
				value = Mathf.Clamp( value, 0, Mathf.Max( 0, Count - 1 ) );
				if ( _positionIndex.Equals( value ) == true ) {
					return;
				}
				_positionIndex = value;
				RefreshPagination();
				if ( OnPositionChanged != null ) {
					OnPositionChanged.Invoke( _positionIndex );
				}
			}
		}

		public OnPositionChanged OnPositionChanged;

		private void Awake() {
			if ( PaginationToggle != null ) {
				PaginationToggle.gameObject.SetActive( false );
			}
		}

		private void RefreshPagination() {
			if ( IsPagination == false ) {
				return;
			}
			for ( int i = 0; i < _pageToggles.Count; ++i ) {
				_pageToggles[i].isOn = ( i == PositionIndex );
			}
		}

		private void OnEnable() {
			if ( IsCreated.Value ) {
				return;
			}
			_scrollRect = GetComponent<ScrollRect>();
			// Horizontal scrolling uses the x component; anything else falls back to y.
			_positionValue = _scrollRect.horizontal ? 0 : 1;
			// SetCount runs before IsCreated turns true below, so its work is queued and runs as
			// soon as the next line sets the flag.
			if ( _count > 0 ) {
				SetCount( _count );
			}
			IsCreated.Value = true;
		}

		private void Update() {
			if ( Count > 0 ) {
				if ( _startDrag == false ) {
					if ( _positionValue.Equals( _Y ) ) {
            // Later pages are reached by moving vertical content up (positive y) but horizontal
            // content left (negative x), hence the sign difference.
            LerpToObject( OnePointSize[_positionValue] * PositionIndex );
					} else {
            LerpToObject( -OnePointSize[_positionValue] * PositionIndex );
					}
				} else {
          // While dragging, the page index follows the content live, so pagination updates during
          // the drag.
          PositionIndex = GetIndexByPosition( _scrollRect.content.anchoredPosition[_positionValue] );
				}
			}
			if ( _fastSwipeTimer ) {
				// Counts frames of the current drag; OnEndDrag compares this with FastSwipeTarget.
				_fastSwipeCounter++;
			}
		}

		private void LerpToObject( float position ) {
			if ( OnlyOneScroll == false ) {
				// In multi-scroll mode, _startPosition is kept at the latest resting position
				// while not dragging.
				_startPosition = _scrollRect.content.anchoredPosition;
			}
			// Closes deltaTime*TentionSpeed of the gap each frame, for example 0.016*10 = 16%.
			var x = Mathf.Lerp( _scrollRect.content.anchoredPosition[_positionValue], position, Time.deltaTime * TentionSpeed );
			var pos = _scrollRect.content.anchoredPosition;
			pos[_positionValue] = x;
			_scrollRect.content.anchoredPosition = pos;
		}

		private int GetIndexByPosition( float position ) {
			// Example: horizontal content at x -450 with a 200-unit page gives 450/200 = 2.25,
			// rounded to index 2.
			position = _positionValue.Equals( _X ) ? -position : position;
      int index = (int)Math.Round(position / OnePointSize[_positionValue]);
			// Keeps the last MaxViewItemCount pages filling the viewport: with Count 5 and
			// MaxViewItemCount 2, index 4 becomes 3.
			if ( index + MaxViewItemCount > Count ) {
				index = Count - MaxViewItemCount;
			}
			if ( index < 0 ) {
				index = 0;
			}
			return index;
		}

		public void SetCount( int count ) {
			int capturedCount = count;
			// Before creation the work waits for IsCreated to become true and Take(1) runs it
			// once; afterwards it is postponed to the next frame.
			if ( IsCreated.Value == false ) {
				IsCreated.Where( x => x )
					.Take( 1 )
					.Subscribe( _ => {
            OnSetCount(capturedCount);
					} )
					.AddTo( gameObject );
				return;
			}
			Observable.NextFrame()
				.Subscribe( _ => {
          OnSetCount(capturedCount);
				} )
				.AddTo( gameObject );
		}

		private void OnSetCount( int count ) {
			if ( _scrollRect == null ) {
				return;
			}
      // Example: content 1000 units with count 5 gives a 200-unit page, and a 450-unit viewport
      // gives ceil(2.25) = 3 visible items.
      OnePointSize = _scrollRect.content.rect.size / count;
			MaxViewItemCount = (int)Math.Ceiling( _scrollRect.viewport.rect.size[_positionValue] / OnePointSize[_positionValue] );
			Count = count;
			CreateToggle();
			// Shrinking below the current page moves to the new last page.
			if ( count <= PositionIndex ) {
				PositionIndex = count - 1;
			}
		}

		private void CreateToggle() {
			if ( IsPagination == false ) {
				return;
			}
			// A single page gets no toggles.
			int _max = Count < 2 ? 0 : Count;
			int toggleCount = _pageToggles.Count;
			// Extra toggles are destroyed from the end; when the counts already match, nothing
			// here runs, not even the isOn update.
			if ( toggleCount > _max ) {
				for ( var i = _max; i < toggleCount; ++i ) {
				  var toggle = _pageToggles.Last();
					if ( _pageToggles.Remove( toggle ) == true ) {
						GameObject.DestroyImmediate( toggle.gameObject );
					}
				}
			} else if ( toggleCount < _max ) {
				int center = _max / 2;
				// Walks every page, reusing existing toggles and instantiating the rest from the
				// template, which Awake deactivated, so each toggle is activated below.
				for ( var i = 0; i < _max; ++i ) {
					Toggle toggle;
					if ( toggleCount > i ) {
						toggle = _pageToggles[i];
					} else {
						toggle = Instantiate( PaginationToggle );
						toggle.name = string.Format( "{0}_{1}", PaginationToggle.name, i );
						toggle.transform.SetParent( Pagination );
						toggle.transform.localPosition = Vector3.zero;
					}

					if ( IsArrow ) {
						// With IsArrow, toggles in the second half are mirrored horizontally; with
						// 6 pages, indices 3 to 5 are flipped.
						toggle.transform.localScale = i < center ? Vector3.one : new Vector3( -1, 1, 1 );
					} else {
						toggle.transform.localScale = Vector3.one;
					}
					toggle.gameObject.SetActive( true );
					toggle.isOn = ( i == PositionIndex );
					if ( toggleCount <= i ) {
						_pageToggles.Add( toggle );
					}
				}
			}
		}

		public void OnBeginDrag( PointerEventData eventData ) {
			_startDrag = true;
			_startPosition = _scrollRect.content.anchoredPosition;
			_fastSwipeCounter = 0;
			_fastSwipeTimer = true;
			_startIndex = PositionIndex;
		}

		public void OnEndDrag( PointerEventData eventData ) {
			_startDrag = false;
			_fastSwipeTimer = false;
			var dist = _scrollRect.content.anchoredPosition[_positionValue] - _startPosition[_positionValue];

			if ( OnlyOneScroll ) {
				// Steps one page only when the drag did not already change the page, lasted at
				// most FastSwipeTarget frames, and moved more than FastSwipeThreshold units.
				if ( _startIndex != PositionIndex || _fastSwipeCounter > FastSwipeTarget || !( Math.Abs( dist ) > FastSwipeThreshold ) ) {
					return;
				}

				// Dragging horizontal content left (negative distance) goes to the next page;
				// vertical content goes to the next page when dragged up.
				if ( _positionValue.Equals( _X ) ) {
					PositionIndex += dist < 0 ? 1 : -1;
				} else {
					PositionIndex += dist > 0 ? 1 : -1;
				}
			} else {
				// Here dist is roughly the movement between the last two OnDrag calls, because
				// OnDrag keeps _startPosition one call behind; a last step of -30 with
				// AccelationOfMove 6 projects 180 units further.
				PositionIndex = GetIndexByPosition( _scrollRect.content.anchoredPosition[_positionValue] + dist * AccelationOfMove );
			}
		}

		public void OnDrag( PointerEventData eventData ) {
			if ( OnlyOneScroll == false ) {
				_startPosition = _prevPosition;
				_prevPosition = _scrollRect.content.anchoredPosition;
			}
		}
	}
}
