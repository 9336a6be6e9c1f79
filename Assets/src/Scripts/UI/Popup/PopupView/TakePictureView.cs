/*
 * Exposes three inspector-assigned buttons for a popup choosing a picture source: album, camera
 * and cancel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.PopupView
{
    public class TakePictureView : MonoBehaviour
    {
        public Button AlbumButton;
        public Button CameraButton;
        public Button CancelButton;
    }
}
