/*
 * Builds a stepped range picker from two Sliders laid over Count point markers. A change to either
 * slider goes through SetValue, which keeps min no greater than max by pushing the other slider,
 * then publishes (min, max) in RangeValue. Changes to RangeValue drive SliderChange, which
 * recolours the markers and stretches the range line between the handles. In single-value mode
 * MaxSlider follows MinSlider, and only the marker at min is active. CreateContent rebuilds the
 * markers and resets both sliders to the range 0..Count-1.
 */
using System;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
    public class RangeSlider : Selectable
    {

        [SerializeField]
        bool _isMultiValue = true;

        [SerializeField]
        bool _isOnlyHandleEvent = true;

        public GameObject PointGameObject;

        public Transform PointParent;

        public Slider MinSlider;

        public Slider MaxSlider;

        public RectTransform RageLine;

        public Color ActiveColor = Color.white;

        public Color DeactiveColor = Color.gray;

        [SerializeField, Range(2, 20)]
        int _count = 2;

        public int Count
        {
            get { return _count; }
            // Setting a different value rebuilds the markers at once, so PointGameObject must
            // already be assigned.
            set
            {
                if (_count == value)
                    return;

                _count = value;
                CreateContent();
            }
        }

        public readonly ReactiveProperty<Vector2> RangeValue = new ReactiveProperty<Vector2>();

        public GameObject AreaEventTarget;

        /// <summary>
        /// Declared with new, so the sliders follow this setting only when it is called through a
        /// RangeSlider reference.
        /// </summary>
        public new bool interactable
        {
            get { return base.interactable; }
            set
            {
                MinSlider.interactable = value;
                MaxSlider.interactable = value;
                base.interactable = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            MinSlider.onValueChanged.AsObservable().Subscribe(value =>
            {
                int min = (int)value;
                // In single-value mode max is forced to min.
                int max = _isMultiValue ? (int)MaxSlider.value : min;
                SetValue(min, max);
            }).AddTo(gameObject);

            if (_isMultiValue)
            {
                MaxSlider.onValueChanged.AsObservable().Subscribe(value =>
                {
                    SetValue((int)MinSlider.value, (int)value);
                }).AddTo(gameObject);
            }

            RageLine.gameObject.SetActive(_isMultiValue);

            // ObserveEveryValueChanged checks RangeValue.Value once per frame and passes the first
            // value and each later change to SliderChange.
            RangeValue.ObserveEveryValueChanged(v => v.Value).Subscribe(SliderChange).AddTo(gameObject);
        }

        public void SliderChange(Vector2 rangeValue)
        {

            // Requires PointParent to have at least Count children.
            for (int i = 0; i < Count; i++)
            {
                Transform childTransparent = PointParent.GetChild(i);
                Graphic[] imageList = childTransparent.GetComponentsInChildren<Graphic>();

                Color setColor;

                if (_isMultiValue)
                {
                    // For example, with 5 points and the range (1,3), indices 1 to 3 are active
                    // and 0 and 4 are dimmed.
                    setColor = i < rangeValue.x || i > rangeValue.y ? DeactiveColor : ActiveColor;
                }
                else
                {
                    // The 0.1 tolerance matches only the marker whose index equals the
                    // whole-number min.
                    setColor = Math.Abs(i - rangeValue.x) > 0.1 ? DeactiveColor : ActiveColor;
                }

                foreach (var image in imageList)
                {
                    image.color = setColor;
                }
            }


            if (!_isMultiValue || RageLine == null)
            {
                return;
            }

            // The handles' anchor x follows each slider's normalized value, so the line spans the
            // distance between the two handles.
            RageLine.anchorMin = new Vector2(MinSlider.handleRect.anchorMin.x, 0.5f);
            RageLine.anchorMax = new Vector2(MaxSlider.handleRect.anchorMin.x, 0.5f);

        }

        void SetValue(int min, int max)
        {

            // For example, moving min from 2 to 4 while max is 3 pushes MaxSlider to 4 and
            // publishes (4,4).
            if (!_isMultiValue || MaxSlider.value < min)
            {
                MaxSlider.value = min;
                max = min;
            }

            if (_isMultiValue && MinSlider.value > max)
            {
                MinSlider.value = max;
                min = max;
            }
            RangeValue.Value = new Vector2(min, max);
        }

        public void CreateContent()
        {
            if (PointGameObject == null)
            {
                throw new NullReferenceException("Prefab을 넣어주세요.");
            }

            float parentWidth = GetComponent<RectTransform>().rect.width;
            float childWidth = PointGameObject.GetComponent<RectTransform>().rect.width;

            // DestroyImmediate removes the child at once, which lowers childCount; a deferred
            // Destroy would leave the count unchanged and this loop would never end.
            while (PointParent.childCount > 0)
            {
                Transform trans = PointParent.GetChild(0);

                if (trans != null)
                {
                    DestroyImmediate(trans.gameObject);
                }
            }

            for (int i = 0; i < Count; i++)
            {
                GameObject obj = Instantiate(PointGameObject);

                // childCount is read before SetParent, so the suffix equals the marker's index.
                obj.name = string.Format("{0}_{1}", PointGameObject.name, PointParent.childCount);

                obj.transform.SetParent(PointParent);
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                obj.gameObject.SetActive(true);
            }

            HorizontalLayoutGroup layout = PointParent.GetComponent<HorizontalLayoutGroup>();
            float totalChildWidth = childWidth * Count;

            // Spreads the width left over after the markers across the Count-1 gaps; for example,
            // a width of 500 with 5 markers 40 wide gives (500-200)/4 = 75.
            layout.spacing = (parentWidth - totalChildWidth) / (Count - 1);

            ResetSliderValue();
        }


        public void ResetSliderValue()
        {
            // Each marker is one whole step, so both sliders span 0 to Count-1, with min at the
            // start and max at the end.
            MaxSlider.minValue = MinSlider.minValue = 0;
            MaxSlider.maxValue = MinSlider.maxValue = Count - 1;
            MinSlider.value = MinSlider.minValue;
            MaxSlider.value = MaxSlider.maxValue;
            SliderChange(RangeValue.Value);
        }

        public void MultiValueUpdate()
        {
            MaxSlider.gameObject.SetActive(_isMultiValue);
            AreaEventTarget.SetActive(!_isMultiValue && !_isOnlyHandleEvent);
        }

        public T GetContext<T>(int index) where T : class
        {
            // Returns null for an index out of range; a child lacking T also yields null.
            if (PointParent.childCount == 0 || PointParent.childCount <= index || index < 0)
                return null;

            Transform comInfo = PointParent.GetChild(index);
            return comInfo.GetComponent<T>();
        }
    }
}
