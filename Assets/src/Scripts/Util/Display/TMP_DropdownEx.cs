/*
 * After the base click opens the option list, scrolls that list so the selected option is in view.
 */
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
			// Skipped when there are no options or nothing is selected.
			if (options.Count <= 0 || value < 0)
			{
				return;
			}
			ScrollRect scrollRect = GetComponentInChildren<ScrollRect>();
			if (!(scrollRect == null))
			{
				double lastIndex = Math.Ceiling((double)options.Count) - 1.0;
				// Normalized y runs from 1 at the top to 0 at the bottom. With 5 options and value
				// 2, lastIndex is 4 and y is 0.5. A single option stays at the top.
				float y = (lastIndex > 0.0) ? (1f - (float)((double)value / lastIndex)) : 1f;
				scrollRect.normalizedPosition = new Vector2(scrollRect.normalizedPosition.x, y);
			}
		}
	}
}
