/*
 * Classifies a single-pointer drag over this object as left, right, up, down or none. The first
 * pointer down records the start point, and other pointers are ignored until that one lifts. On
 * pointer up, the difference between start and end decides the result, which stays in
 * GetDragDirection until the next release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI
{
    public class DragButton : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        public enum DragDirection
        {
            None = 0,
            Left = 1,
            Right = 2,
            Up = 4,
            Down = 8,
        }

        public DragDirection GetDragDirection { get { return _dragDirection; } }

        public bool Horizontal = true;
        public bool Vertical = true;

        Vector2 _prevPointWorldSpace;
        Vector2 _nowPointWorldSpace;
        /// <summary>
        /// True while the tracked pointer is down.
        /// </summary>
        bool _drawFingerAlreadyDown;

        int _drawFinger;

        DragDirection _dragDirection = DragDirection.None;


        public void OnPointerDown(PointerEventData eventData)
        {
            if (_drawFingerAlreadyDown) return;
            _drawFingerAlreadyDown = true;
            _drawFinger = eventData.pointerId;
            _prevPointWorldSpace = eventData.position;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_drawFinger != eventData.pointerId || !_drawFingerAlreadyDown) return;
            _nowPointWorldSpace = eventData.position;
        }


        public void OnPointerUp(PointerEventData eventData)
        {
            if (_drawFinger != eventData.pointerId) return;

            _nowPointWorldSpace = eventData.position;
            _drawFingerAlreadyDown = false;

            // The delta is in screen pixels. A direction needs more than 20 along its own axis and
            // more than the movement along the other axis. For example, (30, -10) is Right, (10,
            // -25) is Down and (15, 15) stays None.
            Vector2 dir = _nowPointWorldSpace - _prevPointWorldSpace;
            _dragDirection = DragDirection.None;
            // Left, Right, Down and Up are tested in that order, and the first match wins.
            if (Horizontal)
            {
                if (dir.x < -20 && -dir.x > System.Math.Abs(dir.y))
                {
                    _dragDirection = DragDirection.Left;
                }
                if (_dragDirection.Equals(DragDirection.None) && dir.x > 20 && dir.x > System.Math.Abs(dir.y))
                {
                    _dragDirection = DragDirection.Right;
                }
            }

            if (Vertical)
            {
                if (_dragDirection.Equals(DragDirection.None) && dir.y < -20 && -dir.y > System.Math.Abs(dir.x))
                {
                    _dragDirection = DragDirection.Down;
                }
                if (_dragDirection.Equals(DragDirection.None) && dir.y > 20 && dir.y > System.Math.Abs(dir.x))
                {
                    _dragDirection = DragDirection.Up;
                }
            }
        }
    }
}
