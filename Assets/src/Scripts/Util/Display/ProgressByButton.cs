using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
    /// <summary>
    /// Progress bar whose fill is stretched by setting the fill rect's anchorMax.x to the value.
    /// </summary>
    [ExecuteInEditMode]
    public class ProgressByButton : MonoBehaviour
    {
        [SerializeField]
        private Button _button;

        /// <summary>
        /// RectTransform used as the fill of the progress bar.
        /// </summary>
        [SerializeField]
        private RectTransform _fillRect;

        [Space, SerializeField, Range(0f, 1f)]
        private float _value;

        private Transform _fillTransform;

        private Image _fillImage;

        private RectTransform _fillContainerRect;

        public Button.ButtonClickedEvent onClick
        {
            // Null when no button is assigned.
            get { return _button ? _button.onClick : null; }
        }

        /// <summary>
        /// The current value of the slider. Ranges from 0 to 1.
        /// </summary>
        public float Value
        {
            get { return _value; }
            set { Set(value); }
        }

        /// <summary>
        /// The current value of the slider normalized into a value between 0 and 1.
        /// </summary>
        public float NormalizedValue
        {
            // The range is fixed at 0..1, so this is Value clamped to 0..1: Value 1.5 gives 1.
            // Value itself is stored unclamped.
            get { return Mathf.Approximately(0, 1) ? 0 : Mathf.InverseLerp(0, 1, Value); }
            // Lerp clamps, so assigning 1.5 here stores 1.
            set { Value = Mathf.Lerp(0, 1, value); }
        }

        // Set the value of the slider.
        protected virtual void Set(float value)
        {
            _value = value;
            UpdateVisuals();
        }

        // Force-update the slider. Useful if you've changed the properties and want it to update visually.
        private void UpdateVisuals()
        {
            // In edit mode the references are fetched again before each redraw.
            if (!Application.isPlaying)
                UpdateCachedReferences();

            // Without a parent container for the fill, nothing is drawn.
            if (_fillContainerRect == null)
            {
                return;
            }

            Vector2 anchorMax = Vector2.one;

            // Update fill
            if (_fillImage != null && _fillImage.type == Image.Type.Filled)
            {
                // A Filled image is driven by fillAmount as well as by its anchors.
                _fillImage.fillAmount = NormalizedValue;
            }

            // Only x changes and y stays 1. With anchorMin.x at 0, a value of 0.25 covers the left
            // quarter of the container.
            anchorMax[0] = NormalizedValue;


            _fillRect.anchorMax = anchorMax;
        }

        // Update the cached references (such as the fill rect) to be current.
        void UpdateCachedReferences()
        {
            if (!_fillRect)
                return;

            _fillTransform = _fillRect.transform;
            _fillImage = _fillRect.GetComponent<Image>();

            if (_fillTransform.parent != null)
                _fillContainerRect = _fillTransform.parent.GetComponent<RectTransform>();
        }
    }
}
