/*
 * Holds references for an image-cropping popup: pinch-zoom control and its transform, crop area,
 * draw-rect object, and back, rotate, cancel and apply buttons.
 */
using Assets.Scripts.Util.Display;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.PopupView
{
	public class ImageCroppingView : MonoBehaviour
	{
		public Button BackButton;
		public PinchZoom PinchZoom;
		public RectTransform CropArea;
		public GameObject DrawRectGameObject;
		public Button RotateButton;
		public Button CancelButton;
		public Button ApplyButton;
		public RectTransform PinchZoomTransform;
	}
}
