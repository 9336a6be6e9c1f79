/*
 * Sets the minimum width to the current RectTransform width plus 10 whenever the element moves to
 * a new parent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Common
{
	public class LayoutElementEx : LayoutElement
	{
		protected override void OnTransformParentChanged ()
		{
			minWidth = GetComponent<RectTransform>().sizeDelta.x + 10;
			base.OnTransformParentChanged();
		}
	}
}
