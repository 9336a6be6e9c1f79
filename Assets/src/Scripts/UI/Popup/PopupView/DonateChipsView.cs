/*
 * Holds references for a chip-donation popup: available-chips label, amount input, and close,
 * cancel and OK buttons.
 */
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Assets.Scripts.UI.Popup.PopupView
{
	public class DonateChipsView : MonoBehaviour
	{
		public TextExtension AvailableChips;

		public InputFieldEx DonateInputField;

		public Button CloseButton;
		public Button CancelButton;
		public Button OkButton;
	}
}
