/*
 * A Button-driven toggle that shows one of two child objects, IsOn or IsOff, for its boolean
 * value. A click flips Value, at most once per half second. A change of Value updates the visible
 * child and the button's target graphic, then raises onValueChanged. Awake finds unassigned
 * children by name, so both must exist before Start or UpdateVisuals run.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	public class SwapToggle : UIBehaviour
	{
		[SerializeField]
		private bool _value;

		public Toggle.ToggleEvent onValueChanged = new Toggle.ToggleEvent();

		[SerializeField]
		private GameObject _isOnGameObject;

		[SerializeField]
		private GameObject _isOffGameObject;

		public bool Interactable
		{
			get
			{
				return Button.interactable;
			}
			set
			{
				Button.interactable = value;
			}
		}

		private Button Button
		{
			get
			{
				return GetComponent<Button>();
			}
		}

		private Text OnTextComponent
		{
			get
			{
				return _isOnGameObject.GetComponentInChildren<Text>();
			}
		}

		private Text OffTextComponent
		{
			get
			{
				return _isOffGameObject.GetComponentInChildren<Text>();
			}
		}

		public string OnText
		{
			get
			{
				// Returns null when IsOn has no Text under it.
				return (!(OnTextComponent == null)) ? OnTextComponent.text : null;
			}
			set
			{
				if (!(OnTextComponent == null))
				{
					OnTextComponent.text = value;
				}
			}
		}

		public string OffText
		{
			get
			{
				return (!(OffTextComponent == null)) ? OffTextComponent.text : null;
			}
			set
			{
				if (!(OffTextComponent == null))
				{
					OffTextComponent.text = value;
				}
			}
		}

		public bool Value
		{
			get
			{
				return _value;
			}
			set
			{
				Set(value);
			}
		}

		private void Set(bool value)
		{
			// Setting an equal value does nothing and sends no event.
			if (_value.Equals(value))
			{
				return;
			}
			_value = value;
			UpdateVisuals();
			onValueChanged.Invoke(value);
		}

		protected override void Awake()
		{
			base.Awake();
			if (_isOnGameObject == null)
			{
				// When the field is unassigned, a child named IsOn must exist.
				_isOnGameObject = base.transform.FindChild("IsOn").gameObject;
			}
			if (_isOffGameObject == null)
			{
				_isOffGameObject = base.transform.FindChild("IsOff").gameObject;
			}
		}

		protected override void Start()
		{
			base.Start();
			// ThrottleFirst passes the first click and ignores further clicks within the following
			// 0.5 seconds.
			Button.onClick.AsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate
			{
				Value = !Value;
			})
				.AddTo(base.gameObject);
			UpdateVisuals();
		}

		public void UpdateValues()
		{
			Value = _value;
		}

		public void UpdateVisuals()
		{
			_isOnGameObject.gameObject.SetActive(Value);
			_isOffGameObject.gameObject.SetActive(!Value);
			// An empty off label is filled with the on label, so both states show the same text.
			if (OnTextComponent != null && OffTextComponent != null && string.IsNullOrEmpty(OffText))
			{
				OffText = OnText;
			}
			UpdateButtonGraphic();
		}

		public void UpdateButtonGraphic()
		{
			// The button's transition then acts on the Image of whichever child is shown.
			Image targetGraphic = (!Value) ? _isOffGameObject.GetComponentInChildren<Image>() : _isOnGameObject.GetComponentInChildren<Image>();
			Button.targetGraphic = targetGraphic;
		}
	}
}
