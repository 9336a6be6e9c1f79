using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Util.Display
{
	/// <summary>
	/// Raises OnDone with the text when the user submits, and detects submission differently per
	/// platform.
	/// </summary>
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
				// On iOS, polls each frame while active. Fires when the on-screen keyboard reports
				// done, was not cancelled, and the text is not empty.
				Observable.EveryUpdate().Where((long _) => base.gameObject.activeInHierarchy).Subscribe(delegate
				{
					if (!string.IsNullOrEmpty(text) && Keyboard != null && Keyboard.done && !m_Keyboard.wasCanceled)
					{
						OnDone.Invoke(text);
					}
				}).AddTo(base.gameObject);
				return;
			}
			// Empty text never raises OnDone.
			onEndEdit.AsObservable().Where((string str) => !string.IsNullOrEmpty(str)).Subscribe(delegate(string str)
			{
				// End-edit also fires when focus is lost, so only Return or keypad Enter counts as
				// a submit here.
				if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
				{
					OnDone.Invoke(str);
					if (IsAutoFocus)
					{
						// Refocuses so the next entry can be typed straight away.
						ActivateInputField();
					}
				}
				else if (Application.platform == RuntimePlatform.Android && !string.IsNullOrEmpty(Input.inputString))
				{
					OnDone.Invoke(str);
				}
			}).AddTo(base.gameObject);
		}

		/// <summary>
		/// Removes only a selection. With the caret and the selection end equal, nothing is
		/// deleted.
		/// </summary>
		protected override void Delete()
		{
			if (!m_ReadOnly)
			{
				int num = 0;
				// Positions may lie past the end of the text. num is the overshoot, for example 2
				// with text length 5 and position 7, and is subtracted so Substring stays in
				// range.
				if (stringPositionInternal > text.Length)
				{
					num = stringPositionInternal - text.Length;
				}
				else if (stringSelectPositionInternal > text.Length)
				{
					num = stringSelectPositionInternal - text.Length;
				}
				if (stringPositionInternal != stringSelectPositionInternal)
				{
					if (stringPositionInternal < stringSelectPositionInternal)
					{
						m_Text = text.Substring(0, stringPositionInternal) + text.Substring(stringSelectPositionInternal - num, text.Length - (stringSelectPositionInternal - num));
						stringSelectPositionInternal = stringPositionInternal;
					}
					else
					{
						m_Text = text.Substring(0, stringSelectPositionInternal - num) + text.Substring(stringPositionInternal - num, text.Length - (stringPositionInternal - num));
						stringPositionInternal = stringSelectPositionInternal;
					}
				}
			}
		}
	}
}
