using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Util.Display
{
	public class TMP_DropdownEx : TMP_Dropdown
	{
		public override void OnPointerClick(PointerEventData eventData)
		{
			base.OnPointerClick(eventData);
			// With no options or no selection, there is nothing to scroll to.
			if (options.Count <= 0 || value < 0)
			{
				return;
			}
			ScrollRect componentInChildren = GetComponentInChildren<ScrollRect>();
			if (!(componentInChildren == null))
			{
				double num = Math.Ceiling((double)options.Count) - 1.0;
				// Brings the selected item into view. With 5 options and value 2, y = 1 - 2/4 =
				// 0.5. A single option stays at the top.
				float y = (num > 0.0) ? (1f - (float)((double)value / num)) : 1f;
				componentInChildren.normalizedPosition = new Vector2(componentInChildren.normalizedPosition.x, y);
			}
		}
	}
}
