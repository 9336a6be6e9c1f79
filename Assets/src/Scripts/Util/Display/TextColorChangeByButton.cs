/*
 * Gives a Text under a Selectable a pressed look. On pointer down it switches to TextPressColor
 * and moves down by TextPressY. On pointer up, or when dragged off the button, it returns to the
 * normal color and position captured at Start. A per-frame check of the interactable flag, reduced
 * to changes, switches between the normal look and TextDisabledColor. OnPress and OnNormal both
 * fall back to the disabled look while the Selectable is not interactable.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
	[RequireComponent(typeof(Text))]
	public class TextColorChangeByButton : MonoBehaviour
	{
		private Text _text;

		private Selectable _button;

		public Color TextPressColor = Color.white;

		public Color TextDisabledColor = Color.gray;

		public int TextPressY = 2;

		private Color _textNormalColor;

		private Vector3 _textNormalPosition;

		private Vector3 _textPressPosition;

		private void Start()
		{
			InitComponent();
			InitBtnEvt();
		}

		private void OnEnable()
		{
			// On the first enable this runs before Start, while _text and _button are still null,
			// which is why OnNormal checks for null.
			OnNormal();
		}

		private void InitComponent()
		{
			// The search starts at this object and goes up, so the Text can be a child of the
			// button.
			_button = GetComponentInParent<Selectable>();
			_text = GetComponent<Text>();
			if (!(_button == null))
			{
				_textNormalColor = _text.color;
				_textNormalPosition = _text.gameObject.transform.localPosition;
				_textPressPosition = _textNormalPosition;
				// A local y of 10 with TextPressY 2 gives a pressed y of 8.
				_textPressPosition.y -= TextPressY;
			}
		}

		private void InitBtnEvt()
		{
			// Requires a Selectable on this object or a parent.
			_button.OnPointerDownAsObservable().Subscribe(delegate
			{
				OnPress();
			}).AddTo(base.gameObject);
			_button.OnPointerUpAsObservable().Subscribe(delegate
			{
				OnNormal();
			}).AddTo(base.gameObject);
			_button.OnDragAsObservable().Subscribe(delegate(PointerEventData data)
			{
				// While dragging, the pressed look stays only while the pointer still hovers over
				// the button.
				if (data.pointerEnter == null || !data.hovered.Contains(_button.gameObject))
				{
					OnNormal();
				}
				else
				{
					OnPress();
				}
			}).AddTo(base.gameObject);
			// DistinctUntilChanged emits the first value and then only changes, so the look is not
			// reapplied every frame.
			Observable.EveryUpdate().Select((long _) => _button.interactable).DistinctUntilChanged()
				.Subscribe(delegate(bool interactable)
				{
					if (interactable)
					{
						OnNormal();
					}
					else
					{
						OnButtonDisable();
					}
				})
				.AddTo(base.gameObject);
		}

		private void OnPress()
		{
			if (!_button.interactable)
			{
				OnButtonDisable();
				return;
			}
			_text.color = TextPressColor;
			_text.gameObject.transform.localPosition = _textPressPosition;
		}

		private void OnNormal()
		{
			if (_text == null || _button == null)
			{
				return;
			}
			if (!_button.interactable)
			{
				OnButtonDisable();
				return;
			}
			_text.color = _textNormalColor;
			_text.gameObject.transform.localPosition = _textNormalPosition;
		}

		private void OnButtonDisable()
		{
			_text.color = TextDisabledColor;
			// Disabled text keeps its normal position, even if it was pressed.
			_text.gameObject.transform.localPosition = _textNormalPosition;
		}
	}
}
