/*
 * Fills the Text or TextExtension on the same GameObject with the string-table lookup of
 * StringTableKey, with the looked-up Prefix and Suffix placed around it. It runs at Start and
 * again on each UpdateText call made while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
	public class StringTableComponent : MonoBehaviour
	{
		public string StringTableKey = string.Empty;

		public string Prefix = string.Empty;

		public string Suffix = string.Empty;

		private TextExtension TextExtension
		{
			get
			{
				return GetComponent<TextExtension>();
			}
		}

		private Text Text
		{
			get
			{
				return GetComponent<Text>();
			}
		}

		private void Start()
		{
			UpdateText();
		}

		public void UpdateText()
		{
			if (!base.enabled)
			{
				return;
			}
			string text = StringTableHelper.FromStringTable(StringTableKey);
			if (!string.IsNullOrEmpty(Prefix))
			{
				// Prefix and Suffix are table keys, not literal text.
				text = StringTableHelper.FromStringTable(Prefix) + text;
			}
			if (!string.IsNullOrEmpty(Suffix))
			{
				text += StringTableHelper.FromStringTable(Suffix);
			}
			// A TextExtension takes priority over a plain Text.
			if (this.TextExtension != null)
			{
				this.TextExtension.text = text;
			}
			else if (Text != null)
			{
				Text.text = text;
			}
		}
	}
}
