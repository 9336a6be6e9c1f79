/*
 * Tracks a horizontal swipe of a RectTransform by polling mouse button 0 in Update; the drag
 * interface handlers only log. Each frame Update runs the begin, drag and end checks in sequence,
 * unless SlideLock or SlidePlaying is set. A press records the start positions. While the button
 * is held, movement past a small threshold fixes the axis in HoldSlide, and a horizontal move of
 * 20 or more sets the direction, moves the box and shows the blocking image. On release the code
 * either calls CallBackSwipe with that direction, calls it with 0 to cancel, or does not call it
 * at all.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

namespace Assets.Scripts.UI.Popup.Lobby
{


    public class SwipeComponent : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        #region EditorFiled 

        /// <summary>
        /// Swipe 대상 RectTransform 
        /// </summary>
        [SerializeField]
        private RectTransform _boxRect;

        /// <summary>
        /// Drag중 화면의 모든 Input 방지용 Image
        /// </summary>
        [SerializeField]
        private Image _blockImage;

        /// <summary>
        /// FaseSwipe 판단 기준값(높을수록 관대함
        /// </summary>
        [Range(10f, 50f), Tooltip("FaseSwipe 판단 기준값(높을수록 관대함")]
        public int FastSwipeTarget = 20;

        /// <summary>
        /// FastSwipe 감도 
        /// </summary>
        [Range(30f, 200f), Tooltip("FastSwipe 감도")]
        public int FastSwipeThreshold = 50;

        #endregion

        #region NormalFiled 

        /// <summary>
        /// Drag 시작시점의 InputPosition
        /// </summary>
        private Vector2 _origin = Vector2.zero;

        /// <summary>
        /// Drag 시작시점의 BoxPosition
        /// </summary>
        private Vector2 _originBox = Vector2.zero;

        /// <summary>
        /// Drag 시작시점의 InputPosition과 Drag마지막 시점의 InputPosition의 차이값
        /// </summary>
        private Vector2 _difference = Vector2.zero;


        /// <summary>
        /// 슬라이드한 가로 방향  -1 : 우측, 1 :좌측 0: 슬라이드 취소됨
        /// </summary>
        public int SlideHorizonDirection = 0;


        #endregion

        #region FastSwipeFiled

        /// <summary>
        /// 스와이프 타이머 체크여부
        /// </summary>
        private bool _fastSwipeTimer;

        /// <summary>
        /// 스와이프 타리머 카운트 
        /// </summary>
        private int _fastSwipeCounter;

        #endregion

        /// <summary>
        /// Scroll 버튼 차단 
        /// </summary>
        public bool OnlySwipe;

        private SwipeAction _swipeAction;

        /// <summary>
        /// Receives the value of SlideHorizonDirection: 1 after moving left, -1 after moving right,
        /// 0 for cancel or when no direction was set.
        /// </summary>
        public delegate void SwipeAction(int direct);

        #region Properties

        /// <summary>
        /// SlideLock and SlidePlaying both stop all polling in Update; nothing in this class sets
        /// them.
        /// </summary>
        public bool SlideLock { get; set; }

        public bool SlideHold { get; set; }

        public bool SlidePlaying { get; set; }

        /// <summary>
        /// The axis locked for the current drag: None on press and release, and set at most once
        /// per drag to Horizon or Vertical.
        /// </summary>
        public ReactiveProperty<SlideDirection> HoldSlide = new ReactiveProperty<SlideDirection>();

        public SwipeAction CallBackSwipe
        {
            get { return _swipeAction; }
            set { _swipeAction = value; }
        }
        #endregion

        private void Awake()
        {
            if (_boxRect == null)
                _boxRect = GetComponent<RectTransform>();
            if (_blockImage == null)
                _blockImage = GetComponent<Image>();
            _blockImage.gameObject.SetActive(false);
        }

        private void Update()
        {
            if (SlideLock || SlidePlaying)
                return;

            BeginSelection();
            DragSelection();
            EndSelection();
        }

        /// <summary>
        /// 1 after press, 2 while held, 3 after release; DragSelection does nothing while it is 3.
        /// </summary>
        private int state;

        private void BeginSelection()
        {
            if (!Input.GetMouseButtonDown(0))
                return;

            _blockImage.gameObject.SetActive(false);
            HoldSlide.Value = SlideDirection.None;
            SlideHold = false;
            state = 1;
            // Frames are counted only while this flag is on and a horizontal direction is set;
            // release compares the count with FastSwipeTarget.
            _fastSwipeTimer = true;
            _fastSwipeCounter = 0;
            _boxRect.gameObject.SetActive(true);
            _originBox = _boxRect.anchoredPosition;
            _origin = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            SlideHorizonDirection = 0;
        }

        private void DragSelection()
        {
            if (!Input.GetMouseButton(0))
                return;

            if (!_boxRect.gameObject.activeSelf)
                return;

            if (state.Equals(3))
                return;
            state = 2;
            var mPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            _difference = mPosition - _origin;
            var newOrigin = _origin;

            // The axis is locked once the vertical move reaches 10 or the horizontal move reaches
            // 18, using the larger component: (25, 12) and (15, 11) give Horizon, (5, 12) gives
            // Vertical.
            if (Math.Abs(_difference.y) >= 10 || Math.Abs(_difference.x) >= 18)
            {
                if (HoldSlide.Value.Equals(SlideDirection.None))
                    HoldSlide.Value = Math.Abs(_difference.x) > Math.Abs(_difference.y)
                        ? SlideDirection.Horizon
                        : SlideDirection.Vertical;
            }

            if (HoldSlide.Value.Equals(SlideDirection.Horizon))
            {
                // Between -20 and 20 the previous value is kept, so a set direction holds until
                // the pointer crosses the opposite threshold.
                if (_difference.x <= -20)
                {
                    SlideHorizonDirection = 1;
                }
                else if (_difference.x >= 20)
                {
                    SlideHorizonDirection = -1;
                }
            }
            // Vertical or small drags stop here, so the box does not move and no frames are
            // counted.
            if (SlideHorizonDirection.Equals(0))
            {
                return;
            }
            _blockImage.gameObject.SetActive(true);
            // Zeroing y keeps the box moving only along x from its start position.
            _difference.y = 0f;
            if (!OnlySwipe)
            {
                _boxRect.anchoredPosition = newOrigin;
                _boxRect.anchoredPosition = _originBox + _difference;
            }
            if (_fastSwipeTimer) _fastSwipeCounter++;
        }

        private void EndSelection()
        {
            if (!Input.GetMouseButtonUp(0))
                return;

            _blockImage.gameObject.SetActive(false);
            state = 3;
            HoldSlide.Value = SlideDirection.None;

            _fastSwipeTimer = false;


            // Fast swipe, with the defaults 20 and 50: dx = -80 within 6 counted frames calls back
            // with 1. Whatever SlideHorizonDirection holds is passed, which is 0 if no horizontal
            // direction was set.
            if (_fastSwipeCounter < FastSwipeTarget && FastSwipeThreshold <= Math.Abs(_difference.x))
            {
                if (CallBackSwipe != null)
                    CallBackSwipe(SlideHorizonDirection);
            }
            else if (Math.Abs(_difference.x) < _boxRect.rect.width / 2)
            {
                if (Math.Abs(_difference.x) >= 20)
                {
                    SlideHorizonDirection = 0;
                    if (CallBackSwipe != null)
                        CallBackSwipe(SlideHorizonDirection);
                }
            }
            else if (Math.Abs(_difference.x) >= _boxRect.rect.width / 2)
            {
                if (CallBackSwipe != null)
                    CallBackSwipe(SlideHorizonDirection);
            }
        }

        /// <summary>
        /// Swipe handling does not depend on these callbacks; they only log the pointer position.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            Debug.Log("OnBeginDrag : " + eventData.position);
        }
        public void OnDrag(PointerEventData eventData)
        {
            Debug.Log("OnDrag : " + eventData.position);
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            Debug.Log("OnEndDrag : " + eventData.position);
        }
    }
}
