/*
 * Lets the user take or pick a picture, crops it, and hands the result to whoever opened the
 * popup. Show stores a callback from data[0]. The album and camera buttons ask the UM_Camera
 * singleton for an image. The singleton's OnImagePicked event then opens the ImageCropping
 * sub-popup with that image and ImageCropComplete as its completion. ImageCropComplete calls the
 * stored callback with the cropped texture and hides this popup. Show must have stored a callback
 * before a crop completes.
 */
using System;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Popup.PopupView;
using SA.Common.Pattern;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupTakePicture : LobbySub
    {
        [SerializeField] private Transform _hideCheckTransform;

        private TakePictureView _takePictureView;

        /// <summary>
        /// Set by each Show from data[0] and read only when a crop completes.
        /// </summary>
        private Action<Texture2D> _callBackFunc;

        public override void Initialize()
        {
            base.Initialize();
            this.SetHideCheckTransform(this._hideCheckTransform);

            this._takePictureView = GetComponentInChildren<TakePictureView>();

            this._takePictureView.CancelButton.onClick.AsObservable()
                .Subscribe(_ => 
                {
                    Hide();
                })
                .AddTo(gameObject);

            this._takePictureView.AlbumButton.onClick.AsObservable()
                .Subscribe(_ =>
                {
                    Singleton<UM_Camera>.Instance.GetImageFromGallery();
                })
                .AddTo(gameObject);

            this._takePictureView.CameraButton.onClick.AsObservable()
                .Subscribe(_ =>
                {
                    Singleton<UM_Camera>.Instance.GetImageFromCamera();
                })
                .AddTo(gameObject);

            var umCamera = Singleton<UM_Camera>.Instance;
            umCamera.OnImagePicked += OnImagePicked;
            // The event lives on a singleton that outlives this popup. Disposable.Create with
            // AddTo removes the handler when this GameObject is destroyed, so the event no longer
            // calls into it.
            Disposable.Create(() => { umCamera.OnImagePicked -= OnImagePicked; }).AddTo(gameObject);
        }

        private void OnImagePicked(UM_ImagePickResult result)
        {
            Debug.Log("[test] OnImagePicked : + " + result + " || " + result.image) ;

            // The cropping popup receives the picked image and a delegate to ImageCropComplete,
            // which it is given to report the cropped texture.
            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.ImageCropping, result.image, new Action<Texture2D>(ImageCropComplete));
        }

        private void OnImagePicked(Texture2D texture)
        {
            Debug.Log("[test] OnImagePicked : + " + texture);

            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.ImageCropping, texture, new Action<Texture2D>(ImageCropComplete));
        }

        private void ImageCropComplete(Texture2D texture)
        {
            Debug.Log("[test] ImageCropComplete : + " + texture);

            // Invokes the callback stored by the most recent Show, passing the cropped texture.
            this._callBackFunc(texture);

            Hide();
        }

        public override void Hide()
        {
            base.Hide();
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // The length check keeps data[0] in range. A missing or null callback closes the popup
            // at once.
            if (data.Length < 1 || data[0] == null)
            {
                this.Hide();
                return;
            }

            // An explicit cast: data[0] must be an Action<Texture2D>, or the cast throws
            // InvalidCastException.
            this._callBackFunc = (Action<Texture2D>) data[0];
        }
    }
}
