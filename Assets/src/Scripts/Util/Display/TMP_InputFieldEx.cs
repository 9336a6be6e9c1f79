/*
 * A TMP input field that raises OnDone with the text when the user confirms an entry, and exposes
 * the touch keyboard. On iPhone it checks every frame, while active, for a finished, non-cancelled
 * keyboard with non-empty text. Elsewhere it listens to onEndEdit and confirms only when Return or
 * keypad Enter was pressed that frame, or on Android when there was typed input. Delete is
 * overridden to remove a selection whose positions may lie past the end of the text.
 */
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Util.Display
{
	public class TMP_InputFieldEx : TMP_InputField
	{
		public bool IsAutoFocus;

		private readonly DoneEvent _onDone = new DoneEvent();

		public DoneEvent OnDone
		{
			get
			{
				return _onDone;
			}
		}

		public TouchScreenKeyboard Keyboard
		{
			get
			{
				return m_Keyboard;
			}
		}

		protected override void Start()
		{
			base.Start();
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Observable.EveryUpdate().Where((long _) => base.gameObject.activeInHierarchy).Subscribe(delegate
				{
					if (!string.IsNullOrEmpty(text) && Keyboard != null && Keyboard.done && !m_Keyboard.wasCanceled)
					{
						OnDone.Invoke(text);
					}
				}).AddTo(base.gameObject);
				return;
			}
			onEndEdit.AsObservable().Where((string str) => !string.IsNullOrEmpty(str)).Subscribe(delegate(string str)
			{
				// onEndEdit also fires when focus is lost, and the key check separates a confirm
				// from clicking away.
				if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
				{
					OnDone.Invoke(str);
					if (IsAutoFocus)
					{
						// Reopens editing so another entry can follow without clicking the field.
						ActivateInputField();
					}
				}
				else if (Application.platform == RuntimePlatform.Android && !string.IsNullOrEmpty(Input.inputString))
				{
					OnDone.Invoke(str);
				}
			}).AddTo(base.gameObject);
		}

		protected override void Delete()
		{
			// Read-only fields and an empty selection leave the text unchanged.
			if (!m_ReadOnly)
			{
				int overshoot = 0;
				// Positions may lie past the end of the text. overshoot is by how much, for example 2
				// with text length 5 and position 7, and is subtracted so Substring stays in
				// range.
				if (stringPositionInternal > text.Length)
				{
					overshoot = stringPositionInternal - text.Length;
				}
				else if (stringSelectPositionInternal > text.Length)
				{
					overshoot = stringSelectPositionInternal - text.Length;
				}
				if (stringPositionInternal != stringSelectPositionInternal)
				{
					if (stringPositionInternal < stringSelectPositionInternal)
					{
						// With "hello", caret 1 and selection end 3, the text becomes "h" + "lo" =
						// "hlo" and both positions end at 1.
						m_Text = text.Substring(0, stringPositionInternal) + text.Substring(stringSelectPositionInternal - overshoot, text.Length - (stringSelectPositionInternal - overshoot));
						stringSelectPositionInternal = stringPositionInternal;
					}
					else
					{
						// The selection runs backward here. With "hello", caret 4 and selection
						// start 2, the text becomes "he" + "o" and the caret moves to 2.
						m_Text = text.Substring(0, stringSelectPositionInternal - overshoot) + text.Substring(stringPositionInternal - overshoot, text.Length - (stringPositionInternal - overshoot));
						stringPositionInternal = stringSelectPositionInternal;
					}
				}
			}
		}
	}
}
