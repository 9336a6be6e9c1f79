/*
 * Extends ScrollRect so the table view rests at one of three horizontal positions and eases back
 * to it whenever no drag is in progress. A drag that ends in another region adopts that region. A
 * short swipe that ends in the current region and is long enough steps one position in the swipe
 * direction. IsMoving reports whether the content is still travelling.
 */
using System;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.GameTable
{
    public class GameTableScrollView : ScrollRect
    {
        [Tooltip("텐션의 스피드 조절(높을수록 텐션속도 증가)")]
		[Range(5, 20)]
		public int TentionSpeed = 10;
		
		[Range(10, 50)]
        [Tooltip("FaseSwipe 판단 기준값(높을수록 관대함")]
        public int FastSwipeTarget = 20;
		
		[Tooltip("FastSwipe 감도")]
        [Range(30, 200)]
        public int FastSwipeThreshold = 100;

        private bool _startDrag = false;
        private int _fastSwipeCounter = 0;
        private bool _fastSwipeTimer = false;

        /// <summary>
        /// Each value is the negated content x it settles at: LeftUi at 500, CenterUi at -100 and
        /// RightUi at -500.
        /// </summary>
        public enum TableViewStatus
        {
            LeftUi = -500,
            CenterUi = 100,
            RightUi = 500
        }

        private TableViewStatus _status = TableViewStatus.CenterUi;

		public TableViewStatus Status
		{
			get { return _status; }
			set { _status = value; }
		}

		public ReactiveProperty<bool> IsMoving = new ReactiveProperty<bool>();
		void Update()
		{
			if (!_startDrag)
			{
				LerpToObject(-(int)Status);
			}

			if (_fastSwipeTimer)
			{
				// This counts frames, not seconds, so the fast-swipe window depends on frame rate.
				_fastSwipeCounter++;
			}
		}

		void LerpToObject(float position)
		{
			var currentPosition = content.anchoredPosition;

			if (currentPosition.x.Equals(position))
			{
				IsMoving.Value = false;
				return;
			}

			var movedPosition = content.anchoredPosition;
			float diff = Math.Abs(content.anchoredPosition.x - position);
			// Within TentionSpeed units the content snaps to the target so the lerp does not creep
			// forever. Otherwise it covers deltaTime*TentionSpeed of the gap: 0.016*10 = 0.16 of a
			// 100-unit gap moves it 16.
			if (diff < TentionSpeed)
			{
				movedPosition.x = position;
				IsMoving.Value = false;
			}
			else
			{
				movedPosition.x = Mathf.Lerp(content.anchoredPosition.x, position, Time.deltaTime * TentionSpeed);
				IsMoving.Value = true;
			}

			content.anchoredPosition = movedPosition;
		}

		TableViewStatus GetStatusByPosition()
		{
			var x = content.anchoredPosition.x;
			// The thresholds lie between the rest positions: x above 300 is nearer 500 (LeftUi),
			// and x below -200 is nearer -500 (RightUi).
			if (x > 300f)
			{
				return TableViewStatus.LeftUi;	
			}
			if (x < -200f)
			{
				return TableViewStatus.RightUi;	
			}

			return TableViewStatus.CenterUi;
		}
		
		
		public override void OnBeginDrag(PointerEventData eventData)
		{
			base.OnBeginDrag(eventData);
			_startDrag = true;
			_fastSwipeCounter = 0;
			_fastSwipeTimer = true;
			IsMoving.Value = true;
		}
		public override void OnEndDrag(PointerEventData eventData)
		{
			base.OnEndDrag(eventData);
			_startDrag = false;
			_fastSwipeTimer = false;

			var statusByPosition = GetStatusByPosition();
			// A drag that already crossed into another region takes precedence over the swipe
			// check.
			if (Status != statusByPosition)
			{
				Status = statusByPosition;
				return;
			}

			float deltaPressPosX = eventData.pressPosition.x - eventData.position.x;
			if (_fastSwipeCounter <= FastSwipeTarget && !deltaPressPosX.Equals(0) && Math.Abs(deltaPressPosX) > FastSwipeThreshold)
            {
				// A negative value means the finger moved right, pulling the content toward larger
				// x and so toward LeftUi; a swipe past either end leaves Status unchanged.
				if (deltaPressPosX < 0)
				{
					if (Status.Equals(TableViewStatus.RightUi))
					{
						Status = TableViewStatus.CenterUi;
					}
					else if (Status.Equals(TableViewStatus.CenterUi))
					{
						Status = TableViewStatus.LeftUi;
					}
				}
				else
				{
					if (Status.Equals(TableViewStatus.LeftUi))
					{
						Status = TableViewStatus.CenterUi;
					}
					else if (Status.Equals(TableViewStatus.CenterUi))
					{
						Status = TableViewStatus.RightUi;
					}
				}
            }
		}
    }
}
