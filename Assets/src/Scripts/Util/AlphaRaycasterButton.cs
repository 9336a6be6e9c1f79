/*
 * A Button that accepts presses only on pixels of its Image's sprite texture whose alpha is above
 * zero. Both pointer handlers run the same alpha test, and a failed press-down sets the Animator's
 * "Normal" trigger instead of calling the base handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Util
{
	public class AlphaRaycasterButton : Button
	{
		public override void OnPointerClick(PointerEventData _PointerEventData)
		{
			if (PixelAlphaChecking(_PointerEventData))
			{
				base.OnPointerClick(_PointerEventData);
			}
		}

		public override void OnPointerDown(PointerEventData _PointerEventData)
		{
			if (!PixelAlphaChecking(_PointerEventData))
			{
				Animator component = GetComponent<Animator>();
				if (component)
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
		/// Returns true when there is no sprite or when the screen point cannot be mapped into the
		/// rect. Otherwise the local point is shifted by half the rect size and divided by it. For
		/// example, a 200x100 rect hit at (-50, 20) becomes (50, 70), so the texture is sampled at
		/// (0.25, 0.7).
		/// </summary>
		public bool PixelAlphaChecking(PointerEventData _PointerEventData)
		{
			Image image = GetComponent<Image>();
			if (image.sprite == null)
			{
				return true;
			}
			RectTransform rectTransform = GetComponent<RectTransform>();
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, _PointerEventData.position, null, out var localPoint))
			{
				return true;
			}
			int localX = (int)localPoint.x;
			int localY = (int)localPoint.y;
			localX = ((localX >= 0) ? (localX + (int)rectTransform.rect.width / 2) : (localX + (int)rectTransform.rect.width / 2));
			localY = ((localY <= 0) ? (localY + (int)rectTransform.rect.height / 2) : (localY + (int)rectTransform.rect.height / 2));
			float x = Mathf.Clamp01(localX / rectTransform.rect.width);
			float y = Mathf.Clamp01(localY / rectTransform.rect.height);
			if (image.sprite.texture.GetPixelBilinear(x, y).a > 0f)
			{
				return true;
			}
			return false;
		}
	}
}
