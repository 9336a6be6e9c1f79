/*
 * Exposes inspector-assigned close and OK buttons, three toggles (no use, 30 minutes, 1 hour) and
 * a ToggleGroup for the alarm-time popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.PopupView
{
    public class TimeAlrimiView : MonoBehaviour
    {
        /// <summary>
        /// 닫기 버튼
        /// </summary>
        public Button CloseButton;

        public Toggle AlrimiNoUse;

        public Toggle Alrimi30Min;

        public Toggle Alrimi1Hour;

        public ToggleGroup ToggleGroup;

        public Button OkButton;
    }
}
