/*
 * Holds the apply button and recycled image list of an image-picking popup.
 */
using Assets.Scripts.Util.Display;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.PopupView
{
	public class CustomImageSelectView : MonoBehaviour
	{
		public Button ApplyButton;
		public ReuseComponent ImageReuseComponent;
	}
}
