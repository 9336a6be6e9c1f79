/*
 * Moves keyboard focus among the InputFields below this object with Tab, or backwards while
 * LeftShift is held. Select events record the last selected field. On Tab, focus goes to the
 * neighbouring field in GetComponentsInChildren order, wrapping at either end, or to the first
 * field if none has been selected yet.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
    public class InputFieldTabChange : UIBehaviour
    {

        InputField _currentSelectedInputField;

        protected override void Awake()
        {
            EventSystem eventSystem = EventSystem.current;

            InputField[] inputFields = GetComponentsInChildren<InputField>();

            foreach (var childInputField in inputFields)
            {
                // Each subscription records its own field.
                InputField iputField = childInputField;
                childInputField.OnSelectAsObservable()
                    .Subscribe(data => { _currentSelectedInputField = iputField; })
                    .AddTo(gameObject);
            }

            this.UpdateAsObservable().Subscribe(_ =>
                {
                    if (Input.GetKeyDown(KeyCode.Tab))
                    {

                        int index = 0;

                        if (_currentSelectedInputField != null)
                        {
                            int idx = Array.IndexOf(inputFields, _currentSelectedInputField);
                            // Adding Length keeps the sum non-negative before the modulo; for
                            // example, with 3 fields, idx 0 and Shift held gives (3+0-1)%3 = 2. A
                            // field missing from the array gives idx -1 and so moves to index 0.
                            index = (inputFields.Length + idx + (Input.GetKey(KeyCode.LeftShift) ? -1 : 1)) % inputFields.Length;
                        }


                        InputField inputField = inputFields[index];
                        // The simulated click activates the field for typing, and
                        // SetSelectedGameObject makes the EventSystem selection match it.
                        inputField.OnPointerClick(new PointerEventData(eventSystem));
                        eventSystem.SetSelectedGameObject(inputField.gameObject, new BaseEventData(eventSystem));
                    }
                }).AddTo(gameObject);
        }
    }
}
