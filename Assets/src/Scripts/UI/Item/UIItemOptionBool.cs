/*
 * Labels an on/off option and greys the label when the toggle is off.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemOptionBool : MonoBehaviour
    {
        public Text ToggleNameText;
        public Toggle IsOnToggle;

        /// <summary>
        /// Without a label nothing is subscribed. Otherwise the label follows every change and is
        /// also set once now for the starting state.
        /// </summary>
        private void Awake()
        {
            if (ToggleNameText == null)
            {
                return;
            }

            IsOnToggle.onValueChanged.AsObservable().Subscribe(UpdateToggle).AddTo(gameObject);
            UpdateToggle(IsOnToggle.isOn);
        }

        private void UpdateToggle(bool isOn)
        {
            ToggleNameText.text = StringTableHelper.FromStringTable(isOn ? "OptionOn" : "OptionOff");
            // A zero duration makes the colour change instant, and alpha is left untouched.
            ToggleNameText.CrossFadeColor(isOn ? Color.white : Color.gray, 0f, true, false);
        }
    }
}
