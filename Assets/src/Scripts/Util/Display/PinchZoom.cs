/*
 * Scales this transform with LeanTouch pinch gestures, clamped between MinScale and MaxScale.
 * Start limits LeanTouch's touch area to the crop area's rectangle and registers the handler.
 * OnDestroy removes the handler so a destroyed object is no longer called.
 */
using Lean;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
    public class PinchZoom : MonoBehaviour
    {
        public Image Image;

        public RectTransform CropArea;

        public float MinScale = 0.92f;

        public float MaxScale = 2.5f;

        public RectTransform CanvasRectTransform;

        private Action<float> pinchHandler;

        void OnDestroy()
        {
            if (pinchHandler != null)
            {
                LeanTouch.OnPinch -= pinchHandler;
                pinchHandler = null;
            }
        }

        void Start()
        {
            // The crop size is multiplied by the canvas scale; subtracting half the size from the
            // crop area's position gives its bottom-left corner when its pivot is centred.
            Vector2 size = CropArea.rect.size * CanvasRectTransform.localScale.y;
            Vector2 pos = new Vector2(CropArea.transform.position.x - (size.x / 2), CropArea.transform.position.y - (size.y / 2));

            Rect rect = new Rect(pos, size);

            LeanTouch.TouchArea = rect;
            LeanTouch.OnPinch += pinchHandler = (Action<float>)(pinchScale =>
            {
                // Pinches compound: a scale of 2.0 with a pinch of 1.5 gives 3.0, which the check
                // below clamps to 2.5.
                var scale = transform.localScale * pinchScale;

                // Only x is tested, and the result is uniform in x and y.
                if (scale.x < this.MinScale)
                {
                    scale = new Vector3(this.MinScale,
                        this.MinScale);
                }
                else if (scale.x > this.MaxScale)
                {
                    scale = new Vector3(this.MaxScale,
                        this.MaxScale);
                }

                transform.localScale = scale;
            });

            Debug.Log(rect + " : " + Screen.width + " : " + Screen.height +" : " + CanvasRectTransform.localScale);

        }
    }
}
