using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Util
{
	/// <summary>
	/// A Button that ignores presses landing on transparent pixels of its sprite.
	/// </summary>
	public class AlphaRaycasterButton : Button
	{
		public override void OnPointerClick(PointerEventData _PointerEventData)
		{
			if (PixelAlphaChecking(_PointerEventData))
			{
				base.OnPointerClick(_PointerEventData);
			}
		}

		/// <summary>
		/// A press on a transparent pixel fires the animator's "Normal" trigger instead of entering
		/// the pressed state.
		/// </summary>
		public override void OnPointerDown(PointerEventData _PointerEventData)
		{
			if (!PixelAlphaChecking(_PointerEventData))
			{
				Animator component = GetComponent<Animator>();
				if ((bool)component)
				{
					component.SetTrigger("Normal");
				}
			}
			else
			{
				base.OnPointerDown(_PointerEventData);
			}
		}

		/// <summary>
		/// Returns true when there is no sprite or the point cannot be mapped, so those presses
		/// still count. GetPixelBilinear needs a readable texture.
		/// </summary>
		public bool PixelAlphaChecking(PointerEventData _PointerEventData)
		{
			Image component = GetComponent<Image>();
			if (component.sprite == null)
			{
				return true;
			}
			RectTransform component2 = GetComponent<RectTransform>();
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(component2, _PointerEventData.position, null, out var localPoint))
			{
				return true;
			}
			int num = (int)localPoint.x;
			int num2 = (int)localPoint.y;
			// Moves the origin from the rect centre to its corner. For example, on a 200×100 rect
			// (-50, 25) becomes (50, 75), which maps to (0.25, 0.75).
			num = ((num >= 0) ? (num + (int)component2.rect.width / 2) : (num + (int)component2.rect.width / 2));
			num2 = ((num2 <= 0) ? (num2 + (int)component2.rect.height / 2) : (num2 + (int)component2.rect.height / 2));
			float x = Mathf.Clamp01(num / component2.rect.width);
			float y = Mathf.Clamp01(num2 / component2.rect.height);
			if (component.sprite.texture.GetPixelBilinear(x, y).a > 0f)
			{
				return true;
			}
			return false;
		}
	}
}
