/*
 * Sizes this RectTransform to a multiple of its parent Canvas's size, with separate counts for
 * width and height. It runs at Start and can be called again after the canvas changes. Without a
 * parent Canvas, it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
    public class RectTransformResizerByCanvas : MonoBehaviour
    {
        RectTransform _canvasRect;

        [SerializeField]
        int _horizontalCount = 1;


        [SerializeField]
        int _verticalCount = 1;

        /// <summary>
        /// Only valid after UpdateRectTransform has found a canvas; before that, _canvasRect is
        /// unset.
        /// </summary>
        public Vector2 CanvasSize
        {
            get { return _canvasRect.rect.size; }
        }

        void Start()
        {
            UpdateRectTransform();
        }

        public void UpdateRectTransform()
        {
            Canvas canvas = GetComponentInParent<Canvas>();

            if (canvas == null)
            {
                return;
            }

            _canvasRect = canvas.GetComponent<RectTransform>();
            // For example, a canvas 1080 wide with a horizontal count of 3 gives a width of 3240,
            // measured against the current anchors.
            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, CanvasSize.x * _horizontalCount);
            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, CanvasSize.y * _verticalCount);
        }
    }
}
