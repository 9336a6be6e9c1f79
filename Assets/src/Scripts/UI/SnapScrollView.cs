/*
 * Shows a long or looping list through a fixed pool of MaxInstantiate copies of TargetObject,
 * snapping the ScrollRect content to whole steps of one content size along the chosen axis. Awake
 * caches the axis, spacing and pool, and SetCount then supplies the data length. Each Update
 * either eases the content toward PositionIndex or, while dragging, derives PositionIndex from the
 * content. When the index under the content changes, pooled items move to the slots around it and
 * UpdateItem fills them with the wrapped data index. Drags, clicks and the optional Prev/Next
 * buttons act by setting PositionIndex or Index, whose setter refreshes the buttons and raises
 * ViewIndex on a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	/// <summary>
	/// Attach to ImageView
	/// </summary>
	[DisallowMultipleComponent]
	[RequireComponent(typeof(ScrollRect))]
	[RequireComponent(typeof(RawImage))]
	public class SnapScrollView : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerClickHandler
	{
		/// <summary>
		/// 생성할 프리팹 지정
		/// </summary>
		[Tooltip("생성할 프리팹 지정")]
		public GameObject TargetObject;
		/// <summary>
		/// 생성할 컨텐츠 숫자(rolling)
		/// </summary>
		[Space]
		[Tooltip("생성할 컨텐츠 숫자(rolling)")]
		public int MaxInstantiate = 5;
		/// <summary>
		/// 텐션의 스피드 조절(높을수록 텐션속도 증가)
		/// </summary>
		[Tooltip("텐션의 스피드 조절(높을수록 텐션속도 증가)")]
		[Range(5, 20)]
		public int TentionSpeed = 10;
		/// <summary>
		/// FaseSwipe 판단 기준값(높을수록 관대함
		/// </summary>
		[Tooltip("FaseSwipe 판단 기준값(높을수록 관대함")]
		[Range(10, 50)]
		public int FastSwipeTarget = 20;
		/// <summary>
		/// 1번의 스크롤만 할지 여부 판단(false:여러개를 스크롤)
		/// </summary>
		[Tooltip("1번의 스크롤만 할지 여부 판단(false:여러개를 스크롤)")]
		public bool OnlyOneScroll = true;
		/// <summary>
		/// 여러개 스크롤 할시 이동가속도(높을 수록 적은 swipe으로 많은 스크롤 이동
		/// </summary>
		[Range(2f, 15f)]
		[Tooltip("여러개 스크롤 할시 이동가속도(높을 수록 적은 swipe으로 많은 스크롤 이동")]
		public float AccelationOfMove = 6f;
		/// <summary>
		/// FastSwipe 감도
		/// </summary>
		[Range(30, 200)]
		[Tooltip("FastSwipe 감도")]
		public int FastSwipeThreshold = 100;
		/// <summary>
		/// Set 버튼(이전, 현재)
		/// </summary>
		public Button PrevButton;
		/// <summary>
		/// Set 버튼(다음, 라운드)
		/// </summary>
		public Button NextButton;
		/// <summary>
		/// 주변 Item 들의 Scale 비율
		/// </summary>
		[Range(0, 1f)]
		[Tooltip("주변 Item 들의 Scale 비율")]
		public float ScaleRatio = 1f;
		/// <summary>
		/// 주변 Item 들이 Alpha 비율
		/// </summary>
		[Tooltip("주변 Item 들이 Alpha 비율")]
		[Range(0, 1f)]
		public float AlphaRatio = 1f;
		/// <summary>
		/// Loop 설정 여부
		/// </summary>
		[Tooltip("Loop 설정 여부")]
		public bool IsLoop;
		/// <summary>
		/// 선택한 Item을 Index에 반영 할지 여부
		/// </summary>
		[Tooltip("선택한 Item을 Index에 반영 할지 여부")]
		public bool IsItemSelectReflectsForIndex;
		/// <summary>
		/// 스크롤 방향 선택
		/// </summary>
		[Tooltip("스크롤 방향 선택")]
		public ScrollDirection Direction;

		/// <summary>
		/// Called with a data index in 0..Count-1 and the pooled object now showing it, so the
		/// receiver can fill in that item's content.
		/// </summary>
		public DelUpdateItem UpdateItem;
		public delegate void DelUpdateItem(int index, GameObject go);

		public DelViewIndex ViewIndex;
		public delegate void DelViewIndex(int index);

		/// <summary>
		/// One flag per pool slot, keyed by data index modulo MaxInstantiate, set once UpdateItem
		/// has run for it; SetCount recreates the array so items already in place get refilled.
		/// </summary>
		private bool[] _firstUpdateBools;
		private RectTransform _content;
		/// <summary>
		/// Spacing between neighbouring items, taken from the content rect's size on the scroll
		/// axis; one index step moves the content by exactly this much.
		/// </summary>
		private float _distance;
		private bool _startDrag;
		private int _halfCount;
		private int _prevPositionIndex;
		private int _positionIndex;
		private int _fastSwipeCounter;
		private bool _fastSwipeTimer;
		private Vector2 _screenSize;
		private Vector3 _startPosition;
		private int _startIndex;
		private Vector3 _prevPosition;
		private float _halfScreen;

		public enum ScrollDirection
		{
			Horizontal,
			Vertical
		}

		private readonly List<RectTransform> _itemList;

		public SnapScrollView()
		{
			_itemList = new List<RectTransform>();
		}

		/// <summary>
		/// Order matters: ScrollRect is needed by SetScrollDirection, which sets PositionValue for
		/// SetScrollRect, and CreateContent parents the pool under the content cached there.
		/// </summary>
		protected override void Awake()
		{
			ScrollRect = GetComponent<ScrollRect>();
			_screenSize = new Vector2(Screen.width, Screen.height);
			SetScrollDirection();
			SetTouchArea();
			SetScrollRect();
			AddBtnEvt();
			RefreshButtons();
			RefreshFirstUpdate();
			CreateContent();
			base.Awake();
		}

		public void SetTouchArea()
		{
			var rawImage = GetComponent<RawImage>();
			if (rawImage != null)
			{
				rawImage.color = Color.clear;
			}
		}

		/// <summary>
		/// Returns component T of the pooled item that Update centres on this data index, or null
		/// before the pool exists or when MaxInstantiate is zero.
		/// </summary>
		public T GetContext<T>(int index) where T : class
		{
			if (_itemList.Count == 0 || index < -1 || MaxInstantiate.Equals(0))
			{
				return null;
			}

			// Update puts the item for index at loop step i = _halfCount, slot (_halfCount +
			// index) modulo the pool size; e.g. index 7, pool 5 gives slot 4.
			var selected = _itemList[(index + _halfCount) % MaxInstantiate];
			return selected.GetComponent<T>();
		}

		public void SetIndexWithoutAnimation(int index)
		{
			Index = index;
			var pos = _content.anchoredPosition;
			pos[PositionValue] = (Direction.Equals(ScrollDirection.Vertical) ? _distance : -_distance) * PositionIndex;
			_content.anchoredPosition = pos;
		}

		/// <summary>
		/// The current scroll position is kept and Index is re-read from it, so a non-looping list
		/// is clamped to its new last item.
		/// </summary>
		public void SetCount(int value = 0)
		{
			Count = value;
			if (_content != null)
			{
				Index = GetIndexByPosition(_content.anchoredPosition[PositionValue]);
			}

			// Resetting the last laid-out index makes Update's comparison fail for any
			// non-negative index, so the pool is re-laid out for the new Count.
			_prevPositionIndex = -1;
			RefreshButtons();
			RefreshFirstUpdate();

			if (Count <= 0)
			{
				foreach (var rect in _itemList)
				{
					rect.gameObject.SetActive(false);
				}
				return;
			}

			var context = GetContext<RectTransform>(Index);
			if (context == null)
			{
				return;
			}

			var go = context.gameObject;
			TryUpdateItem(Index, go);

			if(ViewIndex != null) ViewIndex(Index);
		}

		private void RefreshFirstUpdate()
		{
			_firstUpdateBools = new bool[MaxInstantiate];
		}

		private void SetScrollRect()
		{
			// The centre line, in screen pixels, that RatioUpdate measures item distances from.
			_halfScreen = _screenSize[PositionValue] / 2;
			_content = ScrollRect.content;
			_halfCount = MaxInstantiate / 2;
			_distance = _content.rect.size[PositionValue];
		}

		public void SetScrollDirection()
		{
			Transform viewport = transform.FindChild("Viewport");
			if (viewport != null
				&& ScrollRect != null
				&& ScrollRect.viewport != null)
			{
				ScrollRect.viewport = viewport.GetComponent<RectTransform>();
			}

			// Horizontal is 0 and Vertical is 1, so PositionValue doubles as the x or y component
			// index of the vectors used throughout.
			PositionValue = (int) Direction;
			if (ScrollRect == null)
			{
				return;
			}

			ScrollRect.horizontal = Direction.Equals(ScrollDirection.Horizontal);
			ScrollRect.vertical = Direction.Equals(ScrollDirection.Vertical);
		}

		private void CreateContent()
		{
			if (TargetObject == null)
			{
				throw new NullReferenceException("Prefab을 넣어주세요.");
			}
			TargetObject.SetActive(false);

			for (var i = 0; i < MaxInstantiate; i++)
			{
				var instance = Instantiate(TargetObject);
				instance.name = string.Format("{0}_{1}", TargetObject.name, i);
				instance.transform.SetParent(_content.transform);
				instance.transform.localScale = Vector3.one;
				instance.transform.localPosition = Vector3.zero;
				instance.gameObject.SetActive(false);
				_itemList.Add(instance.GetComponent<RectTransform>());
			}
		}

		private void Update()
		{
			if (Count > 0)
			{
				// At rest, horizontal content moves left (negative) to reveal later items,
				// vertical content moves up (positive).
				if (!_startDrag)
				{
					if (Direction.Equals(ScrollDirection.Vertical))
					{
						LerpToObject(_distance * PositionIndex);
					}
					else
					{
						LerpToObject(-_distance * PositionIndex);
					}
				}
				else
				{
					// While dragging, the index follows whichever step the content is nearest to.
					PositionIndex = GetIndexByPosition(_content.anchoredPosition[PositionValue]);
					RatioUpdate();
				}

				var index = GetIndexByPosition(_content.anchoredPosition[PositionValue]);
				if (!_prevPositionIndex.Equals(index))
				{
					for (var i = 0; i < _itemList.Count; i++)
					{
						// Rotates the pool by the index so each pooled object keeps its slot and
						// only items that scrolled off move; adding MaxInstantiate keeps negative
						// loop indices in range.
						var listIndex = (i + index % MaxInstantiate + MaxInstantiate) % MaxInstantiate;
						var item = _itemList[listIndex];

						// Positions start at index-_halfCount, one per pool item; e.g. index 7,
						// pool 5 gives 5 to 9, which with Count 8 and looping map to data 5, 6, 7,
						// 0, 1.
						var posIndex = index + i - _halfCount;
						var count = (posIndex % Count + Count) % Count;

						// Without looping, slots past either end of the data are hidden instead of
						// wrapped.
						var outOfBound = posIndex >= Count || posIndex < 0;
						if (outOfBound && !IsLoop)
						{
							item.gameObject.SetActive(false);
							continue;
						}

						if(Direction.Equals(ScrollDirection.Vertical))
						{
							posIndex *= -1;
						}

						// A moved item is always refilled; one already in place is refilled only
						// if its flag is clear, otherwise just shown.
						var next = _distance * posIndex;
						if (!item.anchoredPosition[PositionValue].Equals(next))
						{
							var position = Vector3.zero;
							position[PositionValue] = next;
							item.anchoredPosition = position;
							TryUpdateItem(count, item.gameObject);
						}
						else if (!_firstUpdateBools[count % MaxInstantiate])
						{
							TryUpdateItem(count, item.gameObject);
						}
						else
						{
							item.gameObject.SetActive(true);
						}
					}

					_prevPositionIndex = index;
					RatioUpdate();
				}
			}

			if (_fastSwipeTimer)
			{
				_fastSwipeCounter++;
			}
		}

		private void TryUpdateItem(int index, GameObject go)
		{
			go.SetActive(true);
			_firstUpdateBools[index % MaxInstantiate] = true;
			if (UpdateItem != null) UpdateItem(index, go);
		}

		/// <summary>
		/// Each frame covers Time.deltaTime * TentionSpeed of the remaining gap; e.g. a gap of 400
		/// at 60 fps and speed 10 moves about 66 units.
		/// </summary>
		private void LerpToObject(float position)
		{
			if (!OnlyOneScroll)
			{
				_startPosition = _content.anchoredPosition;
			}
			// The int cast truncates, so once a step is under one unit the position stops
			// changing; that equality is how arrival is detected.
			var next = (int)Mathf.Lerp(_content.anchoredPosition[PositionValue], position, Time.deltaTime * TentionSpeed);
			var nextAnchored = _content.anchoredPosition;
			nextAnchored[PositionValue] = next;

			if (_content.anchoredPosition == nextAnchored)
			{
				if(IsLoop) IndexCorrection();
				return;
			}

			_content.anchoredPosition = nextAnchored;
			RatioUpdate();
		}

		/// <summary>
		/// Jumps a looping view to the in-range equivalent step, e.g. PositionIndex 4 with Count 3
		/// becomes 1; since items wrap, the view looks the same.
		/// </summary>
		private void IndexCorrection()
		{
			if (PositionIndex.Equals(Index))
			{
				return;
			}
			PositionIndex = Index;
			var pos = _content.anchoredPosition;
			pos[PositionValue] = (Direction.Equals(ScrollDirection.Vertical) ? _distance : -_distance) * PositionIndex;
			_content.anchoredPosition = pos;
			RatioUpdate();
		}

		/// <summary>
		/// Scales, pivots and tints each laid-out item by its world distance from the screen
		/// centre; callers run it only while Count &gt; 0, since indices are taken modulo Count.
		/// </summary>
		private void RatioUpdate()
		{
			var index = GetIndexByPosition(_content.anchoredPosition[PositionValue]);
			for (var i = 0; i < _itemList.Count; i++)
			{
				var listIndex = (i + index % MaxInstantiate + MaxInstantiate) % MaxInstantiate;
				var item = _itemList[listIndex];

				var posIndex = index + i - _halfCount;
				var count = (posIndex % Count + Count) % Count;
                if(posIndex >= Count || posIndex < 0)
                {
                    if (!IsLoop)
                        continue;
                }
				if (ScaleRatio < 1f)
				{
					var distance = item.position[PositionValue] - _halfScreen;
					var absValue = Mathf.Abs(distance);
					// Scale is 1 at the centre and ScaleRatio half a screen away; e.g. ScaleRatio
					// 0.5 a quarter screen off centre gives 0.75.
					var scale = ScaleRatio + (_halfScreen - absValue) / _halfScreen * (1 - ScaleRatio);
					item.localScale = new Vector3(scale, scale, 1f);

					var pivot = item.pivot;
					// The pivot goes from 0.5 at the centre to 0 half a screen past it and 1 half
					// a screen before it.
					pivot[PositionValue] = (float)(0.5 - distance / _halfScreen * 0.5);
					item.pivot = pivot;
				}

				if (AlphaRatio < 1f)
				{
					var distance = item.position[PositionValue] - _halfScreen;
					var absValue = Mathf.Abs(distance);
					var alpha = AlphaRatio + (_halfScreen - absValue) / _halfScreen * (1 - AlphaRatio);
					// Only RGB get the value and alpha stays 1, so distant items darken rather
					// than fade; every child Image is overwritten.
					var color = new Color(alpha, alpha, alpha);

					var images = item.GetComponentsInChildren<Image>();
					foreach (var image in images)
					{
						image.color = color;
					}
				}
			}
		}

		/// <summary>
		/// Rounds the offset to the nearest step, e.g. horizontal -620 with spacing 400 gives 1.55,
		/// so 2; without looping, offsets before the start count as 0. Math.Round sends exact
		/// halves to the even step.
		/// </summary>
		private int GetIndexByPosition(float position)
		{
			return Direction.Equals(ScrollDirection.Vertical)
				? !IsLoop && position <= 0f ? 0 : (int)Math.Round(position / _distance)
				: !IsLoop && position > 0f ? 0 : (int)Math.Round(-position / _distance);
		}

		public int Count { get; private set; }

		private int PositionValue { get; set; }

		/// <summary>
		/// The unwrapped step the content rests on; clamped to 0..Count-1 without looping, free to
		/// go negative or past Count with it.
		/// </summary>
		public int PositionIndex
		{
			get { return _positionIndex; }
			set
			{
				if (!IsLoop)
				{
					value = Mathf.Clamp(value, 0, Mathf.Max(0, Count - 1));
				}
				if (_positionIndex.Equals(value))
				{
					return;
				}
				_positionIndex = value;
				RefreshButtons();
                if(ViewIndex != null) ViewIndex(Index);
			}
		}

		public int Index
		{
			get
			{
				// Wraps PositionIndex into 0..Count-1 even when negative, e.g. -1 with Count 3
				// gives 2; reads 0 when empty.
				return Count.Equals(0) ? 0 : (PositionIndex % Count + Count)%Count;
			}
			set
			{
				// The value is stored unwrapped, so Prev/Next in a looping view keep counting past
				// the ends.
				PositionIndex = value;
			}
		}

		private ScrollRect ScrollRect { get; set; }

		public bool Enabled
		{
			get { return enabled; }
			set { ScrollRect.enabled = enabled = value; }
		}

		private void AddBtnEvt()
		{
			if (PrevButton)
			{
				PrevButton.onClick.AddListener(() => Index--);
			}

			if (NextButton)
			{
				NextButton.onClick.AddListener(() => Index++);
			}
		}

		/// <summary>
		/// Judged on the wrapped Index, so loop mode still disables Prev on the first item and Next
		/// on the last.
		/// </summary>
		private void RefreshButtons()
		{
			if (PrevButton)
			{
				PrevButton.interactable = Index > 0;
			}

			if (NextButton)
			{
				NextButton.interactable = Count > 0 && Index < Count - 1;
			}
		}
		/// <summary>
		/// item 클릭시..
		/// </summary>
		/// <param name="eventData"></param>
		public void OnPointerClick(PointerEventData eventData)
		{
			if (!IsItemSelectReflectsForIndex)
			{
				return;
			}

			
			// Picks the first pooled item containing any hovered object, using Unity's implicit
			// bool conversion of the found GameObject.
			foreach (var itemPosition in _itemList
				.Where(rectTransform => eventData.hovered.Find(o => o.transform.IsChildOf(rectTransform)))
				.Select(rectTransform => rectTransform.anchoredPosition))
			{
				// Turns the item's layout position back into a step, negating for vertical; e.g. x
				// 800 with spacing 400 gives step 2.
				PositionIndex = (int)((Direction.Equals(ScrollDirection.Vertical) ? -itemPosition[PositionValue] : itemPosition[PositionValue]) / _distance);
				break;
			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			_startDrag = true;
			_startPosition = _content.anchoredPosition;
			_fastSwipeCounter = 0;
			_fastSwipeTimer = true;

			_startIndex = Index;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			_startDrag = false;
			_fastSwipeTimer = false;

			var remain = _content.anchoredPosition[PositionValue] - _startPosition[PositionValue];

			if (OnlyOneScroll)
			{
				// Steps once only for a flick: the index has not changed during the drag, it
				// lasted at most FastSwipeTarget frames and moved over FastSwipeThreshold; e.g.
				// -150 units in 12 frames steps forward horizontally.
				if (_startIndex != Index
					|| _fastSwipeCounter > FastSwipeTarget
					|| !(Math.Abs(remain) > FastSwipeThreshold)) return;
				if (Direction.Equals(ScrollDirection.Vertical))
				{
					Index += remain > 0 ? 1 : -1;
				}
				else
				{
					Index += remain < 0 ? 1 : -1;
				}
			}
			else
			{
				// Here remain is the movement over the latest drag events, projected
				// AccelationOfMove times further; e.g. -30 with 6 adds -180 before rounding.
				Index = GetIndexByPosition(_content.anchoredPosition[PositionValue] + remain * AccelationOfMove);
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (OnlyOneScroll)
			{
				return;
			}

			// Keeps a two-event history so _startPosition trails the content by one drag event for
			// OnEndDrag's speed estimate.
			_startPosition = _prevPosition;
			_prevPosition = _content.anchoredPosition;
		}
	}
}
