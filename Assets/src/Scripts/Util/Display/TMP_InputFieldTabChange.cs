/*
 * Moves focus among the TMP input fields under this object with Tab and Shift+Tab. The order is
 * the one GetComponentsInChildren returns at Awake, so fields added later are not included.
 */
using System;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Util.Display
{
	public class TMP_InputFieldTabChange : UIBehaviour
	{
		private TMP_InputField _currentSelectedInputField;

		protected override void Awake()
		{
			EventSystem system = EventSystem.current;
			TMP_InputField[] inputFields = GetComponentsInChildren<TMP_InputField>();
			foreach (TMP_InputField tmp_InputField in inputFields)
			{
				TMP_InputField field = tmp_InputField;
				tmp_InputField.OnSelectAsObservable().Subscribe(delegate
				{
					// Remembers the last field selected, which is the starting point for the next
					// Tab.
					_currentSelectedInputField = field;
				}).AddTo(base.gameObject);
			}
			this.UpdateAsObservable().Subscribe(delegate
			{
				if (Input.GetKeyDown(KeyCode.Tab))
				{
					// Before any field has been selected, Tab goes to the first field.
					int index = 0;
					if (_currentSelectedInputField != null)
					{
						int currentIndex = Array.IndexOf(inputFields, _currentSelectedInputField);
						// Adding Length keeps the index from going negative before the modulo.
						// With 3 fields, Shift+Tab from index 0 gives (3 + 0 - 1) % 3 = 2. Only
						// LeftShift reverses the direction.
						index = (inputFields.Length + currentIndex + ((!Input.GetKey(KeyCode.LeftShift)) ? 1 : (-1))) % inputFields.Length;
					}
					TMP_InputField inputField = inputFields[index];
					// A simulated click starts editing, and the EventSystem selection is then
					// moved to the field as well.
					inputField.OnPointerClick(new PointerEventData(system));
					system.SetSelectedGameObject(inputField.gameObject, new BaseEventData(system));
				}
			}).AddTo(base.gameObject);
		}
	}
}
