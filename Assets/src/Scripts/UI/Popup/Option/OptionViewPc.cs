/*
 * Holds inspector references for the PC options popup: close and logout buttons, swap toggles for
 * sound and colour deck, TextMeshPro time-zone and language dropdowns, a language container,
 * language option and version label.
 */
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util.Display;
using Weltador.Common;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Util;
using TMPro;

namespace Assets.Scripts.UI.Popup.Option
{
	public class OptionViewPc : MonoBehaviour
	{
		public Button ButtonClose;
		public Button LogoutButton;
		public Assets.Scripts.Util.Display.SwapToggle OptionSoundEffectOn;
		public Assets.Scripts.Util.Display.SwapToggle OptionColorDeckOn;

		[Header("[TimeZoneGroup]")]
		public TextExtension CurrentTime;
		public TMP_Dropdown TimeZone;

		public GameObject LanguageGameObject;
		public TMP_Dropdown Language;

		[Header("[LanguageOptionGroup]")]
		public LanguageOption LanguageOption;
		public DropdownExtension LanguageDropdown;

		public TextExtension VersionText;
	}
}
