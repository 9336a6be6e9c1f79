/*
 * Shows one of two dot images for a swipe indicator, and SetDot activates exactly one of them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public class SwipeDot : MonoBehaviour
	{
		public Button DotButton;

		[SerializeField]
		private Image _dotOn;

		[SerializeField]
		private Image _dotOff;

		public void SetDot(bool on)
		{
			_dotOn.gameObject.SetActive(on);
			_dotOff.gameObject.SetActive(!on);
		}
	}
}
