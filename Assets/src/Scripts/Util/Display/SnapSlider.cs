/*
 * A Slider that snaps values below maxValue down to a multiple of SnapValue, unless IsInputValue
 * is set, which lets exactly one following Set keep the raw input. When the project version is
 * TwoacePc, pointer input is routed by the name of the object under the pointer: HandleImage
 * starts a drag, while Plus and Minus step the value by BigBlind, as the scroll wheel does in
 * Update. CalSizeImage resizes the Plus and Minus rects to split SliderTransform's width at the
 * current position.
 */
using System;
using Assets.Scripts.Common;
using Assets.Scripts.PrefabsSource;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
	public class SnapSlider : Slider
	{
		public RectTransform SliderTransform;

		public RectTransform PlusTransform;

		public RectTransform MinusTransform;

		private float _snapValue;

		public float SnapValue
		{
			get
			{
				return _snapValue;
			}
			set
			{
				_snapValue = value;
				// Reapplying the current value re-snaps it to the new step and sends the change
				// callback.
				Set(this.value, true);
				CalSizeImage();
			}
		}

		private bool isOnDrag;

		private bool _isInputValue;

		private float BigBlindValue;

		public float BigBlind
		{
			get
			{
				return BigBlindValue;
			}
			set
			{
				BigBlindValue = value;
			}
		}

		public bool IsInputValue
		{
			get
			{
				return _isInputValue;
			}
			set
			{
				_isInputValue = value;
			}
		}

		/// <summary>
		/// Every value assignment, including the BigBlind steps, lands here and so gets snapped.
		/// </summary>
		protected override void Set(float input, bool sendCallback)
		{
			// The flag is one-shot: it is cleared here, so only this call keeps the unsnapped
			// input.
			if (_isInputValue)
			{
				_isInputValue = false;
				base.Set(input, sendCallback);
			}
			else
			{
				// Values at or above maxValue skip snapping so the maximum stays reachable. For
				// example, with max 105 and snap 10, 105 stays 105 while 57 becomes 50.
				base.Set((!(maxValue <= input)) ? DivideBySnapValue(input) : input, sendCallback);
			}
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			if (NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
			{
				if (eventData.pointerEnter == null)
				{
					return;
				}
				// Only the three named objects react. Any other target still resizes the images.
				switch (eventData.pointerEnter.name)
				{
				case "HandleImage":
					isOnDrag = true;
					break;
				case "Plus":
					if (base.interactable)
					{
						value += BigBlind;
					}
					break;
				case "Minus":
					if (base.interactable)
					{
						value -= BigBlind;
					}
					break;
				}
				CalSizeImage();
			}
			else
			{
				base.OnPointerDown(eventData);
			}
		}

		public override void OnDrag(PointerEventData eventData)
		{
			if (NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
			{
				if (isOnDrag)
				{
					base.OnDrag(eventData);
					CalSizeImage();
				}
			}
			else
			{
				base.OnDrag(eventData);
			}
		}

		public override void OnPointerUp(PointerEventData eventData)
		{
			if (NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
			{
				isOnDrag = false;
			}
			base.OnPointerUp(eventData);
		}

		private float DivideBySnapValue(float input)
		{
			if (SnapValue > 0f)
			{
				// Always rounds down: 19.9 with snap 5 gives 15.
				input = Mathf.Floor(input / SnapValue) * SnapValue;
			}
			return input;
		}

		private void CalSizeImage()
		{
			if (!(PlusTransform == null) && !(MinusTransform == null) && !(SliderTransform == null))
			{
				// With width 200 and normalizedValue 0.25, Plus gets 150 and Minus gets 50. Both
				// keep Minus's height.
				PlusTransform.sizeDelta = new Vector2(SliderTransform.sizeDelta.x * (1f - normalizedValue), MinusTransform.sizeDelta.y);
				MinusTransform.sizeDelta = new Vector2(SliderTransform.sizeDelta.x * normalizedValue, MinusTransform.sizeDelta.y);
			}
		}

		private void Update()
		{
			if (NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
			{
				if (Input.GetAxis("Mouse ScrollWheel") < 0f)
				{
					value -= BigBlind;
				}
				else if (Input.GetAxis("Mouse ScrollWheel") > 0f)
				{
					value += BigBlind;
				}
			}
		}
	}
}
