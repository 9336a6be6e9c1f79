/*
 * Holds inspector references for the options popup: close, logout and password buttons, toggle
 * rows for music, sound, vibration and colour deck, time-zone and language controls, and a version
 * label; it has no logic.
 */
using Assets.Scripts.UI.Item;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Util;
using Weltador.Common;

namespace Assets.Scripts.UI.Popup.Option
{
	public class OptionView : MonoBehaviour
	{
		public Button ButtonClose;
		public Button LogoutButton;
		public Button ChangePasswordButton;

		public UIItemOptionBool OptionBgmOn;
		public UIItemOptionBool OptionSoundEffectOn;
		public UIItemOptionBool OptionVibrationOn;
		public UIItemOptionBool OptionColorDeckOn;

		[Header("[TimeZoneGroup]")]
		public TextExtension CurrentTime;
		public DropdownEx TimeZone;
	
		[Header("[LanguageOptionGroup]")]
		public DropdownExtension LanguageDropdown;
		public LanguageOption LanguageOption;

		public TextExtension VersionText;
	}
}
